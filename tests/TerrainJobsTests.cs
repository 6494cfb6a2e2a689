using System.Collections.Generic;
using System.Linq;
using StandIn;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using Xunit;

// SurfaceGenerator2 and the public job structs.
public class TerrainJobsTests
{
	private static Mesh ChunkMesh(string name) => Engine.Objects.Single(o => o.name == name).GetComponent<MeshFilter>().mesh;

	private static void AssertTerrainOnGrid(TerrainJobsScene scene, float centreX, float centreY)
	{
		for (int k = 0; k < 9; k++)
		{
			float chunkX = centreX + k / 3 - 1, chunkY = centreY + k % 3 - 1;
			Vector3[] vertices = ChunkMesh("Terrain Chunk " + k).vertices;
			Assert.Equal(32 * 32, vertices.Length);
			for (int i = 0; i < vertices.Length; i++)
			{
				Assert.Equal((i / 32 + 34 * chunkX - 15, i % 32 + 34 * chunkY - 15), (vertices[i].x, vertices[i].z));
			}
			float biome = Mathf.PerlinNoise((chunkX + 20) / 3.7f, chunkY / 3.7f);
			Material expected = biome < 0.3f ? scene.surface.plainsMat : biome < 0.6f ? scene.surface.hillsMat : scene.surface.mountainMat;
			Assert.Same(expected, Engine.Objects.Single(o => o.name == "Terrain Chunk " + k).GetComponent<Renderer>().sharedMaterial);
		}
	}

	[Fact]
	public void SurfaceGenerator2LaysItsChunksAndStripsAndRecentresOnThePlayer()
	{
		TerrainJobsScene scene = TerrainJobsScene.Build();
		Engine.Run(1);

		Assert.Equal(25, scene.surface.GetComponentsInChildren<MeshRenderer>().Length);
		AssertTerrainOnGrid(scene, 0, 0);
		for (int m = 0; m < 6; m++)
		{
			Vector3[] strip = ChunkMesh("HS Chunk " + m).vertices, left = ChunkMesh("Terrain Chunk " + m).vertices, right = ChunkMesh("Terrain Chunk " + (m + 3)).vertices;
			for (int z = 0; z < 32; z++)
			{
				Assert.Equal(left[31 * 32 + z].x, strip[z].x);
				Assert.Equal(left[31 * 32 + z].y, strip[z].y, 2);
				Assert.Equal(right[z].x, strip[3 * 32 + z].x);
				Assert.Equal(right[z].y, strip[3 * 32 + z].y, 2);
			}
		}

		Engine.Hold(KeyCode.W);
		Engine.Run(20 * 34);
		Assert.Equal(680, scene.player.transform.position.z, 2);
		AssertTerrainOnGrid(scene, 0, 20);
	}

	// The 25 meshes cover every point of the 1-unit grid over the 3 x 3 area once, with one height where they meet.
	private static void AssertSurfaceClosed(TerrainJobsScene scene, int chunkSize, int sewSize)
	{
		int side = 3 * chunkSize + 2 * (sewSize - 2);
		Vector3 corner = ChunkMesh("Terrain Chunk 0").vertices[0];
		Dictionary<(float, float), float> heights = new Dictionary<(float, float), float>();
		foreach (MeshFilter chunk in scene.surface.GetComponentsInChildren<MeshFilter>())
		{
			foreach (Vector3 v in chunk.mesh.vertices)
			{
				Assert.InRange(v.x - corner.x, 0, side - 1);
				Assert.InRange(v.z - corner.z, 0, side - 1);
				if (heights.TryGetValue((v.x, v.z), out float height))
				{
					Assert.Equal(height, v.y, 0.01f);
				}
				heights[(v.x, v.z)] = v.y;
			}
		}
		Assert.Equal(side * side, heights.Count);
	}

	[Theory]
	[InlineData(32, 4)]
	[InlineData(16, 3)]
	public void SurfaceGenerator2SewsItsChunksWithoutHolesOrSteps(int chunkSize, int sewSize)
	{
		TerrainJobsScene scene = TerrainJobsScene.Build();
		scene.surface.chunkSize = chunkSize;
		scene.surface.sewSizeX = sewSize;
		scene.surface.sewSizeZ = sewSize;
		Engine.Run(1);
		AssertSurfaceClosed(scene, chunkSize, sewSize);

		Engine.Hold(KeyCode.W);
		Engine.Run(2 * (chunkSize + sewSize - 2));
		Assert.True(ChunkMesh("Terrain Chunk 0").vertices[0].z > 0);
		AssertSurfaceClosed(scene, chunkSize, sewSize);
	}

