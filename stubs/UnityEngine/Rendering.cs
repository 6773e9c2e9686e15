// Stand-in for the engine: meshes, materials, the camera, sounds and UI images. There is no renderer and no
// sound device: these are data that the scripts set and that a host can print.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Its arrays are copied when set and when read.
	public class Mesh : Object
	{
		internal Vector3[] vertex_array = new Vector3[0];
		internal Vector3[] normal_array = new Vector3[0];
		internal int[] triangle_array = new int[0];

		public Vector3[] vertices
		{
			get => (Vector3[])vertex_array.Clone();
			set => vertex_array = (Vector3[])value.Clone();
		}

		public Vector3[] normals
		{
			get => (Vector3[])normal_array.Clone();
			set => normal_array = (Vector3[])value.Clone();
		}

		public int[] triangles
		{
			get => (int[])triangle_array.Clone();
			set => triangle_array = (int[])value.Clone();
		}

		public int vertexCount => vertex_array.Length;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Material : Object
	{
		private Dictionary<string, float> floats = new Dictionary<string, float>();
		private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

		public Material()
		{
		}

		public Material(Material source)
		{
			floats = new Dictionary<string, float>(source.floats);
			vectors = new Dictionary<string, Vector4>(source.vectors);
		}

		public void SetFloat(string property, float value) => floats[property] = value;
		public void SetVector(string property, Vector4 value) => vectors[property] = value;
		public float GetFloat(string property) => floats.GetValueOrDefault(property);
		public Vector4 GetVector(string property) => vectors.GetValueOrDefault(property);
	}

	public class MeshRenderer : Component
	{
		private Material own;

		// A blank material unless one is set.
		public Material sharedMaterial = new Material();

		// The renderer's own copy.
		public Material material
		{
			get
			{
				if(own != sharedMaterial)
				{
					own = sharedMaterial = new Material(sharedMaterial);
				}
				return own;
			}
		}
	}

	// A perspective camera with 60 degrees of vertical field of view.
	public class Camera : Component
	{
		public static Camera main => System.Linq.Enumerable.FirstOrDefault(Engine.Active<Camera>());

		public Ray ScreenPointToRay(Vector3 pixel)
		{
			float tan = (float)Math.Tan(Math.PI / 6.0);
			Vector3 direction = new Vector3(
				(pixel.x * 2f / Screen.width - 1f) * tan * Screen.width / Screen.height,
				(pixel.y * 2f / Screen.height - 1f) * tan,
				1f);
			return new Ray(transform.position, transform.rotation * direction);
		}
	}

	public class AudioClip : Object
	{
	}

	// Reports the clip's name to the host.
	public class AudioSource : Component
	{
		public static Action<string> played;

		public void PlayOneShot(AudioClip clip)
		{
			played?.Invoke(clip.name);
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Component
	{
		public Color color;
	}
}
