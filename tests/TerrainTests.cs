using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// The terrain scene (SurfaceGenerator with its sewing strips, PlayerControls, CameraControls, FollowPlayer).
public class TerrainTests
{
	/// <summary>
	/// Distance covered in one frame at a speed of 60 units per second; the W, S, Space and
	/// LeftShift moves below are each one Step per frame.
	/// </summary>
	private const float Step = 60 * Engine.DeltaTime;

	/// <summary>
	/// Settings are applied before the first frame, so the chunks built on that frame already use
	/// them.
	/// </summary>
	private static TerrainScene Started(Action<SurfaceGenerator> settings = null)
	{
		TerrainScene scene = TerrainScene.Build();
		settings?.Invoke(scene.surface);
		Engine.Run(1);
		return scene;
	}

	/// <summary>
	/// Single fails on zero or on several matches, so a chunk built twice under the same name fails
	/// the test. Coordinates print as plain floats, for example "Terrain Chunk (-40, 0)".
	/// </summary>
	private static GameObject Chunk(string kind, float x, float y) => Engine.Objects.Single(o => o.name == $"{kind} Chunk ({x}, {y})");

	private static Vector3[] Vertices(string kind, float x, float y) => Chunk(kind, x, y).GetComponent<MeshFilter>().mesh.vertices;

	/// <summary>
	/// Heights (y) are compared to 2 decimals and x and z to 3, so heights are checked more
	/// loosely.
	/// </summary>
	private static void AssertSame(Vector3 expected, Vector3 actual)
	{
		Assert.Equal(expected.x, actual.x, 3);
		Assert.Equal(expected.z, actual.z, 3);
		Assert.Equal(expected.y, actual.y, 2);
	}

	[Fact]
	public void StartBuildsTheChunksAndEveryStripMeetsItsNeighbours()
	{
		TerrainScene scene = Started();

		string[] names = scene.ActiveChunks().Select(chunk => chunk.gameObject.name).ToArray();
		// A 3 x 3 grid of terrain chunks has 2 gaps in each of 3 rows (6 HS strips), 2 gaps in
		// each of 3 columns (6 VS strips) and 2 x 2 corners (4 DS strips).
		Assert.Equal(new[] { 9, 6, 6, 4 }, new[] { "Terrain", "HS", "VS", "DS" }.Select(kind => names.Count(name => name.StartsWith(kind + " Chunk"))));
		foreach (string name in names.Where(name => !name.StartsWith("Terrain")))
		{
			float[] at = name.Substring(name.IndexOf('(') + 1).TrimEnd(')').Split(", ").Select(float.Parse).ToArray();
			float x = at[0], y = at[1];
			Vector3[] strip = Chunk(name.Split(' ')[0], x, y).GetComponent<MeshFilter>().mesh.vertices;
			if (name.StartsWith("HS"))
			{
				// A terrain chunk is 32 x 32 vertices and an HS strip is 4 rows of 32. Strip row 0
				// must equal the last row of chunk (x, y), and strip row 3 must equal the first
				// row of chunk (x + 1, y).
				for (int v = 0; v < 32; v++)
				{
					AssertSame(Vertices("Terrain", x, y)[31 * 32 + v], strip[v]);
					AssertSame(Vertices("Terrain", x + 1, y)[v], strip[3 * 32 + v]);
				}
			}
			else if (name.StartsWith("VS"))
			{
				// A VS strip is 32 rows of 4. Column 0 must equal the last column of chunk (x, y),
				// and column 3 must equal the first column of chunk (x, y + 1).
				for (int i = 0; i < 32; i++)
				{
					AssertSame(Vertices("Terrain", x, y)[i * 32 + 31], strip[i * 4]);
					AssertSame(Vertices("Terrain", x, y + 1)[i * 32], strip[i * 4 + 3]);
				}
			}
			else
			{
				// A DS strip is 4 x 4. Its corners 0, 3, 12 and 15 must equal the facing corners
				// of the four chunks around it.
				AssertSame(Vertices("Terrain", x, y)[31 * 32 + 31], strip[0]);
				AssertSame(Vertices("Terrain", x, y + 1)[31 * 32], strip[3]);
				AssertSame(Vertices("Terrain", x + 1, y)[31], strip[12]);
				AssertSame(Vertices("Terrain", x + 1, y + 1)[0], strip[15]);
			}
		}
	}