	[Fact]
	public void TerrainMeshGeneratorJobPlacesEachChunksHeightsAndQuads()
	{
		int size = 4;
		Vector2[] at = { new Vector2(0, 0), new Vector2(2, -1) };
		NativeArray<Vector2> positions = new NativeArray<Vector2>(2, Allocator.TempJob);
		NativeArray<float> heights = new NativeArray<float>(2 * size * size, Allocator.TempJob);
		for (int i = 0; i < heights.Length; i++)
		{
			heights[i] = i * 1.5f;
		}
		positions[0] = at[0];
		positions[1] = at[1];
		TerrainMeshGeneratorJob job = new TerrainMeshGeneratorJob
		{
			chunkSize = size, sewSizeX = 3, sewSizeZ = 3, positions = positions, heightMaps = heights,
			vertices = new NativeArray<Vector3>(2 * size * size, Allocator.TempJob),
			triangles = new NativeArray<int>(2 * 9 * 6, Allocator.TempJob)
		};
		job.Schedule(2, 1).Complete();

		for (int chunk = 0; chunk < 2; chunk++)
		{
			for (int i = 0; i < size; i++)
			{
				for (int j = 0; j < size; j++)
				{
					Vector3 vertex = job.vertices[16 * chunk + i * size + j];
					Assert.Equal((i + 6 * at[chunk].x - 1, heights[16 * chunk + i * size + j], j + 6 * at[chunk].y - 1), (vertex.x, vertex.y, vertex.z));
				}
			}
			int[] quads = job.triangles.ToArray().Skip(54 * chunk).Take(54).ToArray();
			int[] expected = Enumerable.Range(0, 3).SelectMany(a => Enumerable.Range(0, 3).Select(b => a * size + b))
				.SelectMany(q => new[] { q, q + 1, q + size, q + size, q + 1, q + size + 1 }).ToArray();
			Assert.Equal(expected, quads);
		}
	}

	[Fact]
	public void NoiseParallelJobMatchesTheNoiseMapOfASquare()
	{
		NoiseParallelJob job = new NoiseParallelJob
		{
			dim = 6, octaves = 3, scale = 5.5f, verticalScale = 20, offsetX = 3, offsetY = -7, persistance = 0.4f, lacunarity = 2.2f,
			hm = new NativeArray<float>(36, Allocator.TempJob)
		};
		job.Schedule(36, 6).Complete();

		float[] expected = Noise.GenerateNoiseMap(6, 6, 5.5f, 20, 3, -7, 3, 0.4f, 2.2f, 0);
		for (int i = 0; i < 36; i++)
		{
			Assert.Equal(expected[i], job.hm[i], 4);
		}
	}

	[Fact]
	public void HSMeshGenerator2RunsFromTheLeftMapToTheRightAndTakesMountainMat()
	{
		TerrainScene scene = TerrainScene.Build();
		GameObject stripObject = SceneParts.ChunkRenderer();
		HSMeshGenerator2 strip = stripObject.AddComponent<HSMeshGenerator2>();
		float[] left = Enumerable.Range(0, 128).Select(i => i * 0.5f).ToArray(), right = Enumerable.Range(0, 128).Select(i => 100 - i * 0.25f).ToArray();
		strip.SetData(32, new Vector2(1, 0), 4, 4, left, right);
		strip.Generate();

		Vector3[] vertices = stripObject.GetComponent<MeshFilter>().mesh.vertices;
		Assert.Equal(128, vertices.Length);
		for (int v = 0; v < 32; v++)
		{
			Assert.Equal(left[v], vertices[v].y, 3);
			Assert.Equal(right[3 * 32 + v], vertices[3 * 32 + v].y, 3);
			Assert.True(vertices[v].x < vertices[3 * 32 + v].x);
		}
		Material material = stripObject.GetComponent<Renderer>().sharedMaterial;
		Assert.StartsWith(scene.surface.mountainMat.name, material.name);
		Assert.Same(scene.surface.mountainMat.GetTexture("baseTexture"), material.GetTexture("baseTexture"));
	}
}
