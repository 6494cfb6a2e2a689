/*
 * Builds cave GameObjects with fixed settings, runs them through StandIn.Engine and prints each
 * map and mesh. Each Run method resets the engine before building, so every pass starts from an
 * empty scene. Print reads the generator's private map through SceneParts.Map. RunCaveEditor runs
 * no frames: it queues field values and a button click, and the custom inspector consumes them
 * when OnInspectorGUI runs.
 */
using System;
using System.Linq;
using StandIn;
using UnityEditor;
using UnityEngine;

// The cave scenes: 2D and 3D cave generators, the generator object and the cave inspector.
public static class CaveScenes
{
	public static CaveMapGenerator2D Cave2D(bool useNoise)
	{
		GameObject cave = SceneParts.CaveObject("Cave 2D");
		CaveMeshGenerator2D meshGen = cave.AddComponent<CaveMeshGenerator2D>();
		meshGen.mapResolution = 1;
		meshGen.useNoise = useNoise;
		CaveMapGenerator2D mapGen = cave.AddComponent<CaveMapGenerator2D>();
		mapGen.width = 100;
		mapGen.height = 100;
		mapGen.borderSize = 1;
		mapGen.randomFillPercent = 48;
		mapGen.smoothing = 5;
		mapGen.renderMesh = true;
		// Links the map generator to the mesh generator added above; both sit on the same cave
		// object.
		mapGen.meshGen = meshGen;
		return mapGen;
	}

	public static CaveMapGenerator3D Cave3D()
	{
		CaveMapGenerator3D mapGen = SceneParts.CaveObject("Cave 3D").AddComponent<CaveMapGenerator3D>();
		mapGen.SetDimensions(10, 10, 10);
		mapGen.borderSize = 3;
		mapGen.randomFillPercent = 50;
		mapGen.smoothing = 2;
		return mapGen;
	}

	public static CaveMapGeneratorObject CaveObject(bool use3D)
	{
		CaveMapGeneratorObject generator = SceneParts.CaveObject("Cave Generator").AddComponent<CaveMapGeneratorObject>();
		generator.use3D = use3D;
		// Only dimensions differs between the two modes: 10 for 3D, 100 for 2D.
		generator.dimensions = use3D ? 10 : 100;
		generator.randomFillPercentage = 48;
		generator.smoothing = 3;
		return generator;
	}

	public static void RunCave2D()
	{
		foreach (bool useNoise in new[] { false, true })
		{
			Engine.Reset();
			CaveMapGenerator2D mapGen = Cave2D(useNoise);
			Engine.Run(1);
			Print($"2D cave, useNoise {useNoise}", mapGen.gameObject, SceneParts.Map<int[,]>(mapGen));
		}
	}

	public static void RunCave3D()
	{
		Engine.Reset();
		CaveMapGenerator3D mapGen = Cave3D();
		GameObject cave = mapGen.gameObject;
		Engine.Run(1);
		Print("3D cave", cave, SceneParts.Map<int[,,]>(mapGen));
	}

	public static void RunCaveObject()
	{
		foreach (bool use3D in new[] { false, true })
		{
			Engine.Reset();
			CaveMapGeneratorObject generator = CaveObject(use3D);
			Engine.Run(1);
			Print($"Cave generator object, use3D {use3D}", generator.gameObject, SceneParts.Map<Array>(generator.mapGen));
			// PressMouse queues button 1 for the next frame only, so the following Run(1) is the
			// frame in which both the click and the new dimensions are in effect.
			generator.dimensions += 2;
			Engine.PressMouse(1);
			Engine.Run(1);
			Print("  dimensions + 2, then a right-click", generator.gameObject, SceneParts.Map<Array>(generator.mapGen));
		}
	}

	public static void RunCaveEditor()
	{
		Engine.Reset();
		CaveMapGenerator2D mapGen = Cave2D(false);
		Editor editor = Editor.CreateEditor(mapGen);
		// Typed values and the click are only queued; OnInspectorGUI consumes each once, when it
		// reads the field or button with that label, so they must come before that call.
		Engine.Type("Width", 60);
		Engine.Type("Height", 40);
		Engine.Type("Seed", "inspector");
		Engine.Click("Generate Map");
		editor.OnInspectorGUI();
		Console.WriteLine($"{editor.GetType().Name}: width {mapGen.width}, height {mapGen.height}, seed {mapGen.seed}");
		Print("Generate Map", mapGen.gameObject, SceneParts.Map<int[,]>(mapGen));
	}

	private static void Print(string title, GameObject cave, Array map)
	{
		// Counts cells equal to 1 in a map of any rank; for a two-dimensional map of 60 by 40 the
		// size reads 60 x 40.
		int walls = map.Cast<int>().Count(cell => cell == 1);
		string size = string.Join(" x ", Enumerable.Range(0, map.Rank).Select(map.GetLength));
		Console.WriteLine($"== {title}: map {size}, {walls} walls");
		Console.WriteLine($"  mesh: {SceneParts.Describe(cave.GetComponent<MeshFilter>().mesh)}");
		Console.WriteLine($"  components: {string.Join(", ", cave.GetComponentsInChildren<Component>().Select(c => c.GetType().Name))}");
	}
}
