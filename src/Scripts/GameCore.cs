/*
 * Central singleton that runs the puzzle: other components register their spheres, goals and keys
 * into it, and it reads input and turns the board in 60-degree steps while redirecting gravity.
 * Update handles the fade, the victory check, selection, rotation and the mouse-drag target.
 * FixedUpdate strips each sphere's velocity down to its gravity component, pins spheres in holes,
 * fails the level when a sphere strays too far, and pushes the active sphere. Resets restore
 * orientation, spheres and keys in place without reloading the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameCore : MonoBehaviour
{
	#region General parameters

	public const int max_spheres = 4;
	private const float sphere_speed = 2.0f;
	public const int max_keys = 16;

	public const float analog_stick_dead_zone = 0.25f;

	#endregion

	#region Audio

	public AudioClip undo_clip;
	public AudioClip failure_clip;
	public AudioClip key_clip;
	public AudioClip select_clip;

	private AudioSource audio_source;

	#endregion

	#region General properties

	[HideInInspector] public float target_angle;
	[HideInInspector] public float angle;
	[HideInInspector] public bool is_rotating;

	/// <summary>
	/// Holds cos(3 * angle): 1 at rest, 0 halfway through a turn and -1 after a single 60-degree
	/// turn; InvertOnRotate reads it to flip its z scale.
	/// </summary>
	[HideInInspector] public float inversion_parameter = 1.0f;

	/// <summary>
	/// base_orientation follows the animated angle, while target_orientation jumps straight to the
	/// goal and drives down, right and forward.
	/// </summary>
	[HideInInspector] public Quaternion base_orientation = Quaternion.identity;
	[HideInInspector] public Quaternion target_orientation = Quaternion.identity;

	/// <summary>
	/// Unit axes of the tilted board in world space, recomputed by UpdateCoordinateSystem.
	/// </summary>
	[HideInInspector] public Vector3 down;
	[HideInInspector] public Vector3 right;
	[HideInInspector] public Vector3 forward;

	#endregion

	#region Interface properties

	// The sphere rotation buttons. The index in this array is the index of the sphere they affect.
	private string[] sphere_buttons = new string[]
	{
		"RedSphere",
		"BlueSphere",
		"GreenSphere",
		"YellowSphere"
	};

	[HideInInspector] public Fade fade;
	/// <summary>
	/// Starts opaque so each scene fades in from black.
	/// </summary>
	private float fade_alpha = 1.0f;

	#endregion

	#region Spheres properties

	// The spheres, instantiated by SpawnPoints.
	[HideInInspector]
	public Sphere[] spheres = new Sphere[max_spheres];

	private int sphere_layer_mask;

	// The goals this sphere needs to visit, instantiated by Goals in the level.
	[HideInInspector]
	public List<Goal>[] goals = new List<Goal>[max_spheres];

	// This index is into the spheres array, above. It's -1 if no sphere is activated.
	[HideInInspector]
	public int active_sphere = -1;

	#endregion

	#region Keys properties

	// There are this many sets of keys that need to be collected on this level.
	[HideInInspector] public Key[] keys = new Key[max_keys];
	[HideInInspector] public int num_keys = 0;

	#endregion

	#region Mouse properties

	[HideInInspector] public int hovered_sphere_index = -1; // The sphere being hovered over, if any
	private bool clicked_sphere = false;
	private Vector2 mouse_input;

	#endregion

	#region Virtual analog stick properties

	[HideInInspector] public Vector2 virtual_analog_stick = Vector2.zero;

	#endregion

	[HideInInspector] public bool all_keys;

	[HideInInspector] public bool victory;

	// True if all spheres are on the ground.
	[HideInInspector] public bool all_on_ground;

	public static GameCore instance;

	void Awake()
	{
		// A bit mask holding only the "sphere" layer, so the hover raycast ignores everything
		// else.
		sphere_layer_mask = 1 << LayerMask.NameToLayer("sphere");
		// Assigned in Awake so that components reading GameCore.instance in their Start find it.
		instance = this;

		for (int i = 0; i < max_spheres; i++)
		{
			goals[i] = new List<Goal>();
		}
	}

	void Start()
	{
		audio_source = GetComponent<AudioSource>();

		PlayAudioClip(failure_clip);
		SilentReset();
	}

	void OnGUI()
	{
	}

	/// <summary>
	/// Only records the goal; Update animates angle toward it.
	/// </summary>
	private void ChangeTargetOrientation(float new_target_angle)
	{
		target_angle = new_target_angle;
		target_orientation = Quaternion.Euler(new Vector3(0, 0, target_angle));
		is_rotating = true;
	}

	private void Rotate(float difference)
	{
		// Turns are refused mid-rotation and while any sphere is airborne; all_on_ground comes
		// from FixedUpdate.
		if (is_rotating)
			return;

		if (!all_on_ground)
			return;
		
		PlayAudioClip(undo_clip);
		// The difference is subtracted, so RotateCCW (+60) lowers target_angle by 60 and RotateCW
		// raises it.
		ChangeTargetOrientation(target_angle - difference);
	}

	public void RotateCCW()
	{
		Rotate(+60.0f);
	}

	public void RotateCW()
	{
		Rotate(-60.0f);
	}

	private void UpdateCoordinateSystem()
	{
		// down and forward are orthogonal unit vectors in the rotated y-z plane: each has length
		// sqrt(2/3 + 1/3) = 1, and their dot product is -sqrt(2/9) + sqrt(2/9) = 0.
		down = target_orientation * new Vector3(0, -Mathf.Sqrt(2.0f / 3.0f), Mathf.Sqrt(1.0f / 3.0f));
		right = target_orientation * Vector3.right;
		forward = target_orientation * new Vector3(0, +Mathf.Sqrt(1.0f / 3.0f), Mathf.Sqrt(2.0f / 3.0f));

		// Gravity of strength 10 follows the board's down axis.
		Physics.gravity = down * 10.0f;
	}

	public void PlayAudioClip(AudioClip clip)
	{
		audio_source.PlayOneShot(clip);
	}

	public void Fail()
	{
		// Snaps the screen to black; Update then fades it back in while play restarts from the
		// reset state.
		fade_alpha = 1.0f;
		fade.SetAlpha(fade_alpha);
		PlayAudioClip(failure_clip);
		SilentReset();
	}

	public void Reset()
	{
		fade_alpha = 1.0f;
		fade.SetAlpha(fade_alpha);
		PlayAudioClip(failure_clip);
		SilentReset();
	}

	/// <summary>
	/// Also called from Start, so gravity and the axes are set before the first physics step.
	/// </summary>
	public void SilentReset()
	{
		victory = false;

		// Begin 3d surface stuff
		is_rotating = false;
		angle = 0;
		target_angle = 0;

		inversion_parameter = 1.0f;

		target_orientation = Quaternion.identity;
		base_orientation = Quaternion.identity;
		// End 3d surface stuff

		for (int i = 0; i < max_spheres; i++)
		{
			if (spheres[i] != null)
			{
				spheres[i].Reset();
			}
		}
		all_keys = false;
		// Only the first num_keys slots are filled.
		for (int i = 0; i < num_keys; i++)
		{
			keys[i].Reset();
		}

		UpdateCoordinateSystem();
	}

	public void ActivateSphere(int index)
	{
		// Empty sphere slots are ignored; index must lie within 0..max_spheres-1.
		if (spheres[index] != null)
		{
			active_sphere = index;
			PlayAudioClip(select_clip);
		}
	}

	public void NextLevel()
	{
		// Advances by build index and wraps to scene 0 after the last scene.
		int next_level = SceneManager.GetActiveScene().buildIndex;
		next_level++;

		if (next_level >= SceneManager.sceneCountInBuildSettings)
		{
			next_level = 0;
		}

		SceneManager.LoadScene(next_level);
	}

	void Update()
	{
		// Cleared every frame and set again below only when the mouse ray hits a sphere.
		hovered_sphere_index = -1;

		if (victory)
		{
			// At 4 per second from 0, the screen is black after 0.25 s and the next level loads;
			// the rest of Update is skipped meanwhile.
			fade_alpha += Time.deltaTime * 4.0f;
			fade.SetAlpha(fade_alpha);
			if (fade_alpha >= 1.0f)
				NextLevel();
			return;
		}

		fade_alpha = Mathf.MoveTowards(fade_alpha, 0.0f, Time.deltaTime * 4.0f);
		fade.SetAlpha(fade_alpha);

		// Check for victory condition. An empty Goal List for a sphere denotes that there is no goal for that sphere.
		victory = true;
		// A sphere passes when its goal list is empty or at least one goal in it reports
		// is_satisfied; the outer loop stops at the first sphere that fails, leaving victory
		// false.
		for (int i = 0; i < max_spheres; i++)
		{
			List<Goal> goal_list = goals[i];
			for (int g = (goal_list.Count - 1); g >= 0; g--)
			{
				if (goal_list[g].is_satisfied)
				{
					victory = true;
					break;
				}

				victory = false;
			}

			if (victory == false)
				break;
		}

		// Check for sphere selection input.
		for (int i = 0; i < max_spheres; i++)
		{
			if (Input.GetButtonDown(sphere_buttons[i]) && spheres[i] != null)
			{
				ActivateSphere(i);
			}
		}

		all_keys = true;
		// Check if any key is not collected
		for (int k = 0; k < num_keys; k++)
		{
			if (!keys[k].IsCollected())
			{
				all_keys = false;
				break;
			}
		}

		// A mouse selection lasts only while the left button is held; releasing it deselects.
		if (clicked_sphere && !Input.GetMouseButton(0))
		{
			active_sphere = -1;
			clicked_sphere = false;
		}

		if (Input.GetButtonDown("Reset"))
		{
			Reset();
		}

		if (is_rotating)
		{
			// At 240 degrees per second a 60-degree turn takes 0.25 s, and it snaps exactly once
			// within 0.1 degree.
			angle = Mathf.MoveTowardsAngle(angle, target_angle, Time.deltaTime * 240.0f);
			if (Mathf.Abs(angle - target_angle) < 0.1f)
			{
				angle = target_angle;
				is_rotating = false;
			}

			// The coordinate system (and with it the gravity direction) is updated
			// once the rotation is close to its target.
			if (Mathf.Abs(angle - target_angle) < 30.0f)
			{
				UpdateCoordinateSystem();
			}

			// For example, angle -30 gives cos(-90 degrees) = 0, so inverted objects are flat
			// mid-turn.
			inversion_parameter = Mathf.Cos(angle * 3.0f * Mathf.Deg2Rad);
			base_orientation = Quaternion.Euler(new Vector3(0, 0, angle));
		}
		else
		{
			// Keyboard rotation takes precedence over mouse hover, and neither is checked during a
			// rotation.
			if (Input.GetButtonDown("RotateCCW"))
			{
				RotateCCW();
			}
			else if (Input.GetButtonDown("RotateCW"))
			{
				RotateCW();
			}
			else if (!clicked_sphere)
			{
				Ray mouse_ray = Camera.main.ScreenPointToRay(Input.mousePosition);

				RaycastHit hit;
				// A 20-unit ray limited to the sphere layer; the hit collider's Sphere provides
				// the index.
				if (Physics.Raycast(mouse_ray, out hit, 20.0f, sphere_layer_mask))
				{
					Sphere sphere = hit.collider.GetComponent<Sphere>();
					hovered_sphere_index = sphere.sphere_index;

					if (Input.GetMouseButtonDown(0))
					{
						active_sphere = hovered_sphere_index;
						clicked_sphere = true;
						PlayAudioClip(select_clip);
					}
				}
			}

			if (clicked_sphere)
			{
				Ray mouse_ray = Camera.main.ScreenPointToRay(Input.mousePosition);

				Vector3 sphere_position = spheres[active_sphere].transform.position;
				// Intersects the mouse ray with the plane through the active sphere perpendicular
				// to down: the sphere's distance along down, divided by the ray's down component,
				// gives the ray length to that plane.
				float distance = Vector3.Dot(down, sphere_position - mouse_ray.origin);
				float cos_angle = Vector3.Dot(down, mouse_ray.direction);
				float hit_distance = distance / cos_angle;

				Vector3 hit_point = mouse_ray.origin + hit_distance * mouse_ray.direction;

				Vector3 offset = hit_point - sphere_position;

				// The offset along the board axes, scaled by 4, becomes drag input for
				// FixedUpdate; for example, a point 0.25 to the right gives x = 1.
				mouse_input.x = sphere_speed * 2.0f * Vector3.Dot(right, offset);
				mouse_input.y = sphere_speed * 2.0f * Vector3.Dot(forward, offset);
			}
		}
	}

	void FixedUpdate()
	{
		// Cleared below by any sphere that is neither on the ground nor in a hole.
		all_on_ground = true;

		// Iterate over all spheres, updating the selection graphics,
		// removing downwards velocity, and count up spheres on ground.
		bool can_any_spheres_move = true;
		for (int i = 0; i < max_spheres; i++)
		{
			Sphere sphere = spheres[i];
			if (sphere == null) continue;

			// While some spheres can move, the active_sphere can't move unless the
			// shakiness is completely gone.
			if (i == active_sphere && !sphere.CanMove())
			{
				// Set once the active sphere is found unable to move; spheres earlier in the array
				// have already seen it true.
				can_any_spheres_move = false;
			}

			Vector3 pre_position = sphere.rigidbody.position;

			// A sphere in a hole is pinned to the hole's centre unless it is the active sphere
			// outside a rotation; moving that sphere more than 0.01 away releases it.
			if (sphere.hole)
			{
				if (i != active_sphere || is_rotating)
				{
					sphere.rigidbody.position = sphere.hole.transform.position;
				}
				else if (Vector3.Distance(
					pre_position, sphere.hole.transform.position) >
					0.01f)
				{
					sphere.hole = null;
				}
			}

			if (!sphere.OnGround() && sphere.hole == null)
			{
				all_on_ground = false;
			}

			// Keeps only the component along down, so sideways motion is dropped every step and a
			// sphere stops as soon as input stops.
			float speed_without_gravity = Vector3.Dot(sphere.rigidbody.velocity, down);

			// A negative value means moving against gravity; it is zeroed except for the active
			// sphere while it cannot move.
			if (speed_without_gravity < 0.0f)
			{
				if (i != active_sphere || can_any_spheres_move)
				{
					speed_without_gravity = 0.0f;
				}
			}

			sphere.rigidbody.velocity = down * speed_without_gravity;

			// Uses the position from before this step; a sphere more than 6 units from the world
			// origin fails the level.
			if (pre_position.magnitude > 6.0f)
			{
				Fail();
			}
		}

		if (victory)
		{
			return;
		}

		if (active_sphere >= 0 && !is_rotating)
		{
			if (can_any_spheres_move)
			{ // Also add mouse input to keyboard input
				Vector2 input = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
				// Same dead-zone rescale as in GameCamera, so a magnitude of 0.625 yields 0.5.
				float factor = Mathf.Clamp01((input.magnitude - analog_stick_dead_zone) / 0.75f);
				input.Normalize();
				input *= factor;

				if (clicked_sphere)
				{
					input += mouse_input;
					// Keyboard plus drag is capped at magnitude 2; keyboard input alone never
					// exceeds 1.
					if (input.magnitude > 2.0f)
					{
						input.Normalize();
						input *= 2.0f;
					}
				}

				Vector3 push = sphere_speed * (forward * input.y + right * input.x);

				Rigidbody body = spheres[active_sphere].rigidbody;
				// VelocityChange adds speed directly, ignoring mass; for example, full right input
				// adds 2 units per second along right for this step only.
				body.AddForce(push, ForceMode.VelocityChange);
			}
		}
	}
}
