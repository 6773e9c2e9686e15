using UnityEngine;
using Shape = MeshGeneration.Shape;

// The scenes in build order, each built in code as a scene would hold it: the title, then two levels.
public static class Scenes
{
	// The cube seen along its long diagonal: its y edge runs up the screen, its -x and -z faces face the viewer too.
	static readonly Quaternion cube = Quaternion.Euler(new Vector3(-24.0948f, -50.7685f, 26.5651f));

	// The side of a cell that a piece's face is on.
	static readonly Vector3 top = new Vector3(90, 0, 0);
	static readonly Vector3 bottom = new Vector3(-90, 0, 0);
	static readonly Vector3 left = new Vector3(0, 90, 0);
	static readonly Vector3 right = new Vector3(0, -90, 0);
	static readonly Vector3 front = Vector3.zero;
	static readonly Vector3 behind = new Vector3(0, 180, 0);

	public static void Install()
	{
		UnityEngine.SceneManagement.SceneManager.scenes.AddRange(new System.Action[] { Title, Level1, Level2 });
	}

	static T Add<T>(string name, Transform parent, Vector3 position) where T : Component
	{
		var game_object = new GameObject(name);
		game_object.transform.parent = parent;
		game_object.transform.localPosition = position;
		return game_object.GetComponent<T>() ?? game_object.AddComponent<T>();
	}

	static void Title()
	{
		Add<Camera>("Camera", null, new Vector3(0, 0, -5)).gameObject.AddComponent<TitleScreen>();
		Add<Logo>("Logo", null, Vector3.zero);
	}

	// What every level holds; its pieces and content are laid out on the cube, in unit cells.
	static (Transform cells, Transform places) Level(params Vector3[] spheres)
	{
		var core = Add<GameCore>("GameCore", null, Vector3.zero);
		core.gameObject.AddComponent<AudioSource>();
		core.undo_clip = new AudioClip { name = "undo" };
		core.failure_clip = new AudioClip { name = "failure" };
		core.key_clip = new AudioClip { name = "key" };
		core.select_clip = new AudioClip { name = "select" };
		Add<Fade>("Fade", null, Vector3.zero);
		Add<GameCamera>("Camera", null, new Vector3(0, 0, -10));
		Add<VirualAnalogInput>("AnalogStick", null, new Vector3(100, 100, 0));
		Add<Sun>("Sun", null, Vector3.zero);

		var world = Add<World>("World", null, Vector3.zero);
		world.gameObject.AddComponent<MeshRenderer>();
		world.gameObject.layer = LayerMask.NameToLayer("world");
		var border = Add<WorldBorder>("WorldBorder", world.transform, Vector3.zero);
		border.transform.localRotation = cube;
		var content = Add<InvertOnRotate>("Content", null, Vector3.zero);

		// The cube's outside, made of squares: the faces that face the viewer and those behind.
		var cells = Add<Transform>("Cells", world.transform, Vector3.zero);
		cells.localRotation = cube;
		foreach(float a in new[] { -0.5f, 0.5f })
		{
			Piece(cells, Shape.Square, new Vector3(-0.5f, 0.5f, a), top);
			foreach(float b in new[] { -0.5f, 0.5f })
			{
				Piece(cells, Shape.Square, new Vector3(a, -0.5f, b), bottom);
				Piece(cells, Shape.Square, new Vector3(0.5f, a, b), right);
				Piece(cells, Shape.Square, new Vector3(-0.5f, a, b), left);
				Piece(cells, Shape.Square, new Vector3(a, b, -0.5f), front);
				Piece(cells, Shape.Square, new Vector3(a, b, 0.5f), behind);
			}
		}

		var places = Add<Transform>("Places", content.transform, Vector3.zero);
		places.localRotation = cube;
		for(int i = 0; i < spheres.Length; i++)
		{
			var sphere = Add<Sphere>("Sphere" + i, null, cube * spheres[i]);
			sphere.sphere_index = i;
			sphere.gameObject.layer = LayerMask.NameToLayer("sphere");
			sphere.gameObject.AddComponent<SphereCollider>().radius = 0.25f;
		}
		return (cells, places);
	}

	static void Piece(Transform cells, Shape shape, Vector3 cell, Vector3 side)
	{
		var piece = Add<MeshGeneration>(shape.ToString(), cells, cell);
		piece.transform.localRotation = Quaternion.Euler(side);
		piece.shape = shape;
	}

	static void Goal(Transform places, int sphere_index, Vector3 position)
	{
		Add<Goal>("Goal" + sphere_index, places, position).sphere_index = sphere_index;
	}

	// Two spheres on the top face; a key between them and the hole; the second sphere starts on its goal.
	static void Level1()
	{
		var (cells, places) = Level(new Vector3(-0.5f, 1.25f, 0.5f), new Vector3(-0.75f, 1.25f, -0.1f));
		Piece(cells, Shape.Square, new Vector3(0.5f, 0.5f, 0.5f), top);
		Piece(cells, Shape.Hole, new Vector3(0.5f, 0.5f, -0.5f), top);
		// The hole's floor holds a sphere in its opening.
		Piece(cells, Shape.Square, new Vector3(0.5f, 0.3f, -0.5f), top);
		Add<Hole>("Hole", places, new Vector3(0.5f, 1.05f, -0.5f));

		var key = Add<Key>("Key", places, new Vector3(0f, 1.25f, 0f));
		var trigger = key.gameObject.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = 0.1f;
		Add<KeyMesh>("KeyMesh", key.transform, Vector3.zero);

		Goal(places, 0, new Vector3(0.5f, 1.25f, 0.5f));
		Goal(places, 1, new Vector3(-0.75f, 1.25f, -0.1f));
	}

	// One sphere; a wall, a curved ramp and a staircase stand on the top face, its goal lies below the start.
	static void Level2()
	{
		var (cells, places) = Level(new Vector3(-0.5f, 1.25f, 0.5f));
		Piece(cells, Shape.Triangle0, new Vector3(0.5f, 0.5f, 0.5f), top);
		Piece(cells, Shape.Triangle1, new Vector3(0.5f, 0.5f, 0.5f), top);
		Piece(cells, Shape.Square, new Vector3(0.5f, 0.5f, -0.5f), top);
		Piece(cells, Shape.Square, new Vector3(0.5f, 1.5f, 0.5f), left);
		Piece(cells, Shape.CylindricPart, new Vector3(0.5f, 1.5f, 0.5f), front);
		Piece(cells, Shape.StairSteps, new Vector3(0.5f, 1.5f, -0.5f), front);
		Piece(cells, Shape.StairBackwall, new Vector3(0.5f, 1.5f, -0.5f), front);
		Piece(cells, Shape.StairFrontwall, new Vector3(0.5f, 1.5f, -0.5f), front);
		Goal(places, 0, new Vector3(-0.5f, 1.25f, -0.5f));
	}
}
