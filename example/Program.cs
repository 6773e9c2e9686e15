/*
 * Runs the game as a console loop: Start hands SceneManager the scenes and runs one frame so that
 * scene 0 gets built, then each line of standard input goes through Command. Most commands only
 * set input for later frames, a click calls a script method at once, and frames advance only on
 * wait, which answers the line from Show for printing. Played sounds are printed through the
 * callback set before Start.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Does the engine's part: gives SceneManager the scenes, reads the player's input, runs frames and prints what the game shows.
public static class Program
{
	/// <summary>
	/// Only these names are accepted by press; any other name makes the line unreadable.
	/// </summary>
	static readonly string[] buttons = { "Reset", "RedSphere", "BlueSphere", "GreenSphere", "YellowSphere", "RotateCW", "RotateCCW" };
	static readonly string[] axes = { "Horizontal", "Vertical", "ViewHorizontal", "ViewVertical" };

	public static void Main()
	{
		AudioSource.played = clip => Console.WriteLine("sound: " + clip);
		Start();
		string line;
		while((line = Console.ReadLine()) != null)
		{
			string shown = Command(line);
			if(shown != null)
				Console.WriteLine(shown);
		}
	}

	// Scene 0 is loaded by the first frame.
	public static void Start()
	{
		Screen.width = 800;
		Screen.height = 600;
		SceneManager.scenes.Clear();
		Scenes.Install();
		// LoadScene only records the index; this frame's end builds scene 0, and its scripts get
		// Awake and Start in the next frame.
		SceneManager.LoadScene(0);
		Engine.Frame();
	}

	// One line of input, taking effect in the next frame; answers what to print, or null.
	public static string Command(string line)
	{
		// Runs of spaces are dropped; an empty line gives a null verb and ends at can't read.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string verb = words.FirstOrDefault();
		// This is the shared TryParse target; the mouse branch uses it only to check that every
		// word after the verb is a number, then parses x and y again.
		float value = 0f;
		if(verb == "press" && words.Length == 2 && buttons.Contains(words[1]))
		{
			Input.PressButton(words[1]);
		}
		else if(verb == "axis" && words.Length == 3 && axes.Contains(words[1]) && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			Input.SetAxis(words[1], value);
		}
		else if(verb == "mouse" && words.Length >= 3 && words.Skip(1).All(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
		{
			// Words after x and y name the held buttons: mouse 400 300 1 sets (400, 300, 0), holds
			// button 1 and releases button 0.
			Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0f);
			for(int button = 0; button < 2; button++)
			{
				Input.SetMouseButton(button, words.Skip(3).Contains(button.ToString()));
			}
		}
		else if(verb == "click" && words.Length == 2 && Click(words[1]))
		{
		}
		else if(verb == "wait" && words.Length == 2 && int.TryParse(words[1], out int frames))
		{
			// A zero or negative count runs no frame but still prints the state.
			for(int i = 0; i < frames; i++)
			{
				Engine.Frame();
			}
			return Show();
		}
		else
		{
			return "can't read: " + line;
		}
		return null;
	}

	// An on-screen button or pointer event: a public method on the scene's object of that type.
	static bool Click(string target)
	{
		string[] parts = target.Split('.');
		// Takes the first active script whose exact type name equals the part before the dot; a
		// target not of the form Type.Method is rejected below.
		var script = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(s => s.GetType().Name == parts[0]);
		var method = script?.GetType().GetMethod(parts.Last(), Type.EmptyTypes);
		if(parts.Length != 2 || method == null || !method.IsPublic)
			return false;
		method.Invoke(script, null);
		return true;
	}

	static Vector3 Forward(Component c) => c.transform.rotation * Vector3.forward;

	// One line of what the game shows.
	public static string Show()
	{
		string scene = "scene " + SceneManager.GetActiveScene().buildIndex;
		GameCore core = UnityEngine.Object.FindObjectsOfType<GameCore>().FirstOrDefault();
		if(!core)
		{
			var logo = UnityEngine.Object.FindObjectsOfType<Logo>()[0];
			return $"{scene} | camera {Forward(UnityEngine.Object.FindObjectsOfType<TitleScreen>()[0])} | logo {logo.transform.localRotation}";
		}
		// Missing or destroyed spheres drop out through the bool conversion.
		var spheres = core.spheres.Where(s => s).Select(s => $"{s.sphere_index} {s.rigidbody.position}{(s.hole ? " in hole" : "")}");
		// Only the first num_keys entries of keys count.
		int collected = core.keys.Take(core.num_keys).Count(k => k.IsCollected());
		return string.Join(" | ", scene, "active " + core.active_sphere, $"angle {core.angle:F1}", $"inversion {core.inversion_parameter:F2}",
			"on ground " + core.all_on_ground, "spheres " + string.Join(", ", spheres), $"keys {collected}/{core.num_keys}", "victory " + core.victory,
			$"fade {UnityEngine.Object.FindObjectsOfType<Image>()[0].color.a:F2}", "camera " + Forward(Camera.main),
			"stick " + core.virtual_analog_stick);
	}
}