	/// <summary>
	/// On every frame the player's x and z must lie inside the bounds of at least one active chunk.
	/// Bounds are cached per Mesh, so a mesh's vertices are read once and later changes to them are
	/// not seen.
	/// </summary>
	private static void Walk(TerrainScene scene, KeyCode key, int frames)
	{
		Dictionary<Mesh, (float, float, float, float)> bounds = new Dictionary<Mesh, (float, float, float, float)>();
		Engine.Hold(key);
		Engine.Run(frames, frame =>
		{
			Vector3 p = scene.player.transform.position;
			Assert.Contains(scene.ActiveChunks(), chunk =>
			{
				Mesh mesh = chunk.mesh;
				if (!bounds.TryGetValue(mesh, out var b))
				{
					Vector3[] v = mesh.vertices;
					bounds[mesh] = b = (v.Min(q => q.x), v.Max(q => q.x), v.Min(q => q.z), v.Max(q => q.z));
				}
				return p.x >= b.Item1 && p.x <= b.Item2 && p.z >= b.Item3 && p.z <= b.Item4;
			});
		});
	}

	[Fact]
	public void WalkingFortyChunksKeepsThePlayerOverActiveMeshesAndWalkingBackShowsTheOldChunksAndAJumpBuildsTheNewOnes()
	{
		TerrainScene scene = Started();
		GameObject start = Chunk("Terrain", 0, 0);

		// Chunks are 34 units apart (the jump below puts z = -10 * 34 in chunk (0, -10)). Walking
		// 40 * 34 frames must reach chunk (0, 40).
		Walk(scene, KeyCode.W, 40 * 34);
		Assert.False(start.activeSelf);
		// The chunk left behind is deactivated, but it still exists with its generator.
		Assert.True(start.GetComponent<TerrainMeshGenerator>());
		Assert.Contains(scene.ActiveChunks(), chunk => chunk.gameObject.name == "Terrain Chunk (0, 40)");

		Walk(scene, KeyCode.S, 40 * 34);
		Assert.True(start.activeSelf);
		// Walking back reuses the same object and does not build a second chunk (0, 0).
		Assert.Same(start, Chunk("Terrain", 0, 0));

		// At -1.5 degrees per frame, 60 frames of A turn the player by -90 degrees, so W then
		// walks towards -x.
		Engine.Hold(KeyCode.A);
		Engine.Run(60);
		Walk(scene, KeyCode.W, 40 * 34);
		Assert.Contains(scene.ActiveChunks(), chunk => chunk.gameObject.name == "Terrain Chunk (-40, 0)");
		Assert.False(start.activeSelf);

		// A jump without walking must build the chunk under the new position within one frame.
		scene.player.transform.position = new Vector3(0, 120, -10 * 34);
		Engine.Run(1);
		Assert.Contains(scene.ActiveChunks(), chunk => chunk.gameObject.name == "Terrain Chunk (0, -10)");
	}

