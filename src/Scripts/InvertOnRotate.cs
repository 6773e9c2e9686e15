/*
 * Scales the object's z by GameCore's inversion_parameter each frame, mirroring it across a
 * 60-degree turn.
 */
using UnityEngine;

public class InvertOnRotate : MonoBehaviour
{
	private Vector3 initial_scale;
	private GameCore core;

	void Start()
	{
		core = GameCore.instance;

		initial_scale = transform.localScale;
	}

	void LateUpdate()
	{
		Vector3 new_scale = initial_scale;
		new_scale.z *= core.inversion_parameter;
		transform.localScale = new_scale;
	}
}
