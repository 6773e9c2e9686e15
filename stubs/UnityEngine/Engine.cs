// Stand-in for the engine: the frame loop and the scenes, driven by the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> pending = new List<Component>();
		private static HashSet<Component> started = new HashSet<Component>();

		// One fixed step: Awake, then Start for what was added; FixedUpdate; physics; Update; LateUpdate; then a scene load.
		public static void Frame()
		{
			Input.BeginFrame();
			var starting = pending.Where(c => c.gameObject.activeInHierarchy).ToList();
			pending.RemoveAll(starting.Contains);
			starting.ForEach(c => Send(c, "Awake"));
			starting.ForEach(c => Send(c, "Start"));
			started.UnionWith(starting);
			Broadcast("FixedUpdate");
			Physics.Step();
			Broadcast("Update");
			Broadcast("LateUpdate");
			Input.EndFrame();
			SceneManagement.SceneManager.EndFrame();
		}

		internal static IEnumerable<T> Active<T>()
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
		}

		private static void Broadcast(string message)
		{
			foreach(Component c in Active<Component>().Where(started.Contains))
			{
				Send(c, message);
			}
		}

		// Messages are found by name, private ones too.
		internal static void Send(Component c, string message, params object[] args)
		{
			if(!c || !c.gameObject.activeInHierarchy)
				return;
			MethodInfo method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke(c, args);
		}

		internal static void Clear()
		{
			objects.ToList().ForEach(Object.DestroyObject);
			pending.Clear();
			started.Clear();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
	}

	public static class SceneManager
	{
		// Given by the host in build order, each as code that creates the scene's objects.
		public static List<Action> scenes = new List<Action>();
		private static int active = -1;
		private static int next = -1;

		public static int sceneCountInBuildSettings => scenes.Count;

		public static Scene GetActiveScene() => new Scene { buildIndex = active };

		// Takes effect at the end of the frame.
		public static void LoadScene(int index)
		{
			next = index;
		}

		internal static void EndFrame()
		{
			if(next < 0)
				return;
			Engine.Clear();
			active = next;
			next = -1;
			scenes[active]();
		}
	}
}
