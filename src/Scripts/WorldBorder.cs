/*
 * Builds a 30-vertex, 18-triangle frame around a box of size world_size, reaching border_width
 * past the box, and uses it for both rendering and collision. Three L-shaped strips lie on the
 * box's top, back and left planes, and three quads close the outer +z, +x and -y sides. While the
 * shared inversion parameter is negative, the object is mirrored through its origin.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshCollider))]
public class WorldBorder : MonoBehaviour
{
	public Vector3 world_size = new Vector3(2f, 2f, 2f);
	public float border_width = 0.25f;

	GameCore core;

	void Start()
	{
		core = GameCore.instance;
		Generate();
		// Calling Generate again later replaces only the filter's mesh; the collider keeps the
		// mesh assigned here.
		GetComponent<MeshCollider>().sharedMesh = GetComponent<MeshFilter>().sharedMesh;
	}

	public void Generate()
	{
		var half = world_size * 0.5f;
		// With the defaults, half is (1,1,1) and out_ is (1.25,1.25,1.25), so inner edges sit at
		// magnitude 1 and outer edges at 1.25.
		var out_ = half + Vector3.one * border_width;
		var vertices = new Vector3[30];
		var normals = new Vector3[30];

		// Vertex order matters to the index loops: six-vertex L strips start at 0, 6 and 12, and
		// four-vertex quads at 18, 22 and 26.
		int varray_index = 0;
		vertices[varray_index] = new Vector3(-half.x, half.y, half.z);
		normals[varray_index++] = Vector3.up;
		vertices[varray_index] = new Vector3(-half.x, half.y, out_.z);
		normals[varray_index++] = Vector3.up;
		vertices[varray_index] = new Vector3(half.x, half.y, half.z);
		normals[varray_index++] = Vector3.up;
		vertices[varray_index] = new Vector3(out_.x, half.y, out_.z);
		normals[varray_index++] = Vector3.up;

		vertices[varray_index] = new Vector3(half.x, half.y, -half.z);
		normals[varray_index++] = Vector3.up;
		vertices[varray_index] = new Vector3(out_.x, half.y, -half.z);
		normals[varray_index++] = Vector3.up;
		// The back strip repeats the corner at (half.x, half.y, -half.z) with a back normal
		// instead of reusing index 4, so each face keeps its own flat normal.
		vertices[varray_index] = new Vector3(half.x, half.y, -half.z);
		normals[varray_index++] = Vector3.back;
		vertices[varray_index] = new Vector3(out_.x, half.y, -half.z);
		normals[varray_index++] = Vector3.back;

		vertices[varray_index] = new Vector3(half.x, -half.y, -half.z);
		normals[varray_index++] = Vector3.back;
		vertices[varray_index] = new Vector3(out_.x, -out_.y, -half.z);
		normals[varray_index++] = Vector3.back;
		vertices[varray_index] = new Vector3(-half.x, -half.y, -half.z);
		normals[varray_index++] = Vector3.back;
		vertices[varray_index] = new Vector3(-half.x, -out_.y, -half.z);
		normals[varray_index++] = Vector3.back;

		vertices[varray_index] = new Vector3(-half.x, -half.y, -half.z);
		normals[varray_index++] = Vector3.left;
		vertices[varray_index] = new Vector3(-half.x, -out_.y, -half.z);
		normals[varray_index++] = Vector3.left;

		vertices[varray_index] = new Vector3(-half.x, -half.y, half.z);
		normals[varray_index++] = Vector3.left;
		vertices[varray_index] = new Vector3(-half.x, -out_.y, out_.z);
		normals[varray_index++] = Vector3.left;

		vertices[varray_index] = new Vector3(-half.x, half.y, half.z);
		normals[varray_index++] = Vector3.left;
		vertices[varray_index] = new Vector3(-half.x, half.y, out_.z);
		normals[varray_index++] = Vector3.left;

		// Outer quads follow, each spanning one side's outer corners: forward at z = out_.z, right
		// at x = out_.x, down at y = -out_.y.
		vertices[varray_index] = new Vector3(-half.x, -out_.y, out_.z);
		normals[varray_index++] = Vector3.forward;
		vertices[varray_index] = new Vector3(-half.x, half.y, out_.z);
		normals[varray_index++] = Vector3.forward;
		vertices[varray_index] = new Vector3(out_.x, half.y, out_.z);
		normals[varray_index++] = Vector3.forward;
		vertices[varray_index] = new Vector3(out_.x, -out_.y, out_.z);
		normals[varray_index++] = Vector3.forward;

		vertices[varray_index] = new Vector3(out_.x, half.y, out_.z);
		normals[varray_index++] = Vector3.right;
		vertices[varray_index] = new Vector3(out_.x, half.y, -half.z);
		normals[varray_index++] = Vector3.right;
		vertices[varray_index] = new Vector3(out_.x, -out_.y, -half.z);
		normals[varray_index++] = Vector3.right;
		vertices[varray_index] = new Vector3(out_.x, -out_.y, out_.z);
		normals[varray_index++] = Vector3.right;

		vertices[varray_index] = new Vector3(out_.x, -out_.y, -half.z);
		normals[varray_index++] = Vector3.down;
		vertices[varray_index] = new Vector3(-half.x, -out_.y, -half.z);
		normals[varray_index++] = Vector3.down;
		vertices[varray_index] = new Vector3(-half.x, -out_.y, out_.z);
		normals[varray_index++] = Vector3.down;
		vertices[varray_index] = new Vector3(out_.x, -out_.y, out_.z);
		normals[varray_index++] = Vector3.down;

		int[] triangles = new int[54];
		int iarray_index = 0;
		// Each L strip becomes four triangles: vertices 0 to 3 form one quad and 2 to 5 the next,
		// joined at the inner/outer pair 2 and 3.
		for(int i = 0; i <= 12; i += 6)
		{
			triangles[iarray_index++] = 0 + i;
			triangles[iarray_index++] = 1 + i;
			triangles[iarray_index++] = 2 + i;
			triangles[iarray_index++] = 2 + i;
			triangles[iarray_index++] = 1 + i;
			triangles[iarray_index++] = 3 + i;
			triangles[iarray_index++] = 2 + i;
			triangles[iarray_index++] = 3 + i;
			triangles[iarray_index++] = 5 + i;
			triangles[iarray_index++] = 5 + i;
			triangles[iarray_index++] = 4 + i;
			triangles[iarray_index++] = 2 + i;
		}
		// Each outer quad splits along its 19–21 diagonal into two triangles; 36 strip indices
		// plus 18 quad indices fill the 54-entry array.
		for(int i = 0; i <= 8; i += 4)
		{
			triangles[iarray_index++] = 18 + i;
			triangles[iarray_index++] = 21 + i;
			triangles[iarray_index++] = 19 + i;
			triangles[iarray_index++] = 19 + i;
			triangles[iarray_index++] = 21 + i;
			triangles[iarray_index++] = 20 + i;
		}

		var the_mesh = new Mesh();
		the_mesh.vertices = vertices;
		the_mesh.normals = normals;
		the_mesh.triangles = triangles;
		GetComponent<MeshFilter>().sharedMesh = the_mesh;
	}

	void LateUpdate()
	{
		// Scaling all three axes by -1 reflects every vertex through the object's origin, so the
		// default outer z edge at 1.25 moves to -1.25.
		if(core.inversion_parameter < 0f)
		{
			transform.localScale = Vector3.one * -1f;
		}
		else
		{
			transform.localScale = Vector3.one;
		}
	}
}
