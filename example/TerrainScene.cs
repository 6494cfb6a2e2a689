/*
 * Builds the terrain scene from the player, a SurfaceGenerator with its chunk prefab, thresholds
 * and eight placeholder materials, a camera with fog settings and a light that follows the player.
 * Run then drives the scene with held keys, a mouse click and mouse movement. After each stage it
 * prints every active chunk, the positions of the player, camera and light, and the fog that ends
 * up in RenderSettings.
 */
using System;
using System.Linq;
using StandIn;
using UnityEngine;

// The terrain scene: a player, a SurfaceGenerator, a camera with CameraControls and a light that follows the player.
public class TerrainScene
{
	/// <summary>
	/// Texture property names a sewing material may hold, in the order SewingTextures prints them.
	/// </summary>
	public static readonly string[] SewingSides = { "leftTexture", "rightTexture", "bottomTexture", "topTexture", "bottomLeftTexture", "topLeftTexture", "bottomRightTexture", "topRightTexture" };

	public PlayerControls player;
	public SurfaceGenerator surface;
	public CameraControls cameraControls;
	public Light light;

	public static TerrainScene Build()
	{
		Engine.Reset();
		TerrainScene scene = new TerrainScene { player = SceneParts.Player() };

		scene.surface = new GameObject("Surface Generator").AddComponent<SurfaceGenerator>();
		scene.surface.player = scene.player;
		scene.surface.chunkRenderer = SceneParts.ChunkRenderer();
		scene.surface.chunkSize = 32;
		scene.surface.chunkRenderSize = 9;
		scene.surface.sewSizeX = 4;
		scene.surface.sewSizeZ = 4;
		scene.surface.hillsBiomeThreshold = 0.3f;
		scene.surface.mountainBiomeThreshold = 0.6f;
		scene.surface.waterBiomeThreshold = 0.85f;
		scene.surface.biomeScale = 3.7f;
		scene.surface.defaultMat = SceneParts.Placeholder("Default", "Default");
		scene.surface.mountainMat = SceneParts.Placeholder("Mountain", "Rocks 1");
		scene.surface.hillsMat = SceneParts.Placeholder("Hills", "Grass 2");
		scene.surface.plainsMat = SceneParts.Placeholder("Plains", "Grass 1");
		scene.surface.waterMat = SceneParts.Placeholder("Water", "Water");
		scene.surface.hsSewingMat = SceneParts.Placeholder("HS Sewing", "Sewing");
		scene.surface.vsSewingMat = SceneParts.Placeholder("VS Sewing", "Sewing");
		scene.surface.dsSewingMat = SceneParts.Placeholder("DS Sewing", "Sewing");

		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.AddComponent<Camera>();
		scene.cameraControls = cameraObject.AddComponent<CameraControls>();
		scene.cameraControls.player = scene.player;
		scene.cameraControls.thirdPersonYOffset = 20;
		scene.cameraControls.thirdPersonZOffset = 40;
		scene.cameraControls.xSensitivity = 90;
		scene.cameraControls.ySensitivity = 90;
		scene.cameraControls.fogMode = FogMode.Linear;
		scene.cameraControls.fogDensity = 0.01f;
		scene.cameraControls.fogStartDistance = 60;
		scene.cameraControls.fogEndDistance = 400;

		GameObject lightObject = new GameObject("Player Light");
		scene.light = lightObject.AddComponent<Light>();
		// The light gets no settings here; its range and intensity are printed as the scene leaves
		// them.
		lightObject.AddComponent<FollowPlayer>().player = scene.player;
		return scene;
	}

	// The chunks the generator shows now (inactive ones are left out, as Unity does).
	public MeshFilter[] ActiveChunks() => surface.GetComponentsInChildren<MeshFilter>();

	/// <summary>
	/// Lists only the sides whose texture is set, each with Texture dropped from its name:
	/// leftTexture and topLeftTexture both named Sewing give left Sewing, topLeft Sewing.
	/// </summary>
	public static string SewingTextures(Material material) =>
		string.Join(", ", SewingSides.Where(side => material.GetTexture(side) != null).Select(side => side.Replace("Texture", "") + " " + material.GetTexture(side).name));

	public static void Run()
	{
		TerrainScene scene = Build();
		Engine.Run(1);
		scene.Print("After Start");
		Engine.Hold(KeyCode.W);
		// 700 frames of 1/60 s advance Time.time by about 11.67 s, which the next Print shows.
		Engine.Run(700);
		scene.Print("After walking 700 frames with W");
		// Each Hold replaces the held set, so W is released here, and D in turn gives way to
		// Space.
		Engine.Hold(KeyCode.D);
		Engine.Run(60);
		Engine.Hold(KeyCode.Space);
		Engine.Run(30);
		Console.WriteLine($"After turning with D and rising with Space: player {scene.player.transform.position}, facing {scene.player.transform.forward}");
		Engine.Hold(KeyCode.W);
		// Mouse0 is down in the next frame only, while W and the mouse axes of 1 and 0.5 stay in
		// effect for all 30 frames.
		Engine.Press(KeyCode.Mouse0);
		Engine.MoveMouse(1, 0.5f);
		Engine.Run(30);
		Console.WriteLine($"After Mouse0, W and the mouse: camera {scene.cameraControls.transform.position}");
		scene.Print("At the end");
	}

	private void Print(string title)
	{
		Console.WriteLine($"== {title} (frame time {Time.time:F2} s)");
		foreach (MeshFilter chunk in ActiveChunks())
		{
			TerrainMeshGenerator terrain = chunk.GetComponent<TerrainMeshGenerator>();
			// A mesh without a TerrainMeshGenerator is described by the sewing textures of its
			// material instead of by a biome.
			string detail = terrain != null ? "biome " + terrain.GetBiome() : SewingTextures(chunk.GetComponent<Renderer>().sharedMaterial);
			Console.WriteLine($"  {chunk.gameObject.name}: {SceneParts.Describe(chunk.mesh)}; {detail}");
		}
		Console.WriteLine($"  thresholds: hills {surface.hillsBiomeThreshold:F4}, mountain {surface.mountainBiomeThreshold:F4}, water {surface.waterBiomeThreshold:F4}");
		Console.WriteLine($"  player {player.transform.position}, camera {cameraControls.transform.position}, light {light.transform.position} (range {light.range}, intensity {light.intensity})");
		Console.WriteLine($"  fog {RenderSettings.fog}: {RenderSettings.fogMode} {RenderSettings.fogStartDistance}..{RenderSettings.fogEndDistance}, density {RenderSettings.fogDensity}, camera background {cameraControls.GetComponent<Camera>().backgroundColor}");
	}
}
