/*
 * Picks the scene named by the first command-line argument from the table below and runs it.
 */
using System;
using System.Collections.Generic;

// Runs one scene: dotnet run --project example -- SCENE
public static class Program
{
	private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>
	{
		["terrain"] = TerrainScene.Run,
		["terrain-jobs"] = TerrainJobsScene.Run,
		["cave2d"] = CaveScenes.RunCave2D,
		["cave3d"] = CaveScenes.RunCave3D,
		["cave-object"] = CaveScenes.RunCaveObject,
		["cave-editor"] = CaveScenes.RunCaveEditor,
		["biome-texture"] = TextureScenes.RunBiomeTexture,
		["noise-texture"] = TextureScenes.RunNoiseTexture,
	};

	public static int Main(string[] args)
	{
		if (args.Length == 0 || !scenes.ContainsKey(args[0]))
		{
			Console.WriteLine("Scenes: " + string.Join(", ", scenes.Keys));
			// No argument lists the scenes and exits 0; an unknown name lists them and exits 1.
			return args.Length == 0 ? 0 : 1;
		}
		scenes[args[0]]();
		return 0;
	}
}
