/*
 * Orbits the title camera around its parent at a distance of 5, driven by the view stick plus a
 * right-button mouse drag and tilted up to 30 degrees per axis. Pressing Reset loads scene 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScreen : MonoBehaviour
{
	private Vector2 mouse_input = Vector2.zero;

	private void Update()
	{
		Vector2 view_input = new Vector2(Input.GetAxis("ViewHorizontal"), Input.GetAxis("ViewVertical"));
		// Stick length beyond the dead zone is rescaled over a 0.75 range, so the input reaches
		// full length at the dead zone plus 0.75.
		float view_length = Mathf.Clamp01((view_input.magnitude - GameCore.analog_stick_dead_zone) / 0.75f);
		view_input.Normalize();
		view_input *= view_length;

		if(Input.GetMouseButton(1))
		{
			Vector2 target;
			target.x = Input.mousePosition.x * 2.0f / Screen.width - 1.0f;
			target.y = 1.0f - Input.mousePosition.y * 2.0f / Screen.height;
			mouse_input = Vector2.MoveTowards(mouse_input, target, Time.deltaTime * 5.0f);
		}
		else
		{
			mouse_input = Vector2.MoveTowards(mouse_input, Vector2.zero, Time.deltaTime * 5.0f);
		}
		view_input += mouse_input;
		if(view_input.magnitude > 1.0f)
			view_input.Normalize();

		float yaw = view_input.x * 30.0f;
		float pitch = view_input.y * 30.0f;

		transform.localRotation = Quaternion.Euler(new Vector3(pitch, yaw, 0));
		transform.localPosition = transform.localRotation * (Vector3.back * 5.0f);

		if(Input.GetButtonDown("Reset"))
		{
		  StartGame();
		}
	}

	public void StartGame()
	{
		SceneManager.LoadScene(1);
	}
}
