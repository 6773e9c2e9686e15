/*
 * Repeatedly spins the object one full turn about a random axis with eased start and end, pausing
 * between spins.
 */
using UnityEngine;

public class Logo : MonoBehaviour
{
	private Quaternion initial_orientation;
	private Vector3 axis;
	private float offset;
	/// <summary>
	/// t advances by 0.25 per second, so each spin lasts 4 seconds; offset staggers the start.
	/// </summary>
	private float t = -0.5f;

	void Start()
	{
		initial_orientation = transform.localRotation;
		offset = Random.Range(0.0f, 0.25f);
		axis = Random.onUnitSphere;
	}

	private float tween3(float x)
	{
		return (3.0f - 2.0f * x) * x * x;
	}

	private float tween5(float x)
	{
		return (10.0f + (-15 + 6 * x) * x) * x * x * x;
	}

	private float tween_2_n(float x, int n)
	{
		// Squaring n times gives x^(2^n) / (x^(2^n) + (1-x)^(2^n)); n = 2 matches tween.
		float positive = x;
		float negative = 1.0f - x;
		for (int i = 0; i < n; i++)
		{
			positive *= positive;
			negative *= negative;
		}
		return positive / (positive + negative);
	}

	private float tween(float x)
	{
		// x^4 / (x^4 + (1 - x)^4)
		float positive = x;
		positive *= positive;
		positive *= positive;
		float negative = 1.0f - x;
		negative *= negative;
		negative *= negative;
		// Maps 0 to 0, 0.5 to 0.5 and 1 to 1, flat near both ends.
		return positive / (positive + negative);
	}

	void Update()
	{
		t += Time.deltaTime * 0.25f;
		if (t + offset >= 1.0f)
		{
			// After the drop, t + offset lands between -0.75 and -0.25, giving a pause of 1 to 3
			// seconds before the next spin.
			t -= 1.5f;
			offset = Random.Range(0.0f, 0.25f);
			axis = Random.onUnitSphere;
			transform.localRotation = initial_orientation;
		}

		if (t + offset > 0)
			transform.localRotation = initial_orientation * Quaternion.AngleAxis(360.0f * tween(t + offset), axis);
	}
}
