/*
 * Merges every child MeshGeneration mesh into one mesh in this object's local space, then keeps
 * two versions: the original and a copy with flipped normals and reversed winding. Each frame and
 * physics step it scales z by the shared inversion parameter, shows the reversed copy while that
 * parameter is negative, and passes gravity direction and sphere positions to its material.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshCollider))]
public class World : MonoBehaviour
{
	GameCore core;
	Mesh mesh_a;
	Mesh mesh_b;
	MeshFilter mesh_filter;
	MeshCollider mesh_collider;
	Material material;
	/// <summary>
	/// Starts true, so the first Update with a non-negative parameter installs mesh_a.
	/// </summary>
	bool is_inverted = true;

	readonly string[] property_names = {
		"_p0", "_p1", "_p2", "_p3",
	};

	void Start()
	{
		core = GameCore.instance;
		mesh_filter = GetComponent<MeshFilter>();
		mesh_collider = GetComponent<MeshCollider>();
		material = GetComponent<MeshRenderer>().sharedMaterial;

		MergeGeneratedMeshes();
	}

	void MergeGeneratedMeshes()
	{
		var meshes = GetComponentsInChildren<MeshGeneration>();
		int total_vcount = 0;
		int total_fcount = 0;
		for(int i = 0; i < meshes.Length; i++)
		{
			var mesh = meshes[i].GetComponent<MeshFilter>().sharedMesh;
			total_vcount += mesh.vertices.Length;
			total_fcount += mesh.triangles.Length;
		}

		var vertices = new Vector3[total_vcount];
		var normals = new Vector3[total_vcount];
		var triangles = new int[total_fcount];

		int varray_index = 0;
		int tarray_index = 0;
		for(int i = 0; i < meshes.Length; i++)
		{
			var mesh = meshes[i].GetComponent<MeshFilter>().sharedMesh;

			for(int j = 0, jN = mesh.triangles.Length; j < jN; j++)
			{
				// Offsets each index by the count of vertices already copied: if the first mesh
				// had 24 vertices, index 0 of the second becomes 24.
				triangles[tarray_index] = varray_index + mesh.triangles[j];
				++tarray_index;
			}

			// Maps a child's local coordinates through world space into this object's local space.
			var l2w = transform.worldToLocalMatrix * meshes[i].transform.localToWorldMatrix;
			for(int j = 0, jN = mesh.vertices.Length; j < jN; j++)
			{
				vertices[varray_index] = l2w.MultiplyPoint3x4(mesh.vertices[j]);
				normals[varray_index] = l2w.MultiplyVector(mesh.normals[j]);
				++varray_index;
			}
		}

		for(int i = 0; i < meshes.Length; i++)
		{
			DestroyObject(meshes[i].gameObject);
		}

		mesh_a = new Mesh();
		mesh_a.vertices = vertices;
		mesh_a.normals = normals;
		mesh_a.triangles = triangles;

		for(int i = 0; i < varray_index; i++)
		{
			normals[i] = -normals[i];
		}
		// Swapping each triangle's first and third index reverses its winding, so (0,1,2) becomes
		// (2,1,0).
		for(int i = 0; i < tarray_index; i += 3)
		{
			int tmp = triangles[i];
			triangles[i] = triangles[i + 2];
			triangles[i + 2] = tmp;
		}

		mesh_b = new Mesh();
		mesh_b.vertices = vertices;
		mesh_b.normals = normals;
		mesh_b.triangles = triangles;
	}	

	void Update()
	{
		transform.localScale = new Vector3(1f, 1f, core.inversion_parameter);

		// A negative z scale mirrors the mesh, and the reversed copy is swapped in only when the
		// sign changes, not every frame.
		if((core.inversion_parameter < 0f) != is_inverted)
		{
			is_inverted = (core.inversion_parameter < 0f);
			if(is_inverted)
			{
				mesh_filter.sharedMesh = mesh_b;
				mesh_collider.sharedMesh = mesh_b;
			}
			else
			{
				mesh_filter.sharedMesh = mesh_a;
				mesh_collider.sharedMesh = mesh_a;
			}
		}

		material.SetVector("_Gravity", Physics.gravity.normalized);
		// Index i selects from property_names, which holds four names, so GameCore.max_spheres
		// must not exceed four.
		for(int i = 0; i < GameCore.max_spheres; i ++)
		{
			if(core.spheres[i] != null)
			{
				material.SetVector(property_names[i], core.spheres[i].rigidbody.position);
			}
			else
			{
				material.SetVector(property_names[i], new Vector4(0f, 0f, 100f, 1f));
			}
		}
	}

	void FixedUpdate()
	{
		Update();
	}
}
