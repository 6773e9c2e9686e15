/*
 * Each physics step, marks any sphere whose centre lies within 0.01 of this object as sitting in
 * it.
 */
using UnityEngine;

public class Hole : MonoBehaviour
{
	private GameCore core;

	void Start()
	{
		core = GameCore.instance;
	}

	void FixedUpdate()
	{
		Vector3 pos = transform.position;
		for (int i = 0; i < GameCore.max_spheres; i++)
		{
			Sphere sphere = core.spheres[i];
			if (sphere && Vector3.Distance(sphere.rigidbody.position, pos) < 0.01f)
			{
				sphere.hole = this;
			}
		}
	}
}
