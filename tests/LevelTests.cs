/*
 * Plays levels 1 and 2 through scripted input and checks the game state, sounds, meshes and shader
 * inputs that result. Each test starts from the title through Play's constructor. Level loads a
 * scene, runs 20 frames and clears the recorded sounds. Do then drives frames with commands: press
 * buttons, set axes, move or hold the mouse, click methods and wait whole frames. The asserts show
 * that RedSphere selects sphere 0 and BlueSphere selects sphere 1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelTests : Play
{
	/// <summary>
	/// Reads the shader brightness on a sphere's renderer, which is how selection shows.
	/// </summary>
	static float Brightness(int sphere) => Core.spheres[sphere].GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_Brightness");

	[Fact]
	public void WorldMergesEveryPieceAndTheBorderIsGenerated()
	{
		// These collect, across both levels, the shapes used and each piece's vertex list as text,
		// so that distinct meshes can be counted.
		var shapes = new HashSet<MeshGeneration.Shape>();
		var shape_meshes = new HashSet<string>();
		foreach(int level in new[] { 2, 1 })
		{
			SceneManager.LoadScene(level);
			// A load takes effect at the end of a frame, so this first wait only builds the scene.
			Do("wait 1");
			var pieces = Object.FindObjectsOfType<MeshGeneration>();
			// Placement is read before the next frame, because afterwards no MeshGeneration can be
			// found (checked below).
			var placing = pieces.Select(p => p.transform.localToWorldMatrix).ToArray();
			shapes.UnionWith(pieces.Select(p => p.shape));
			Do("wait 1");
			shape_meshes.UnionWith(pieces.Select(p => string.Join(" ", p.GetComponent<MeshFilter>().sharedMesh.vertices)));
			Mesh merged = Find<World>().GetComponent<MeshFilter>().sharedMesh;
			// The merged mesh should list every piece's vertices, moved into world space, in the
			// order the pieces are found.
			Vector3[] expected = pieces.SelectMany((p, i) => p.GetComponent<MeshFilter>().sharedMesh.vertices.Select(placing[i].MultiplyPoint3x4)).ToArray();
			Vector3[] vertices = merged.vertices;
			Assert.Equal(expected.Length, vertices.Length);
			for(int i = 0; i < expected.Length; i++)
			{
				Near(expected[i], vertices[i], 1e-4f);
			}
			// The triangle count is kept, and every piece is gone once merged.
			Assert.Equal(pieces.Sum(p => p.GetComponent<MeshFilter>().sharedMesh.triangles.Length), merged.triangles.Length);
			Assert.Empty(Object.FindObjectsOfType<MeshGeneration>());
			Assert.Equal(30, Find<WorldBorder>().GetComponent<MeshFilter>().sharedMesh.vertexCount);
		}
		// Level 2 uses seven shapes and level 1 adds Hole, giving eight. Eight distinct vertex
		// lists mean no two shapes build the same mesh.
		Assert.Equal(8, shapes.Count);
		Assert.Equal(8, shape_meshes.Count);
	}

	[Fact]
	public void SelectingASphereByButtonOrClick()
	{
		Level(1);
		Do("press BlueSphere; wait 20");
		Assert.Equal(1, Core.active_sphere);
		Assert.Equal(new[] { "select" }, sounds);
		// Brightness 1 marks the selected sphere and 0.5 marks the others.
		Assert.Equal(1f, Brightness(1));
		Assert.Equal(0.5f, Brightness(0));
		// With sphere 1 selected, GreenSphere changes nothing and plays no sound.
		Do("press GreenSphere; wait 1");
		Assert.Equal(1, Core.active_sphere);
		Assert.Single(sounds);
		// Hovering over sphere 0 with no button lights it to 0.75 but does not select it. The
		// trailing 0 presses the left button, which selects it and plays a second select sound.
		Do($"mouse {Pixel(Position(0))}; wait 20");
		Assert.Equal(0.75f, Brightness(0));
		Do($"mouse {Pixel(Position(0))} 0; wait 1");
		Assert.Equal(0, Core.active_sphere);
		Assert.Equal(2, sounds.Count);
	}

	[Fact]
	public void OnlyTheActiveSphereMovesAndWallsStopIt()
	{
		Level(1);
		Vector3 start = Position(0);
		Vector3 other = Position(1);
		// An axis of 0.2 leaves the sphere in place, while a full axis moves it 0.4 in 10 frames.
		// The unselected sphere stays put.
		Do("press RedSphere; axis Horizontal 0.2; wait 10");
		Near(start, Position(0), 1e-3f);
		Do("axis Horizontal 1; wait 10");
		Near(start + Vector3.right * 0.4f, Position(0));
		Near(other, Position(1), 1e-3f);

		// A left-button drag pulls the sphere towards the pointer, until let go.
		Vector3 dragged = Position(0);
		Do($"axis Horizontal 0; mouse {Pixel(dragged)} 0; wait 1; mouse {Pixel(dragged + Vector3.right)} 0; wait 5");
		Assert.True(Position(0).x > dragged.x + 0.1f);
		// Releasing the button ends the drag and leaves no sphere selected.
		Do($"mouse {Pixel(dragged + Vector3.right)}; wait 1");
		Assert.Equal(-1, Core.active_sphere);

		Level(2);
		start = Position(0);
		// In level 2 the pieces on the top face stop the sphere about 0.25 from its start, even
		// though it is pushed for 30 frames.
		Do("press RedSphere; axis Horizontal 1; axis Vertical 1; wait 30");
		Assert.InRange(Vector3.Distance(start, Position(0)), 0.23f, 0.27f);
	}

	[Fact]
	public void RollingThroughAKeyCollectsIt()
	{
		Level(1);
		// Twenty frames to the right carry sphere 0 through the key, which plays its own sound
		// after the select sound.
		Do("press RedSphere; axis Horizontal 1; wait 20");
		Assert.Equal(new[] { "select", "key" }, sounds);
		Assert.True(Core.keys[0].IsCollected());
		Assert.True(Core.all_keys);
	}

	[Fact]
	public void AHoleHoldsItsSphereUnlessItIsActive()
	{
		Level(1);
		// After rolling in and resting, the sphere is held by the hole. While another sphere is
		// active, the hole keeps it at its centre, even through a turn. Selecting it again frees
		// it.
		Do("press RedSphere; axis Horizontal 1; wait 40; axis Horizontal 0; wait 60");
		Hole hole = Find<Hole>();
		Assert.Same(hole, Core.spheres[0].hole);
		Do("press BlueSphere; wait 10");
		Near(hole.transform.position, Position(0), 1e-3f);
		Do("press RotateCW; wait 8");
		Assert.True(Core.is_rotating);
		// Mid-turn, the held sphere keeps the hole's height to three decimals.
		Assert.Equal(hole.transform.position.y, Position(0).y, 3);
		Do("wait 60");
		Assert.Same(hole, Core.spheres[0].hole);
		Near(hole.transform.position, Position(0), 0.1f);
		Do("press RedSphere; wait 5");
		Assert.Null(Core.spheres[0].hole);
	}

	[Fact]
	public void BothLevelsAreWonThenTheTitleComes()
	{
		Level(1);
		// A diagonal path misses the key and wins nothing. Level 1 is then reloaded, and the
		// right-then-up path wins.
		Do("press RedSphere; axis Horizontal 1; axis Vertical 1; wait 25; axis Horizontal 0; axis Vertical 0; wait 5");
		Assert.False(Core.keys[0].IsCollected());
		Assert.False(Core.victory);

		Level(1);
		Do("press RedSphere; axis Horizontal 1; wait 19; axis Horizontal 0; axis Vertical 1; wait 18");
		Assert.True(Core.victory);
		// After victory the fade image darkens, and level 2 follows within 15 frames. Winning
		// level 2 brings back the title, scene 0.
		float alpha = Find<Image>().color.a;
		Do("wait 3");
		Assert.True(Find<Image>().color.a > alpha);
		Do("wait 12");
		Assert.Equal(2, Scene);
		Do("wait 1; press RedSphere; axis Horizontal 1; axis Vertical -1; wait 40");
		Assert.Equal(0, Scene);
	}

	[Fact]
	public void TheScreenFadesInWhenALevelStarts()
	{
		SceneManager.LoadScene(1);
		// The load runs at the end of the first frame, so by the assertion the fade has had one
		// update, in the second frame.
		Do("wait 2");
		Assert.Equal(0.92f, Find<Image>().color.a, 3);
		Do("wait 12");
		Assert.Equal(0f, Find<Image>().color.a);
	}

	[Fact]
	public void TheWorldFeedsItsShader()
	{
		Level(1);
		Do("press RedSphere; axis Horizontal 1; wait 5");
		Material material = Find<World>().GetComponent<MeshRenderer>().sharedMaterial;
		// Values are compared as text, so they need only agree as printed. Level 1 has two
		// spheres, and the third slot reads (0, 0, 100, 1).
		Assert.Equal(((Vector4)Physics.gravity.normalized).ToString(), material.GetVector("_Gravity").ToString());
		Assert.Equal(((Vector4)Position(0)).ToString(), material.GetVector("_p0").ToString());
		Assert.Equal(((Vector4)Position(1)).ToString(), material.GetVector("_p1").ToString());
		Assert.Equal(new Vector4(0f, 0f, 100f, 1f).ToString(), material.GetVector("_p2").ToString());
	}

	[Fact]
	public void ATurnInvertsTheWorldAndTheSpheresRestAgain()
	{
		Level(1);
		Vector3[] rest = { Position(0), Position(1) };
		Mesh upright = Find<World>().GetComponent<MeshFilter>().sharedMesh;
		// During the turn the spheres are kinematic and carried with the world: x stays the same
		// while z changes.
		Do("press RotateCW; wait 6");
		Assert.True(Core.is_rotating);
		Assert.True(Core.spheres[0].rigidbody.isKinematic);
		Assert.Equal(rest[0].x, Position(0).x, 3);
		Assert.NotEqual(rest[0].z, Position(0).z, 2);
		// A second press mid-turn adds no step, so the turn ends at 60 degrees, inverted, with one
		// undo sound. Gravity has length 10, since 2/3 + 1/3 = 1, and is turned 60 degrees about
		// z.
		Do("press RotateCW; wait 20");
		Assert.Equal(60f, Core.angle);
		Assert.Equal(-1f, Core.inversion_parameter);
		Near(Quaternion.Euler(new Vector3(0f, 0f, 60f)) * new Vector3(0f, -Mathf.Sqrt(2f / 3f), Mathf.Sqrt(1f / 3f)) * 10f, Physics.gravity);
		Assert.Equal(new[] { "undo" }, sounds);
		Vector3 turned = Position(0);
		Do("wait 20");
		// Once landed, the spheres stay where the turn left them.
		Assert.True(Core.all_on_ground);
		Near(turned, Position(0));

		// The inverted world is the same mesh with its normals and winding turned.
		Mesh inverted = Find<World>().GetComponent<MeshFilter>().sharedMesh;
		Assert.Same(inverted, Find<World>().GetComponent<MeshCollider>().sharedMesh);
		Assert.Equal(upright.vertices, inverted.vertices);
		Assert.Equal(upright.normals.Select(n => -n), inverted.normals);
		int[] a = upright.triangles;
		int[] b = inverted.triangles;
		// Each triangle's three indices are reversed in order.
		for(int i = 0; i < a.Length; i += 3)
		{
			Assert.Equal(new[] { a[i + 2], a[i + 1], a[i] }, new[] { b[i], b[i + 1], b[i + 2] });
		}

		// Turning back restores the angle, the orientation and both rest positions.
		Do("click GameCore.RotateCCW; wait 30");
		Assert.Equal(0f, Core.angle);
		Assert.Equal(1f, Core.inversion_parameter);
		Near(rest[0], Position(0));
		Near(rest[1], Position(1));
	}

	[Fact]
	public void FallingOutResetsTheLevelAndNoTurnIsTakenInTheAir()
	{
		Level(1);
		Vector3 start = Position(0);
		// Rolling left for 30 frames takes sphere 0 off the cube, so a turn pressed in the air is
		// refused and the target angle stays 0. After 120 frames the failure sound plays and the
		// sphere is back at its start.
		Do("press RedSphere; axis Horizontal -1; wait 30; axis Horizontal 0");
		Assert.False(Core.all_on_ground);
		Do("press RotateCW; wait 1");
		Assert.Equal(0f, Core.target_angle);
		Do("wait 120");
		Assert.Equal(new[] { "select", "failure" }, sounds);
		Near(start, Position(0), 1e-3f);
	}

	[Fact]
	public void ResetPutsTheLevelBackAsItStarted()
	{
		Level(1);
		Vector3 start = Position(0);
		// Reset comes after collecting the key and starting a turn. Within one frame it brings the
		// failure sound, a dark fade and the starting state.
		Do("press RedSphere; axis Horizontal 1; wait 20; axis Horizontal 0; press RotateCW; wait 10; press Reset; wait 1");
		Assert.Equal(new[] { "select", "key", "undo", "failure" }, sounds);
		Assert.True(Find<Image>().color.a > 0.9f);
		Assert.False(Core.keys[0].IsCollected());
		Assert.Equal(0f, Core.angle);
		Near(start, Position(0), 1e-3f);
		// Clicking GameCore.Reset directly also ends with a failure sound.
		Do("wait 20; click GameCore.Reset; wait 1");
		Assert.Equal("failure", sounds.Last());
	}

	[Fact]
	public void TheCameraTiltsAroundTheTurnAndTheStickFollowsThePointer()
	{
		Level(1);
		Transform camera = Find<GameCamera>().transform;
		Transform knob = Find<VirualAnalogInput>().transform;
		// A full ViewHorizontal tilts the camera 30 degrees, so forward becomes (sin 30, 0, cos
		// 30). After a turn, the same tilt is rotated 60 degrees about z.
		Do("axis ViewHorizontal 1; wait 1");
		Near(new Vector3(0.5f, 0f, Mathf.Sqrt(0.75f)), camera.rotation * Vector3.forward);
		Do("press RotateCW; wait 20");
		Near(Quaternion.Euler(new Vector3(0f, 0f, 60f)) * new Vector3(0.5f, 0f, Mathf.Sqrt(0.75f)), camera.rotation * Vector3.forward);

		// The knob rests at (100, 100) and is clamped 72 pixels out. At x = 400 it stops at 172
		// and the stick reads 1. At 36 pixels out it reads 0.5·√0.5 ≈ 0.354 rather than 0.5.
		// Letting go recentres the knob and zeroes the stick.
		Do("axis ViewHorizontal 0; click VirualAnalogInput.MouseButtonDown; mouse 136 100; wait 1");
		Near(new Vector3(136f, 100f, 0f), knob.localPosition);
		Assert.Equal(0.5f * Mathf.Sqrt(0.5f), Core.virtual_analog_stick.x, 3);
		Do("mouse 400 100; wait 1");
		Near(new Vector3(172f, 100f, 0f), knob.localPosition);
		Assert.Equal(1f, Core.virtual_analog_stick.x, 3);
		Do("click VirualAnalogInput.MouseButtonUp; wait 1");
		Near(new Vector3(100f, 100f, 0f), knob.localPosition);
		Assert.Equal(0f, Core.virtual_analog_stick.x);
	}
}
