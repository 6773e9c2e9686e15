using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example afresh and plays it through its input, as the program joins them.
public abstract class Play
{
	protected List<string> sounds = new List<string>();

	protected Play()
	{
		// Every sound the game plays is recorded for the test.
		AudioSource.played = sounds.Add;
		// Axes and pointer are zeroed before start, so input left by an earlier test does not
		// carry over.
		Do("axis Horizontal 0; axis Vertical 0; axis ViewHorizontal 0; axis ViewVertical 0; mouse 0 0");
		Program.Start();
		Do("wait 1");
	}

	protected static GameCore Core => GameCore.instance;
	protected static int Scene => SceneManager.GetActiveScene().buildIndex;
	protected static Vector3 Position(int sphere) => Core.spheres[sphere].rigidbody.position;
	/// <summary>
	/// Gives the first object found and throws if there is none.
	/// </summary>
	protected static T Find<T>() => UnityEngine.Object.FindObjectsOfType<T>()[0];

	// Lines of input, split at ';'; answers the last thing printed.
	protected static string Do(string input)
	{
		string shown = null;
		foreach(string line in input.Split(';'))
		{
			// Commands that print nothing keep the last shown text.
			shown = Program.Command(line.Trim()) ?? shown;
		}
		return shown;
	}

	protected void Level(int index)
	{
		SceneManager.LoadScene(index);
		Do("wait 20");
		// Sounds are cleared after loading, so each test sees only its own.
		sounds.Clear();
	}

	// The pixel that shows a point, for the level's camera.
	protected static string Pixel(Vector3 p)
	{
		// At z = 0, f = 300 / (10 · tan 30°) ≈ 51.96, so x = 1 lands on pixel 452.
		float f = 300f / ((p.z + 10f) * Mathf.Sin(Mathf.PI / 6f) / Mathf.Cos(Mathf.PI / 6f));
		return $"{400f + p.x * f:F0} {300f + p.y * f:F0}";
	}

	protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.02f)
	{
		Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");
	}
}
