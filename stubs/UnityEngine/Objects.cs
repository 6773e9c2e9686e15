// Stand-in for the engine: objects, components and transforms.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		// False for null or destroyed.
		public static implicit operator bool(Object o) => o is not null && !o.destroyed;

		// The scene's active objects of that type, for the host.
		public static T[] FindObjectsOfType<T>() => Engine.Active<T>().ToArray();

		// Removes the object and its children from the scene.
		public static void DestroyObject(Object o)
		{
			// Destruction is immediate here, and a component takes its whole object and children
			// with it; Unity destroys after the frame's updates, and only that component.
			GameObject game_object = o as GameObject ?? (o as Component)?.gameObject;
			foreach(Transform t in game_object.transform.GetComponentsInChildren<Transform>())
			{
				t.gameObject.destroyed = true;
				t.gameObject.components.ForEach(c => c.destroyed = true);
				Engine.objects.Remove(t.gameObject);
			}
			game_object.transform.parent = null;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public int layer;
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		internal bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		// Adds first what the class's RequireComponent names.
		public Component AddComponent(Type type)
		{
			foreach(RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if(!components.Any(required.type.IsInstanceOfType))
				{
					AddComponent(required.type);
				}
			}
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			// Awake waits for the next frame here, while Unity calls it inside AddComponent on an
			// active object.
			Engine.pending.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		// The object itself and all of its descendants.
		public T[] GetComponentsInChildren<T>()
		{
			var found = gameObject.components.OfType<T>().ToList();
			foreach(Transform child in transform.children)
			{
				found.AddRange(child.GetComponentsInChildren<T>());
			}
			return found.ToArray();
		}
	}

	public class MonoBehaviour : Component
	{
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		private Transform parent_transform;

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get => parent_transform;
			// Local position and rotation stay as they are here; Unity's parent setter keeps the
			// world pose instead.
			set
			{
				parent_transform?.children.Remove(this);
				parent_transform = value;
				value?.children.Add(this);
			}
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return parent == null ? local : parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Vector3 s = localScale;
				Matrix4x4 local = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1f / s.x, 1f / s.y, 1f / s.z))
					* Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(localRotation), Vector3.one)
					* Matrix4x4.TRS(-localPosition, Quaternion.identity, Vector3.one);
				return parent == null ? local : local * parent.worldToLocalMatrix;
			}
		}

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.localToWorldMatrix.MultiplyPoint3x4(localPosition);
			set => localPosition = parent == null ? value : parent.worldToLocalMatrix.MultiplyPoint3x4(value);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;

		public RequireComponent(Type type)
		{
			this.type = type;
		}
	}

	public class HideInInspector : Attribute
	{
	}

	public static class Time
	{
		public const float deltaTime = 0.02f;
	}

	// Width and height are fixed by the host.
	public static class Screen
	{
		public static int width = 800;
		public static int height = 600;
	}

	public static class Debug
	{
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f)
		{
		}
	}

	public static class LayerMask
	{
		private static List<string> names = new List<string> { "Default" };

		// Each name keeps one number.
		public static int NameToLayer(string name)
		{
			// An unknown name gets a new layer here; Unity returns -1.
			if(!names.Contains(name))
			{
				names.Add(name);
			}
			return names.IndexOf(name);
		}
	}

	// Set by the host: a button that goes down counts in the next frame only; axes keep their value.
	public static class Input
	{
		private static HashSet<string> pressed = new HashSet<string>();
		private static HashSet<string> down = new HashSet<string>();
		private static Dictionary<string, float> axes = new Dictionary<string, float>();
		private static bool[] held = new bool[3];
		private static bool[] was_held = new bool[3];

		public static Vector3 mousePosition;

		public static void PressButton(string name) => pressed.Add(name);
		public static void SetAxis(string name, float value) => axes[name] = value;
		public static void SetMouseButton(int button, bool value) => held[button] = value;

		public static bool GetButtonDown(string name) => down.Contains(name);
		/// <summary>
		/// An unknown axis reads 0 here; Unity throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) => axes.GetValueOrDefault(name);
		public static bool GetMouseButton(int button) => held[button];
		public static bool GetMouseButtonDown(int button) => held[button] && !was_held[button];

		internal static void BeginFrame()
		{
			down = pressed;
			pressed = new HashSet<string>();
		}

		internal static void EndFrame()
		{
			held.CopyTo(was_held, 0);
		}
	}
}
