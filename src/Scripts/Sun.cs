/*
 * Each late update, turns the object 180 degrees about the parent's Z axis while the core's
 * inversion parameter is negative; otherwise restores the rotation read at Start.
 */
using UnityEngine;

public class Sun : MonoBehaviour
{
	// core
	private GameCore core;

	// initial
	private Quaternion initial_orientation;

	private void Start()
	{
		core = GameCore.instance;
		initial_orientation = transform.localRotation;
	}

	private void LateUpdate()
	{
		if(core.inversion_parameter < 0)
		{
			transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180)) * initial_orientation;
		}
		else
		{
			transform.localRotation = initial_orientation;
		}
	}
}
