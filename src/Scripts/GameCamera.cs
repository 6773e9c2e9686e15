/*
 * Tilts the camera each frame by up to 30 degrees of yaw and pitch, driven by the view stick plus
 * the mouse while the right button is held, on top of GameCore's board rotation, at a fixed
 * distance.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GameCamera : MonoBehaviour
{
	private GameCore core;

	private Vector2 mouse_input = Vector2.zero;

	private float z;

	void Start()
	{
		core = GameCore.instance;
		z = transform.localPosition.z;
	}

	void LateUpdate()
	{
		Vector2 input = new Vector2(Input.GetAxis("ViewHorizontal"), Input.GetAxis("ViewVertical"));
		input += core.virtual_analog_stick;
		// Rescales the magnitude past the dead zone to 0..1: 0.25 gives 0, 0.625 gives 0.5, and 1
		// or more gives 1.
		float factor = Mathf.Clamp01((input.magnitude - GameCore.analog_stick_dead_zone) / 0.75f);
		input.Normalize();
		input *= factor;

		if (Input.GetMouseButton(1))
		{
			Vector2 target = new Vector2();
			// Maps the mouse to -1..1 with y flipped; the offset eases at 5 units per second, so
			// it drifts back to zero after release.
			target.x = Input.mousePosition.x * 2.0f / Screen.width - 1.0f;
			target.y = 1.0f - Input.mousePosition.y * 2.0f / Screen.height;
			mouse_input = Vector2.MoveTowards(mouse_input, target, Time.deltaTime * 5.0f);
		}
		else
		{
			mouse_input = Vector2.MoveTowards(mouse_input, Vector2.zero, Time.deltaTime * 5.0f);
		}

		input += mouse_input;
		if (input.magnitude > 1.0f)
			input.Normalize();

		float yaw = input.x * 30.0f;
		float pitch = input.y * 30.0f;
		transform.localRotation = core.base_orientation * Quaternion.Euler(new Vector3(pitch, yaw, 0));
		// Places the camera along its rotated forward axis at the distance z read in Start.
		transform.localPosition = transform.localRotation * Vector3.forward * z;
	}
}
