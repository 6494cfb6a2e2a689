/*
 * Builds the player and the generator with its chunk prefab and three placeholder materials. It
 * then runs one frame and 150 more with W held, and after each stage prints the player's position
 * and each active chunk's mesh and material.
 */
using System;
using StandIn;
using UnityEngine;

// The job-based terrain scene: a player and a SurfaceGenerator2 that builds its 25 meshes from one parallel job.
public class TerrainJobsScene
{
	public PlayerControls player;
	public SurfaceGenerator2 surface;

	public static TerrainJobsScene Build()
	{
		Engine.Reset();
		TerrainJobsScene scene = new TerrainJobsScene { player = SceneParts.Player() };
		scene.surface = new GameObject("Surface Generator 2").AddComponent<SurfaceGenerator2>();
		scene.surface.player = scene.player;
		scene.surface.chunkRenderer = SceneParts.ChunkRenderer();
		scene.surface.sewSizeX = 4;
		scene.surface.sewSizeZ = 4;
		scene.surface.biomeScale = 3.7f;
		scene.surface.mountainMat = SceneParts.Placeholder("Mountain", "Rocks 1");
		scene.surface.hillsMat = SceneParts.Placeholder("Hills", "Grass 2");
		scene.surface.plainsMat = SceneParts.Placeholder("Plains", "Grass 1");
		return scene;
	}

	public static void Run()
	{
		TerrainJobsScene scene = Build();
		Engine.Run(1);
		scene.Print("After Start");
		// Hold applies from the next frame and stays until Hold is called again, so W is down for
		// all 150 frames.
		Engine.Hold(KeyCode.W);
		Engine.Run(150);
		scene.Print("After walking 150 frames with W");
	}

	private void Print(string title)
	{
		Console.WriteLine($"== {title}: player {player.transform.position}");
		foreach (MeshRenderer chunk in surface.GetComponentsInChildren<MeshRenderer>())
		{
			// A chunk with no shared material prints none.
			Console.WriteLine($"  {chunk.gameObject.name}: {SceneParts.Describe(chunk.GetComponent<MeshFilter>().mesh)}; material {chunk.sharedMaterial?.name ?? "none"}");
		}
	}
}
