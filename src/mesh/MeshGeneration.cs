/*
 * Generates procedural meshes for level pieces inside a unit cell centred on the origin, with each
 * axis running from -0.5 to 0.5. Awake picks one generator from the serialized shape and gives its
 * mesh to the MeshFilter as the shared mesh. Each generator fills vertex and normal arrays, lists
 * triangle indices into them, and packs them into a new Mesh. Invert and Combine build new meshes
 * from existing ones.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class MeshGeneration : MonoBehaviour
{
	/// <summary>
	/// The staircase has 8 steps, so each tread and riser spans 1/8 = 0.125 of the cell.
	/// </summary>
	private const int num_steps = 8;
	/// <summary>
	/// The quarter circle is split into 12 segments of 7.5 degrees each.
	/// </summary>
	private const int num_arc_segments = 12;
		
	private Mesh mesh_a;
	private Mesh mesh_b;
	private MeshFilter mesh_filter;

	public enum Shape
	{
		StairSteps, StairBackwall, StairFrontwall, CylindricPart, Square, Triangle0, Triangle1, Hole
	}

	// The shape this piece generates, as the level sets it.
	public Shape shape;

	void Awake()
	{
		mesh_filter = GetComponent<MeshFilter>();
		// The discard arm catches Hole, the only value without an arm of its own.
		mesh_a = shape switch
		{
			Shape.StairSteps => GenerateStairSteps(),
			Shape.StairBackwall => GenerateStairBackwall(),
			Shape.StairFrontwall => GenerateStairFrontwall(),
			Shape.CylindricPart => GenerateCylindricPart(),
			Shape.Square => GenerateSquare(),
			Shape.Triangle0 => GenerateTriangle0(),
			Shape.Triangle1 => GenerateTriangle1(),
			_ => GenerateHole(),
		};
		mesh_filter.sharedMesh = mesh_a;
	}

	/// <summary>
	/// Builds 8 upward-facing treads and 8 left-facing risers, each a quad spanning z from -0.5 to
	/// 0.5. Step i's tread lies at height x = i/8 - 0.5 from x to x2, and its riser stands at x2
	/// from y = x up to x2. For i = 0 the tread is at y = -0.5 from -0.5 to -0.375, and the riser
	/// is at x = -0.375 from y = -0.5 to -0.375.
	/// </summary>
	public Mesh GenerateStairSteps()
	{
		Vector3[] vertices = new Vector3[98];
		Vector3[] normals = new Vector3[98];
		int v = 0;

		for(int i = 0; i < num_steps; i++)
		{
			float x = (float)i / num_steps - 0.5f;
			float x2 = (float)(i+1) / num_steps - 0.5f;
			vertices[v].x = x;
			vertices[v].y = x;
			vertices[v].z = -0.5f;
			normals[v] = Vector3.up;
			v++;
			vertices[v].x = x;
			vertices[v].y = x;
			vertices[v].z =  0.5f;
			normals[v] = Vector3.up;
			v++;
			vertices[v].x = x2;
			vertices[v].y = x;
			vertices[v].z =  0.5f;
			normals[v] = Vector3.up;
			v++;
			vertices[v].x = x2;
			vertices[v].y = x;
			vertices[v].z = -0.5f;
			normals[v] = Vector3.up;
			v++;
		}

		for(int i = 0; i < num_steps; i++)
		{
			float x  = (float)(i+0) / num_steps - 0.5f;
			float x2 = (float)(i+1) / num_steps - 0.5f;
			vertices[v].x =  x2;
			vertices[v].y =  x;
			vertices[v].z = -0.5f;
			normals[v] = Vector3.left;
			v++;
			vertices[v].x =  x2;
			vertices[v].y =  x;
			vertices[v].z =  0.5f;
			normals[v] = Vector3.left;
			v++;
			vertices[v].x =  x2;
			vertices[v].y =  x2;
			vertices[v].z =  0.5f;
			normals[v] = Vector3.left;
			v++;
			vertices[v].x =  x2;
			vertices[v].y =  x2;
			vertices[v].z = -0.5f;
			normals[v] = Vector3.left;
			v++;
		}

		int[] triangles = new int[6 * 16 + 3 + 6 * 8];
		
		int t = 0;
		int vert = 0;

		// Every four consecutive vertices become triangles (0,1,2) and (2,3,0), and vert advances
		// by 4. The second loop therefore continues from vertex 32 into the risers.
		for(int i = 0; i < num_steps; i++)
		{
			triangles[t++] = vert+0;
			triangles[t++] = vert+1;
			triangles[t++] = vert+2;
			triangles[t++] = vert+2;
			triangles[t++] = vert+3;
			triangles[t++] = vert+0;
			vert += 4;
		}
		
		for(int i = 0; i < num_steps; i++)
		{
			triangles[t++] = vert+0;
			triangles[t++] = vert+1;
			triangles[t++] = vert+2;
			triangles[t++] = vert+2;
			triangles[t++] = vert+3;
			triangles[t++] = vert+0;
			vert += 4;
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.triangles = triangles;
		return mesh;
	}

	/// <summary>
	/// Fills the z = 0.5 side above the stair profile. Vertex 0 is the top-left corner, then come
	/// two points per step, (x,x) and (x2,x), and vertex 17 is the top-right corner.
	/// </summary>
	public Mesh GenerateStairBackwall()
	{
		Vector3[] vertices = new Vector3[98];
		Vector3[] normals = new Vector3[98];
		int v = 0;
		vertices[v].x = -0.5f;
		vertices[v].y =  0.5f;
		vertices[v].z =  0.5f;
		normals[v] = Vector3.back;
		v++;

		for(int i = 0; i < num_steps; i++)
		{
			float x = (float)(i+0) / num_steps - 0.5f;
			float x2 = (float)(i+1) / num_steps - 0.5f;
			vertices[v].x = x;
			vertices[v].y = x;
			vertices[v].z =  0.5f;
			normals[v] = Vector3.back;
			v++;
			vertices[v].x = x2;
			vertices[v].y = x;
			vertices[v].z =  0.5f;
			normals[v] = Vector3.back;
			v++;
		}
		vertices[v].x =  0.5f;
		vertices[v].y =  0.5f;
		vertices[v].z =  0.5f;
		normals[v] = Vector3.back;

		int[] triangles = new int[6 * 16 + 3 + 6 * 8];
		
		int t = 0;
		int vert = 0;
		// One large triangle joins the top-left corner, the top-right corner and (-0.5,-0.5),
		// covering everything above the diagonal y = x.
		triangles[t++] = vert;
		triangles[t++] = vert + num_steps*2 + 1;
		triangles[t++] = vert + 1;

		// Each step adds the notch below the diagonal between (x,x), (x2,x) and the next step's
		// start. For i = 0 these are vertices 1, 2 and 3, i.e. (-0.5,-0.5), (-0.375,-0.5) and
		// (-0.375,-0.375). On the last step vert + 3 is 17, the top-right corner.
		for(int i = 0; i < num_steps; i++)
		{
			triangles[t++] = vert + 1 + 2;
			triangles[t++] = vert + 1 + 1;
			triangles[t++] = vert + 1 + 0;
			vert += 2;
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.triangles = triangles;
		return mesh;
	}

	/// <summary>
	/// Fills the z = -0.5 side below the stair profile, down to the bottom-right corner at vertex
	/// 0.
	/// </summary>
	public Mesh GenerateStairFrontwall()
	{
		Vector3[] vertices = new Vector3[98];
		Vector3[] normals = new Vector3[98];
		int v = 0;
		vertices[v].x =  0.5f;
		vertices[v].y = -0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x = -0.5f + 1.0f/num_steps;
		vertices[v].y = -0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;

		// The loop starts at step 1 because step 0's tread lies on the bottom edge y = -0.5, with
		// no area under it. Vertex 1 is that tread's far end, (-0.375,-0.5).
		for(int i = 1; i < num_steps; i++)
		{
			float x =  (float)(i+0) / num_steps - 0.5f;
			float x2 = (float)(i+1) / num_steps - 0.5f;
			vertices[v].x = x;
			vertices[v].y = x;
			vertices[v].z = -0.5f;
			normals[v] = Vector3.back;
			v++;
			vertices[v].x = x2;
			vertices[v].y = x;
			vertices[v].z = -0.5f;
			normals[v] = Vector3.back;
			v++;
		}

		int[] triangles = new int[6 * 16 + 3 + 6 * 8];
		
		int t = 0;
		int vert = 0;
		// The large triangle joins the bottom-right corner, (-0.375,-0.5) and vertex 15 at
		// (0.5,0.375). Its long edge passes through every (x2,x) corner, since x2 = x + 0.125.
		triangles[t++] = vert + 0;
		triangles[t++] = vert + 1;
		triangles[t++] = vert + (num_steps*2-1);

		// Each triangle adds the wedge above that edge: from the previous corner, up the riser to
		// (x,x), then along the tread to (x2,x). For i = 1 these are vertices 1, 2 and 3.
		for(int i = 1; i < num_steps; i++)
		{
			triangles[t++] = vert + 1 + 0;
			triangles[t++] = vert + 1 + 1;
			triangles[t++] = vert + 1 + 2;
			vert += 2;
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.triangles = triangles;
		return mesh;
	}
	
	/// <summary>
	/// Builds a quarter-cylinder piece. The points (sin a - 0.5, 0.5 - cos a) for a from 0 to 90
	/// degrees trace a radius-1 quarter circle centred on (-0.5,0.5), running from (-0.5,-0.5) to
	/// (0.5,0.5). The 54 vertices are: 26 for the curved strip, the centre, 13 arc points at z =
	/// 0.5, the corner (0.5,-0.5,-0.5), and 13 arc points at z = -0.5.
	/// </summary>
	public Mesh GenerateCylindricPart()
	{
		Vector3[] vertices = new Vector3[(1+num_arc_segments)*2+1+(1+num_arc_segments)+1+(1+num_arc_segments)];
		Vector3[] normals = new Vector3[(1+num_arc_segments)*2+1+(1+num_arc_segments)+1+(1+num_arc_segments)];
		int v = 0;
		
		for(int i = 0; i <= num_arc_segments; i++)
		{
			float angle = Mathf.PI * 0.5f * i / num_arc_segments;
			float x = Mathf.Sin(angle);
			float y = Mathf.Cos(angle);
			// The normal is the negated radial direction, so the curved face points toward the
			// circle's centre.
			Vector3 normal = new Vector3(-x, y, 0);
			vertices[v].x = x - 0.5f;
			vertices[v].y = 0.5f - y;
			vertices[v].z = -0.5f;
			normals[v] = normal;
			v++;
			vertices[v].x = x - 0.5f;
			vertices[v].y = 0.5f - y;
			vertices[v].z =  0.5f;
			normals[v] = normal;
			v++;
		}
		vertices[v].x = -0.5f;
		vertices[v].y =  0.5f;
		vertices[v].z =  0.5f;
		normals[v] = Vector3.back;
		v++;

		for(int i = 0; i <= num_arc_segments; i++)
		{
			float angle = Mathf.PI * 0.5f * i / num_arc_segments;
			float x = Mathf.Sin(angle);
			float y = Mathf.Cos(angle);
			vertices[v].x = x - 0.5f;
			vertices[v].y = 0.5f - y;
			vertices[v].z =  0.5f;
			normals[v] = Vector3.back;
			v++;
		}
		vertices[v].x =  0.5f;
		vertices[v].y = -0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;

		for(int i = 0; i <= num_arc_segments; i++)
		{
			float angle = Mathf.PI * 0.5f * i / num_arc_segments;
			float x = Mathf.Sin(angle);
			float y = Mathf.Cos(angle);
			vertices[v].x = x - 0.5f;
			vertices[v].y = 0.5f - y;
			vertices[v].z = -0.5f;
			normals[v] = Vector3.back;
			v++;
		}

		int[] triangles = new int[6 * 12 + 3 * 24];
		int t = 0;
		int vert = 0;

		// Each pair of neighbouring angles forms a quad between its z = -0.5 and z = 0.5 vertices,
		// which sit two per angle.
		for(int i = 0; i < num_arc_segments; i++)
		{
			triangles[t++] = vert;
			triangles[t++] = vert + 1;
			triangles[t++] = vert + 3;
			triangles[t++] = vert + 3;
			triangles[t++] = vert + 2;
			triangles[t++] = vert + 0;
			vert += 2;
		}
		// Skips the last angle's pair so that vert lands on 26, the centre vertex.
		vert += 2;

		// A fan from the centre through consecutive arc points fills the quarter disc inside the
		// arc at z = 0.5.
		for(int i = 0; i < num_arc_segments; i++)
		{
			triangles[t++] = vert;
			triangles[t++] = vert + i + 2;
			triangles[t++] = vert + i + 1;
		}
		// Moves past the 13 arc points and the centre, from 26 to 40, the corner (0.5,-0.5,-0.5).
		vert += 14;

		// A fan from that corner fills the region outside the arc at z = -0.5, using the opposite
		// index order to the fan above.
		for(int i = 0; i < num_arc_segments; i++)
		{
			triangles[t++] = vert;
			triangles[t++] = vert + i + 1;
			triangles[t++] = vert + i + 2;
		}
		vert += 14;

		int vert_0 = 0;
		int tri_0 = vert;
		while(t < triangles.Length)
		{
			triangles[t++] = triangles[vert_0 + 2] + tri_0;
			triangles[t++] = triangles[vert_0 + 1] + tri_0;
			triangles[t++] = triangles[vert_0 + 0] + tri_0;
			vert_0 += 3;
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.triangles = triangles;
		return mesh;
	}

	/// <summary>
	/// A full cell face at z = -0.5, made of two triangles that share the diagonal from vertex 0
	/// (top-left) to vertex 2 (bottom-right).
	/// </summary>
	public Mesh GenerateSquare()
	{
		Vector3[] vertices = new Vector3[4];
		Vector3[] normals = new Vector3[4];
		int v = 0;
		vertices[v].x = -0.5f;
		vertices[v].y =  0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x =  0.5f;
		vertices[v].y =  0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x =  0.5f;
		vertices[v].y = -0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x = -0.5f;
		vertices[v].y = -0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		int[] triangles = new int[6];
		triangles[0] = 1;
		triangles[1] = 2;
		triangles[2] = 0;
		triangles[3] = 0;
		triangles[4] = 2;
		triangles[5] = 3;
		
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.triangles = triangles;
		return mesh;
	}

	/// <summary>
	/// The upper-right half of the square face, cut along the top-left to bottom-right diagonal.
	/// </summary>
	public Mesh GenerateTriangle0()
	{
		Vector3[] vertices = new Vector3[3];
		Vector3[] normals = new Vector3[3];
		int v = 0;
		vertices[v].x = -0.5f;
		vertices[v].y =  0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x =  0.5f;
		vertices[v].y =  0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x =  0.5f;
		vertices[v].y = -0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		int[] triangles = new int[3];
		triangles[0] = 1;
		triangles[1] = 2;
		triangles[2] = 0;
		
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.triangles = triangles;
		return mesh;
	}
	
	/// <summary>
	/// The lower-left half of the same face, so Triangle0 and Triangle1 together cover the square.
	/// </summary>
	public Mesh GenerateTriangle1()
	{
		Vector3[] vertices = new Vector3[3];
		Vector3[] normals = new Vector3[3];
		int v = 0;
		vertices[v].x = -0.5f;
		vertices[v].y =  0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x =  0.5f;
		vertices[v].y = -0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x = -0.5f;
		vertices[v].y = -0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		int[] triangles = new int[3];
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.triangles = triangles;
		return mesh;
	}

	/// <summary>
	/// A square frame at z = -0.5 with a 0.5 by 0.5 opening. Vertices 0 to 3 are the outer corners
	/// and 4 to 7 the inner corners at ±0.25, both ordered top-left, top-right, bottom-right,
	/// bottom-left.
	/// </summary>
	public Mesh GenerateHole()
	{
		Vector3[] vertices = new Vector3[8];
		Vector3[] normals = new Vector3[8];
		int v = 0;
		vertices[v].x = -0.5f;
		vertices[v].y =  0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x =  0.5f;
		vertices[v].y =  0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x =  0.5f;
		vertices[v].y = -0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x = -0.5f;
		vertices[v].y = -0.5f;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		float size = 0.25f;
		vertices[v].x = -size;
		vertices[v].y =  size;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x =  size;
		vertices[v].y =  size;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x =  size;
		vertices[v].y = -size;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;
		v++;
		vertices[v].x = -size;
		vertices[v].y = -size;
		vertices[v].z = -0.5f;
		normals[v] = Vector3.back;

		int[] triangles = new int[6 * 4];
		for(int i = 0; i < 4; i++)
		{
			// Masking with 3 wraps side 3 back to corner 0, so i = 3 joins outer corners 3 and 0
			// with inner corners 7 and 4 in two triangles.
			int i_next = ((i + 1) & 0x03);
			triangles[i * 6 + 0] = i_next;
			triangles[i * 6 + 1] = i_next + 4;
			triangles[i * 6 + 2] = i;
			triangles[i * 6 + 3] = i;
			triangles[i * 6 + 4] = i_next + 4;
			triangles[i * 6 + 5] = i + 4;
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.triangles = triangles;
		return mesh;
	}

	/// <summary>
	/// Returns a new mesh with every position negated, a point reflection through the origin, so
	/// (0.5,-0.5,-0.5) becomes (-0.5,0.5,0.5). Normals and the triangle index array are reused
	/// unchanged.
	/// </summary>
	public Mesh Invert(Mesh mesh)
	{
		Vector3[] vertices = new Vector3[mesh.vertexCount];
		Vector3[] normals = new Vector3[mesh.vertexCount];
		for(int i = 0; i < mesh.vertexCount; i++)
		{
			vertices[i] = -mesh.vertices[i];
			normals[i] = mesh.normals[i];
		}

		Mesh inverted_mesh = new Mesh();
		inverted_mesh.vertices = vertices;
		inverted_mesh.normals = normals;
		inverted_mesh.triangles = mesh.triangles;
		return inverted_mesh;
	}

	/// <summary>
	/// Builds a new mesh with mesh_a's vertices and normals first and mesh_b's appended after them.
	/// The two index arrays are concatenated in the same order.
	/// </summary>
	public Mesh Combine(Mesh mesh_a, Mesh mesh_b)
	{
		Vector3[] vertices = new Vector3[mesh_a.vertexCount + mesh_b.vertexCount];
		Array.Copy(mesh_a.vertices,  vertices, mesh_a.vertexCount);
		Array.Copy(mesh_b.vertices, 0, vertices, mesh_a.vertexCount, mesh_b.vertexCount);

		Vector3[] normals = new Vector3[mesh_a.vertexCount + mesh_b.vertexCount];
		Array.Copy(mesh_a.normals,  normals, mesh_a.vertexCount);
		Array.Copy(mesh_b.normals, 0, normals, mesh_a.vertexCount, mesh_b.vertexCount);

		int[] triangles = new int[mesh_a.triangles.Length + mesh_b.triangles.Length];
		Array.Copy(mesh_a.triangles,  triangles, mesh_a.triangles.Length);
		Array.Copy(mesh_b.triangles, 0, triangles, mesh_a.triangles.Length, mesh_b.triangles.Length);
	
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.triangles = triangles;
		return mesh;
	}
}