	// Chunk (0, 0) samples the biome noise at (0, 0), which is 0.5; the thresholds pick its biome.
	// Each threshold then rises (+1) towards 1, falls (-1) towards 0, or is held (0) by its bound.
	[Theory]
	[InlineData(0.6f, 0.64f, 0.97f, TerrainMeshGenerator.Biome.PLAINS, 0, 1, 0)]
	[InlineData(0.3f, 0.6f, 0.85f, TerrainMeshGenerator.Biome.HILLS, -1, 1, 1)]
	[InlineData(0.04f, 0.08f, 0.96f, TerrainMeshGenerator.Biome.MOUNTAIN, 0, 0, 0)]
	[InlineData(0.2f, 0.4f, 0.85f, TerrainMeshGenerator.Biome.MOUNTAIN, -1, -1, 1)]
	[InlineData(0.2f, 0.3f, 0.4f, TerrainMeshGenerator.Biome.WATER, -1, -1, -1)]
	[InlineData(0.2f, 0.3f, 0.33f, TerrainMeshGenerator.Biome.WATER, -1, -1, 0)]
	public void BiomeThresholdsDriftWithTheBiomeUnderThePlayer(float hills, float mountain, float water, TerrainMeshGenerator.Biome biome, int hillsMove, int mountainMove, int waterMove)
	{
		TerrainScene scene = Started(surface =>
		{
			surface.hillsBiomeThreshold = hills;
			surface.mountainBiomeThreshold = mountain;
			surface.waterBiomeThreshold = water;
		});

		// After the single frame run by Started, a rising threshold closes biomeChangeSpeed *
		// DeltaTime of its gap to 1, and a falling one loses that fraction of itself.
		float Moved(float threshold, int move) => move > 0 ? threshold + scene.surface.biomeChangeSpeed * Engine.DeltaTime * (1 - threshold) : move < 0 ? threshold - scene.surface.biomeChangeSpeed * Engine.DeltaTime * threshold : threshold;
		Assert.Equal(biome, Chunk("Terrain", 0, 0).GetComponent<TerrainMeshGenerator>().GetBiome());
		Assert.Equal(Moved(hills, hillsMove), scene.surface.hillsBiomeThreshold, 6);
		Assert.Equal(Moved(mountain, mountainMove), scene.surface.mountainBiomeThreshold, 6);
		Assert.Equal(Moved(water, waterMove), scene.surface.waterBiomeThreshold, 6);
	}

	[Fact]
	public void StripsBesideRocksTakeRocksOnEverySideOthersKeepEachSidesTexture()
	{
		TerrainScene scene = Started(surface =>
		{
			surface.hillsBiomeThreshold = 0.45f;
			surface.mountainBiomeThreshold = 0.6f;
			surface.waterBiomeThreshold = 0.7f;
		});

		int mixed = 0;
		foreach (MeshFilter strip in scene.ActiveChunks().Where(chunk => !chunk.gameObject.name.StartsWith("Terrain")))
		{
			string name = strip.gameObject.name;
			float[] at = name.Substring(name.IndexOf('(') + 1).TrimEnd(')').Split(", ").Select(float.Parse).ToArray();
			(string side, float dx, float dy)[] sides = name.StartsWith("HS") ? new[] { ("left", 0f, 0f), ("right", 1f, 0f) }
				: name.StartsWith("VS") ? new[] { ("bottom", 0f, 0f), ("top", 0f, 1f) }
				: new[] { ("bottomLeft", 0f, 0f), ("topLeft", 0f, 1f), ("bottomRight", 1f, 0f), ("topRight", 1f, 1f) };
			// The textures of the terrain chunks that each side of the strip touches, in the same
			// order as the shader slots.
			string[] own = sides.Select(s => Chunk("Terrain", at[0] + s.dx, at[1] + s.dy).GetComponent<TerrainMeshGenerator>().GetTexture().name).ToArray();
			string[] got = sides.Select(s => strip.GetComponent<Renderer>().sharedMaterial.GetTexture(s.side + "Texture").name).ToArray();
			// If any neighbour uses "Rocks 1", every slot takes "Rocks 1". Otherwise each slot
			// keeps its own neighbour's texture.
			Assert.Equal(own.Contains("Rocks 1") ? own.Select(_ => "Rocks 1") : own, got);
			// This counts strips whose neighbours differ without rocks. The assert needs at least
			// one, so the thresholds above must produce the per-side case.
			mixed += own.Contains("Rocks 1") || own.Distinct().Count() == 1 ? 0 : 1;
		}
		Assert.True(mixed > 0);
	}

