/*
 * Keeps the mesh's starting world rotation, turned along with GameCore's animated board
 * orientation.
 */
using UnityEngine;

public class KeyMesh : MonoBehaviour
{
	private GameCore core;
	private Quaternion initial_orientation;

	void Start()
	{
		core = GameCore.instance;
		initial_orientation = transform.rotation;
	}

	void LateUpdate()
	{
		transform.rotation = core.base_orientation * initial_orientation;
	}
}
