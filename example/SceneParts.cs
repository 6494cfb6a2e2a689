using System.Linq;
using System.Reflection;
using UnityEngine;

// What a user makes in the editor for several scenes: the player, the chunk prefab, blank placeholder materials.
public static class SceneParts
{
	public static PlayerControls Player()
	{
		PlayerControls player = new GameObject("Player").AddComponent<PlayerControls>();
		player.speed = 60;
		player.rotationSpeed = 90;
		return player;
	}

	public static GameObject ChunkRenderer()
	{
		GameObject chunkRenderer = new GameObject("Chunk Renderer");
		chunkRenderer.AddComponent<MeshFilter>();
		chunkRenderer.AddComponent<MeshRenderer>();
		return chunkRenderer;
	}

	// A blank material with a blank "baseTexture" of that name and a "baseScale".
	public static Material Placeholder(string name, string textureName)
	{
		Material material = new Material(name);
		material.SetTexture("baseTexture", new Texture2D(1, 1) { name = textureName });
		material.SetFloat("baseScale", 1);
		return material;
	}

	// Cave meshes: each cave GameObject has MeshFilter, MeshRenderer and MeshCollider.
	public static GameObject CaveObject(string name)
	{
		GameObject cave = new GameObject(name);
		cave.AddComponent<MeshFilter>();
		cave.AddComponent<MeshRenderer>().sharedMaterial = new Material("Cave");
		cave.AddComponent<MeshCollider>();
		return cave;
	}

	public static string Describe(Mesh mesh)
	{
		Vector3[] v = mesh.vertices;
		if (v.Length == 0)
		{
			return "no vertices";
		}
		return $"{v.Length} vertices, {mesh.triangles.Length / 3} triangles, x {v.Min(p => p.x):F1}..{v.Max(p => p.x):F1}, z {v.Min(p => p.z):F1}..{v.Max(p => p.z):F1}, height {v.Min(p => p.y):F1}..{v.Max(p => p.y):F1}";
	}

	// A generator's private map, which Unity would show only in the debugger.
	public static T Map<T>(object generator)
	{
		return (T)generator.GetType().GetField("map", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(generator);
	}
}