	[Fact]
	public void PlayerMovesAndTurnsBySpeedAndRotationSpeedTimesDeltaTime()
	{
		TerrainScene scene = Started();
		Transform player = scene.player.transform;
		Assert.Equal(120, player.position.y);

		foreach ((KeyCode key, Vector3 move, float turn) in new[] { (KeyCode.W, new Vector3(0, 0, Step), 0f), (KeyCode.S, new Vector3(0, 0, -Step), 0f),
			(KeyCode.Space, new Vector3(0, Step, 0), 0f), (KeyCode.LeftShift, new Vector3(0, -Step, 0), 0f), (KeyCode.D, new Vector3(), 1.5f), (KeyCode.A, new Vector3(), -1.5f) })
		{
			Vector3 before = player.position;
			float yaw = player.eulerAngles.y;
			Engine.Hold(key);
			Engine.Run(1);
			AssertSame(before + move, player.position);
			// The yaw difference is wrapped into [-180, 180) so that a turn across 0/360 still
			// compares as 1.5. The +540 keeps C#'s signed % from producing negative values.
			Assert.Equal(0, ((player.eulerAngles.y - yaw - turn) % 360 + 540) % 360 - 180, 3);
		}

		// 60 frames at 1.5 degrees turn the player 90 degrees, so W then moves along +x.
		Engine.Hold(KeyCode.D);
		Engine.Run(60);
		Engine.Hold(KeyCode.W);
		Vector3 turned = player.position;
		Engine.Run(1);
		AssertSame(turned + new Vector3(Step, 0, 0), player.position);
	}

	private static void AssertLooksAt(Transform from, Vector3 target)
	{
		Vector3 to = target - from.position;
		float length = (float)Math.Sqrt(to.x * to.x + to.y * to.y + to.z * to.z);
		AssertSame(to / length, from.forward);
	}

	[Fact]
	public void CameraStaysBehindThePlayerUntilMouse0ThenOrbitsAndMovesAndSetsTheFog()
	{
		TerrainScene scene = Started();
		Transform player = scene.player.transform, camera = scene.cameraControls.transform;
		Engine.Hold(KeyCode.D, KeyCode.W);
		Engine.Run(30);
		// While following, the camera sits 20 above the player and 40 behind it along the player's
		// forward.
		AssertSame(player.position + new Vector3(0, 20, 0) - player.forward * 40, camera.position);
		AssertLooksAt(camera, player.position);
		Assert.Equal((FogMode.Linear, 60f, 400f, 0.01f), (RenderSettings.fogMode, RenderSettings.fogStartDistance, RenderSettings.fogEndDistance, RenderSettings.fogDensity));
		Assert.True(RenderSettings.fog);

		Engine.Hold();
		Engine.Press(KeyCode.Mouse0);
		Engine.MoveMouse(2, 1);
		Vector3 before = camera.position;
		Engine.Run(20);
		Vector3 offset = camera.position - player.position, start = before - player.position;
		// Orbiting with Mouse0 keeps the camera's distance to the player, to 2 decimals, while its
		// position changes in x and y.
		Assert.Equal(Math.Sqrt(start.x * start.x + start.y * start.y + start.z * start.z), Math.Sqrt(offset.x * offset.x + offset.y * offset.y + offset.z * offset.z), 2);
		Assert.True(Math.Abs(offset.x - start.x) > 1 && Math.Abs(offset.y - start.y) > 0.5f);
		AssertLooksAt(camera, player.position);

		Engine.MoveMouse(0, 0);
		// With the mouse still, W moves the camera by one Step along the player's forward, Space
		// moves it up and LeftControl moves it down.
		foreach ((KeyCode key, Vector3 cameraMove) in new[] { (KeyCode.W, player.forward * Step), (KeyCode.Space, new Vector3(0, Step, 0)), (KeyCode.LeftControl, new Vector3(0, -Step, 0)) })
		{
			before = camera.position;
			Engine.Hold(key);
			Engine.Run(1);
			AssertSame(before + cameraMove, camera.position);
		}
		Vector3 freed = camera.position;
		Engine.Hold(KeyCode.LeftShift);
		Engine.Run(1);
		AssertSame(freed, camera.position);
	}

	[Fact]
	public void LightFollowsThePlayerEveryFrame()
	{
		TerrainScene scene = Started();
		Assert.Equal((20f, 3f), (scene.light.range, scene.light.intensity));

		Engine.Hold(KeyCode.W, KeyCode.D, KeyCode.Space);
		Engine.Run(90, frame => AssertSame(scene.player.transform.position, scene.light.transform.position));
	}
}
