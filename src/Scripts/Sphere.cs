using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(MeshRenderer))]
public class Sphere : MonoBehaviour
{
	// core
	private GameCore core;
	[HideInInspector]
	public Rigidbody rigidbody;
	private int world_layer_mask;
	
	// initial
	private Vector3 initial_position;
	private Quaternion initial_orientation;
	
	// state inside level
	private bool was_rotating = true;
	
	// index inside level and globally
	public int sphere_index;

	// appearance
	private Material material;
	private float brightness;
	[HideInInspector]
	public float glow;
	
	// physics
	private float radius = 0.25f;

	// gameplay
	private bool is_active = true;
	[HideInInspector]
	public Hole hole;

	private void Start()
	{
		initial_position = transform.position;
		initial_orientation = transform.rotation;

		rigidbody = GetComponent<Rigidbody>();

		MeshRenderer renderer = GetComponent<MeshRenderer>();
		// Reading renderer.material gives this renderer its own copy of the material. Putting it
		// back as sharedMaterial keeps the _Brightness and _Glow writes on this sphere only.
		material = renderer.material;
		renderer.sharedMaterial = material;

		core = GameCore.instance;
		// sphere_index must be a valid slot in core.spheres. A second sphere with the same index
		// overwrites this entry.
		core.spheres[sphere_index] = this;

		world_layer_mask = 1 << LayerMask.NameToLayer("world");
	}
	
	/// <summary>
	/// Returns the centre position along movement_direction at which the sphere first touches
	/// target. It solves |p + t·d − target|² = r² in half-b form, so d must be unit length.
	/// Example: p=(0,0,−10), d=forward, target at the origin, r=0.25 gives b_2=−10, c=99.9375,
	/// disc=0.0625 and t=9.75, so the centre ends at z=−0.25.
	/// </summary>
	Vector3 MoveSphereToPoint(Vector3 sphere_position, float sphere_radius, Vector3 movement_direction, Vector3 target)
	{
		// Calculate distance between the target and sphere's center
		Vector3 diff = sphere_position - target;
		
		// Calculate coefficients a, b and c to solve the square equeation
		float b_2 = Vector3.Dot(movement_direction, diff);
		float c = Vector3.Dot(diff, diff) - sphere_radius * sphere_radius;
		float disc = b_2 * b_2 - c;
		
		// If point is not close enough, just project it to plane of the sphere's contact point
		float t;
		// A negative discriminant means the line misses the sphere of radius r around target.
		if(disc >= 0.0f)
			t = -b_2 - Mathf.Sqrt(disc);
		else
			t = b_2 / (diff.magnitude * movement_direction.sqrMagnitude);

		Vector3 contact_position = sphere_position + t * movement_direction;
		return contact_position;
	}

	// =================================================================================================================
	// Physics
	
	private void Sleep()
	{
		// The body is kinematic while core.is_rotating holds, so physics does not move it. Zeroing
		// velocity means no speed carries over into or out of that state.
		rigidbody.isKinematic = true;
		rigidbody.velocity = Vector3.zero;
	}

	private void WakeUp()
	{
		rigidbody.isKinematic = false;
		rigidbody.velocity = Vector3.zero;
	}

	private void TouchTheWorld()
	{
		// Starts 10 units behind and sweeps 20 forward, so world geometry is found up to 10 units
		// either side along z.
		Vector3 test_position = rigidbody.position - Vector3.forward * 10.0f;
		
		Ray ray = new Ray(test_position, Vector3.forward);
		RaycastHit contact_info;
		if(Physics.SphereCast(ray, radius, out contact_info, 20.0f, world_layer_mask))
		{
			Debug.DrawLine(ray.origin, contact_info.point, Color.blue, 0);
			
			// Move sphere
			rigidbody.MovePosition(MoveSphereToPoint(test_position, radius, Vector3.forward, contact_info.point));
		}
	}

	/// <summary>
	/// Rotation is not restored because Update and FixedUpdate rewrite it every frame. Setting
	/// was_rotating to true makes the next FixedUpdate without rotation call WakeUp.
	/// </summary>
	public void Reset()
	{
		transform.position = initial_position;
		rigidbody.velocity = Vector3.zero;
		was_rotating = true;
		hole = null;
	}

	// Keep in mind that we can move in slight air in the code below
	public bool CanMove()
	{
		Ray ray = new Ray(rigidbody.position, core.down);
		// A half-radius cast over one radius reaches 0.125 + 0.25 = 0.375 below the centre, which
		// is half a radius under the sphere's bottom.
		float cast_radius = radius * 0.5f;
		float cast_distance = radius * 1.0f;
		RaycastHit info;
		if(Physics.SphereCast(ray, cast_radius, out info, cast_distance, world_layer_mask))
		{
			Debug.DrawLine(ray.origin, info.point, Color.blue, 0);
			return true;
		}
		else
		{
			return false;
		}
	}

	// Strictly <= 2 * radius
	public bool OnGround()
	{
		Ray ray = new Ray(rigidbody.position, core.down);
		// This is 0.5 from the centre, so ground up to one radius below the sphere's bottom still
		// counts.
		float touch_distance = radius * 2.0f;
		RaycastHit info;
		if(Physics.Raycast(ray, out info, touch_distance, world_layer_mask))
		{
			Debug.DrawLine(ray.origin, info.point, Color.green, 0);
			return true;
		}
		else
		{
			return false;
		}
	}

	// =================================================================================================================
	// Processing game state
	
	private void UpdateActiveness()
	{
		if(is_active && core.active_sphere != sphere_index)
		{
			is_active = false;
		}
		if(!is_active && core.active_sphere == sphere_index)
		{
			is_active = true;
		}

		bool is_hovered = (core.hovered_sphere_index == sphere_index);
		// Targets are 1 when active, 0.75 when hovered and 0.5 otherwise. At 4 per second the full
		// change from 0.5 to 1 takes 0.125 s.
		brightness = Mathf.MoveTowards(brightness, is_active ? 1.0f : (is_hovered ? 0.75f : 0.5f), Time.deltaTime * 4.0f);
		material.SetFloat("_Brightness", brightness);
	}

	private void Update()
	{
		material.SetFloat("_Glow", glow);

		rigidbody.MoveRotation(core.base_orientation * initial_orientation);

		UpdateActiveness();
		
		// If we are rotating gravity and sphere don't fall in hole, try to touch the wall
		if(core.is_rotating && hole == null)
			TouchTheWorld();

		if(hole != null)
			Debug.DrawLine(rigidbody.position, Vector3.zero);
	}

 	// Physics simulation
	private void FixedUpdate()
	{
		// update a rotation once more to fix interpolation glitch
		rigidbody.MoveRotation(core.base_orientation * initial_orientation);
	
		// was_rotating starts true, so the first step without rotation calls WakeUp and makes the
		// body non-kinematic.
		if(core.is_rotating != was_rotating)
		{
			was_rotating = core.is_rotating;
			if(core.is_rotating)
				Sleep();
			else
				WakeUp();
		}
	}
}
