using UnityEngine;

public class Goal : MonoBehaviour
{
	private GameCore core;

	// The sphere that needs to visit this goal.
	public int sphere_index;

	[HideInInspector]
	public bool is_satisfied;

	void Start()
	{
		core = GameCore.instance;
		core.goals[sphere_index].Add(this);
	}

	void FixedUpdate()
	{
		// Satisfied while every key is collected and its sphere stands on it.
		Sphere sphere = core.spheres[sphere_index];
		is_satisfied = core.all_keys && sphere && Vector3.Distance(sphere.rigidbody.position, transform.position) < 0.25f;
	}
}
