/*
 * Turns a dragged on-screen knob into the core's virtual analog stick. While the mouse is held,
 * the knob follows it, is clamped to a diamond of taxicab radius 72 around its start, and writes
 * its offset each frame. Releasing the mouse snaps the knob back.
 */
using UnityEngine;

public class VirualAnalogInput : MonoBehaviour
{
	// core
	private GameCore core;

	// initial
	private Vector3 initial_position;

	// logic state
	private bool is_clicked;
	private float max_distance = 72.0f;

	private void Start()
	{
		core = GameCore.instance;
		initial_position = transform.localPosition;
	}
	
	// taxicab norm
	private float TaxiNorm(Vector3 v)
	{
		return System.Math.Abs(v.x) + System.Math.Abs(v.y) + System.Math.Abs(v.z);
	}
	
	// max norm
	private float MaxNorm(Vector3 v)
	{
		return Mathf.Max(new float[] { System.Math.Abs(v.x), System.Math.Abs(v.y), System.Math.Abs(v.z) } );
	}
	
	// min norm
	private float MinNorm(Vector3 v)
	{
		return Mathf.Min(new float[] { System.Math.Abs(v.x), System.Math.Abs(v.y), System.Math.Abs(v.z) } );
	}

	private void Update()
	{
		// Cleared every frame, so the stick reads zero whenever the knob is not held or sits at
		// its start.
		core.virtual_analog_stick = Vector2.zero;
		
		if(is_clicked)
		{
			transform.position = Input.mousePosition;

			Vector3 value = transform.localPosition - initial_position;
			value.z = 0;
			
			float taxi_norm = TaxiNorm(value) / max_distance;

			if(Mathf.Approximately(taxi_norm, 0.0f))
				return;

			if(taxi_norm > 1.0f)
			{
				value /= taxi_norm;
				taxi_norm = 1.0f;
			}

			transform.localPosition = value + initial_position;
			Vector2 r_value = new Vector2(value.x, value.y) / max_distance;
			// interpolation coefficient
			float r = taxi_norm / (Mathf.Sqrt(Mathf.Abs(r_value.x) + Mathf.Abs(r_value.y)));
			core.virtual_analog_stick = r_value * r;
			core.virtual_analog_stick.y = -core.virtual_analog_stick.y;
		}
	}

	public void MouseButtonDown()
	{
		is_clicked = true;
	}

	public void MouseButtonUp()
	{
		is_clicked = false;
		transform.localPosition = initial_position;
	}
}
