/*
 * Keeps a square window of terrain chunks around the player, plus HS, VS and DS meshes that read
 * edge data from neighbouring terrain chunks. Start builds the window. Update turns the player
 * position into a chunk coordinate and calls UpdateVisibleChunks when it changes. It then nudges
 * the biome thresholds toward the biome underfoot, which affects only chunks created later.
 * Terrain chunks must be in currentTerrainChunks before any HS, VS or DS mesh is built, since
 * every neighbour lookup reads that dictionary alone. Chunks are deactivated rather than removed,
 * so all four dictionaries only grow.
 */
using System.Collections.Generic;
using UnityEngine;

public class SurfaceGenerator : MonoBehaviour
{
	public PlayerControls player;
	/// <summary>
	/// Cloned once per chunk; each clone gets the matching mesh generator component added at
	/// runtime.
	/// </summary>
	public GameObject chunkRenderer;

	public string seed = "seed";
	public bool useRandomSeed;

	/// <summary>
	/// chunkRenderSize is treated as a chunk count whose square root is the window side, so 9 gives
	/// a 3 by 3 window.
	/// </summary>
	public int chunkSize = 32;
	public int chunkRenderSize = 9;

	public float noiseScale = 1;
	public float noiseVerticalScale = 1;
	public int octaves = 3;
	[Range(0, 1)]
	public float persistance = 0.5f;
	public float lacunarity = 2;

	/// <summary>
	/// Both sizes enter the chunk stride in PositionToChunkCoord and are passed to every mesh
	/// generator.
	/// </summary>
	public int sewSizeX = 1;
	public int sewSizeZ = 1;

	public float biomeScale = 1;
	/// <summary>
	/// The three thresholds split the 0..1 biome sample. Below hills is PLAINS, below mountain is
	/// HILLS, below water is MOUNTAIN, and the rest is WATER, so the thresholds must stay
	/// ascending.
	/// </summary>
	[Range(0, 1)]
	public float hillsBiomeThreshold;
	[Range(0, 1)]
	public float mountainBiomeThreshold;
	[Range(0, 1)]
	public float waterBiomeThreshold;
	/// <summary>
	/// Per-second rate at which Update moves the thresholds. minBiomeValue is the gap at which it
	/// stops moving a threshold toward its neighbour, 0 or 1.
	/// </summary>
	public float biomeChangeSpeed = 0.01f;
	public float minBiomeValue = 0.05f;

	public Material defaultMat;
	public Material mountainMat;
	public Material hillsMat;
	public Material plainsMat;
	public Material waterMat;
	public Material hsSewingMat;
	public Material vsSewingMat;
	public Material dsSewingMat;

	/// <summary>
	/// Keyed by chunk coordinate (world x, and world z stored as y), not by world position. The
	/// other three dictionaries key each mesh by the terrain chunk at its lowest x and y.
	/// </summary>
	private Dictionary<Vector2, GameObject> currentTerrainChunks = new Dictionary<Vector2, GameObject>();
	private Dictionary<Vector2, GameObject> currentHSChunks = new Dictionary<Vector2, GameObject>();
	private Dictionary<Vector2, GameObject> currentVSChunks = new Dictionary<Vector2, GameObject>();
	private Dictionary<Vector2, GameObject> currentDSChunks = new Dictionary<Vector2, GameObject>();

	/// <summary>
	/// Chunk coordinate the current window was built around; Update compares against it every
	/// frame.
	/// </summary>
	private Vector2 previousPlayerCoords;

	private float startTime;

	// Start is called before the first frame update
	void Start()
	{
		// Start time for the millisecond log after the terrain pass.
		startTime = Time.realtimeSinceStartup;
		previousPlayerCoords = PositionToChunkCoord(player.transform.position);

		// With chunkRenderSize 9 the root is 3 and half is 1.5, so the cast lower bound is -1 and
		// x runs -1..1. A root of 4 (size 16) runs -2..2, giving a 5 by 5 block.
		for (int x = -(int)(System.Math.Sqrt(chunkRenderSize)/2); x <= System.Math.Sqrt(chunkRenderSize)/2; x++)
        {
			for(int y = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); y <= System.Math.Sqrt(chunkRenderSize) / 2; y++)
            {
				// This is a chunk coordinate, not world units.
				Vector2 chunkPos = new Vector2(previousPlayerCoords.x + x, previousPlayerCoords.y + y);
				GameObject chunk = Instantiate(chunkRenderer);
				chunk.transform.parent = transform;
				chunk.name = "Terrain Chunk (" + chunkPos.x + ", " + chunkPos.y + ")";
				TerrainMeshGenerator chunkMeshGenerator = chunk.AddComponent<TerrainMeshGenerator>();

				// One Perlin sample per chunk decides its biome, so a whole chunk is one biome.
				// For example, 0.45 with thresholds 0.3, 0.6 and 0.8 gives HILLS.
				float biome = Mathf.PerlinNoise(chunkPos.x / biomeScale, chunkPos.y / biomeScale);

				if (biome < hillsBiomeThreshold)
                {
					chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ, TerrainMeshGenerator.Biome.PLAINS);
				}
				else if(biome < mountainBiomeThreshold)
                {
					chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ, TerrainMeshGenerator.Biome.HILLS);
				}
				else if(biome < waterBiomeThreshold)
                {
					chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ, TerrainMeshGenerator.Biome.MOUNTAIN);
				}
				else
                {
					chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ, TerrainMeshGenerator.Biome.WATER);
				}
				// SetData must run first so that Generate has the size, position and biome.
				chunkMeshGenerator.Generate();
				// Dictionary.Add throws on a duplicate key. The loop offsets are distinct, so each
				// position is added once.
				currentTerrainChunks.Add(chunkPos, chunk);
			}
        }

		// Logs elapsed milliseconds for the terrain pass only.
		Debug.Log((Time.realtimeSinceStartup - startTime) * 1000f + "ms");


		// Stops one column short because each mesh here pairs chunk x with x + 1, which must
		// already exist. For a 3 by 3 window that gives 2 by 3 meshes.
		for (int x = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); x <= (System.Math.Sqrt(chunkRenderSize) / 2 - 1); x++)
        {
			for(int y = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); y <= System.Math.Sqrt(chunkRenderSize) / 2; y++)
            {
				Vector2 chunkPos = new Vector2(previousPlayerCoords.x + x, previousPlayerCoords.y + y);
				GameObject chunk = Instantiate(chunkRenderer);
				chunk.transform.parent = transform;
				chunk.name = "HS Chunk (" + chunkPos.x + ", " + chunkPos.y + ")";
				HSMeshGenerator chunkMeshGenerator = chunk.AddComponent<HSMeshGenerator>();

				// Passes left data, right data, both textures and both texture scales, all read
				// from the two terrain chunks.
				chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ,
											GetChunkInfoAsLeft(chunkPos), GetChunkInfoAsRight(new Vector2(chunkPos.x + 1, chunkPos.y)),
											GetTexture(chunkPos), GetTexture(new Vector2(chunkPos.x + 1, chunkPos.y)), 
											GetTextureScale(chunkPos), GetTextureScale(new Vector2(chunkPos.x + 1, chunkPos.y)));
				chunkMeshGenerator.Generate();
				currentHSChunks.Add(chunkPos, chunk);
			}
        }

		
		for (int x = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); x <= System.Math.Sqrt(chunkRenderSize) / 2; x++)
        {
			// Here the row stops one short instead, pairing y with y + 1.
			for (int y = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); y <= (System.Math.Sqrt(chunkRenderSize) / 2 - 1); y++)
			{
				Vector2 chunkPos = new Vector2(previousPlayerCoords.x + x, previousPlayerCoords.y + y);
				GameObject chunk = Instantiate(chunkRenderer);
				chunk.transform.parent = transform;
				chunk.name = "VS Chunk (" + chunkPos.x + ", " + chunkPos.y + ")";
				VSMeshGenerator chunkMeshGenerator = chunk.AddComponent<VSMeshGenerator>();

				chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ,
											GetChunkInfoAsBottom(chunkPos), GetChunkInfoAsTop(new Vector2(chunkPos.x, chunkPos.y + 1)),
											GetTexture(chunkPos), GetTexture(new Vector2(chunkPos.x, chunkPos.y + 1)), 
											GetTextureScale(chunkPos), GetTextureScale(new Vector2(chunkPos.x, chunkPos.y + 1)));
				chunkMeshGenerator.Generate();
				currentVSChunks.Add(chunkPos, chunk);
			}
        }


		// Both axes stop one short. Each mesh touches four chunks: (x, y), (x, y + 1), (x + 1, y)
		// and (x + 1, y + 1). A 3 by 3 window therefore yields 2 by 2 meshes.
		for (int x = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); x <= (System.Math.Sqrt(chunkRenderSize) / 2 - 1); x++)
		{
			for (int y = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); y <= (System.Math.Sqrt(chunkRenderSize) / 2 - 1); y++)
			{
				Vector2 chunkPos = new Vector2(previousPlayerCoords.x + x, previousPlayerCoords.y + y);
				GameObject chunk = Instantiate(chunkRenderer);
				chunk.transform.parent = transform;
				chunk.name = "DS Chunk (" + chunkPos.x + ", " + chunkPos.y + ")";
				DSMeshGenerator chunkMeshGenerator = chunk.AddComponent<DSMeshGenerator>();

				// Edge data, textures and scales each follow the order bottom-left, top-left,
				// bottom-right, top-right.
				chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ,
											GetChunkInfoAsBottomLeft(chunkPos), GetChunkInfoAsTopLeft(new Vector2(chunkPos.x, chunkPos.y + 1)),
											GetChunkInfoAsBottomRight(new Vector2(chunkPos.x + 1, chunkPos.y)), GetChunkInfoAsTopRight(new Vector2(chunkPos.x + 1, chunkPos.y + 1)),
											GetTexture(chunkPos), GetTexture(new Vector2(chunkPos.x, chunkPos.y + 1)),
										    GetTexture(new Vector2(chunkPos.x + 1, chunkPos.y)), GetTexture(new Vector2(chunkPos.x + 1, chunkPos.y + 1)),
											GetTextureScale(chunkPos), GetTextureScale(new Vector2(chunkPos.x, chunkPos.y + 1)), 
											GetTextureScale(new Vector2(chunkPos.x + 1, chunkPos.y)), GetTextureScale(new Vector2(chunkPos.x + 1, chunkPos.y + 1)));
				chunkMeshGenerator.Generate();
				currentDSChunks.Add(chunkPos, chunk);
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		Vector2 currentPlayerCoords = PositionToChunkCoord(player.transform.position);

		if (previousPlayerCoords != currentPlayerCoords)
        {
			previousPlayerCoords = PositionToChunkCoord(player.transform.position);
			// Runs only on a coordinate change, so crossing a chunk border costs one rebuild and
			// standing still costs none.
			UpdateVisibleChunks();
		}

		// The indexer throws if the player's chunk is missing. Offset 0 is always inside the
		// window loops, so Start or UpdateVisibleChunks has already created that chunk.
		switch (currentTerrainChunks[currentPlayerCoords].GetComponent<TerrainMeshGenerator>().GetBiome())
        {
			case TerrainMeshGenerator.Biome.PLAINS:
				// In PLAINS all three thresholds rise, each by a step proportional to its distance
				// from 1, widening the PLAINS band. For example, speed 0.01, deltaTime 0.02 and
				// threshold 0.5 give a step of 0.0001.
				if (hillsBiomeThreshold < mountainBiomeThreshold - minBiomeValue)
				{
					hillsBiomeThreshold += biomeChangeSpeed * Time.deltaTime * (1 - hillsBiomeThreshold);
				}
				if (mountainBiomeThreshold < waterBiomeThreshold - minBiomeValue)
				{
					mountainBiomeThreshold += biomeChangeSpeed * Time.deltaTime * (1 - mountainBiomeThreshold);
				}
				if (waterBiomeThreshold < (1 - minBiomeValue))
				{
					waterBiomeThreshold += biomeChangeSpeed * Time.deltaTime * (1 - waterBiomeThreshold);
				}
				break;
			case TerrainMeshGenerator.Biome.HILLS:
				// In HILLS the hills threshold falls toward 0 while the two above it rise,
				// widening the HILLS band from both sides.
				if (hillsBiomeThreshold > minBiomeValue)
				{
					hillsBiomeThreshold -= biomeChangeSpeed * Time.deltaTime * hillsBiomeThreshold;
				}
				if (mountainBiomeThreshold < waterBiomeThreshold - minBiomeValue)
				{
					mountainBiomeThreshold += biomeChangeSpeed * Time.deltaTime * (1 - mountainBiomeThreshold);
				}
				if (waterBiomeThreshold < (1 - minBiomeValue))
				{
					waterBiomeThreshold += biomeChangeSpeed * Time.deltaTime * (1 - waterBiomeThreshold);
				}
				break;
			case TerrainMeshGenerator.Biome.MOUNTAIN:
				// In MOUNTAIN the lower two thresholds fall and water rises, widening the MOUNTAIN
				// band.
				if (hillsBiomeThreshold > minBiomeValue)
				{
					hillsBiomeThreshold -= biomeChangeSpeed * Time.deltaTime * hillsBiomeThreshold;
				}
				if (mountainBiomeThreshold > hillsBiomeThreshold + minBiomeValue)
				{
					mountainBiomeThreshold -= biomeChangeSpeed * Time.deltaTime * mountainBiomeThreshold;
				}
				if (waterBiomeThreshold < (1 - minBiomeValue))
				{
					waterBiomeThreshold += biomeChangeSpeed * Time.deltaTime * (1 - waterBiomeThreshold);
				}
				break;
			case TerrainMeshGenerator.Biome.WATER:
				// In WATER all three fall, each stopping once it is within minBiomeValue of the
				// one below, which widens the WATER band.
				if (hillsBiomeThreshold > minBiomeValue)
				{
					hillsBiomeThreshold -= biomeChangeSpeed * Time.deltaTime * hillsBiomeThreshold;
				}
				if (mountainBiomeThreshold > hillsBiomeThreshold + minBiomeValue)
				{
					mountainBiomeThreshold -= biomeChangeSpeed * Time.deltaTime * mountainBiomeThreshold;
				}
				if (waterBiomeThreshold > mountainBiomeThreshold + minBiomeValue)
				{
					waterBiomeThreshold -= biomeChangeSpeed * Time.deltaTime * waterBiomeThreshold;
				}
				break;
		}
	}
	/// <summary>
	/// Hides every known chunk, then reactivates or creates those inside the window around
	/// previousPlayerCoords, using the same bounds and order as Start.
	/// </summary>
	private void UpdateVisibleChunks()
    {
		// Hiding everything first means chunks that left the window stay inactive; nothing is
		// destroyed here.
		foreach(Vector2 position in currentTerrainChunks.Keys)
        {
			currentTerrainChunks[position].SetActive(false);
        }
		foreach (Vector2 position in currentHSChunks.Keys)
		{
			currentHSChunks[position].SetActive(false);
		}
		foreach (Vector2 position in currentVSChunks.Keys)
		{
			currentVSChunks[position].SetActive(false);
		}
		foreach (Vector2 position in currentDSChunks.Keys)
		{
			currentDSChunks[position].SetActive(false);
		}

		for (int x = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); x <= System.Math.Sqrt(chunkRenderSize) / 2; x++)
		{
			for (int y = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); y <= System.Math.Sqrt(chunkRenderSize) / 2; y++)
			{
				Vector2 chunkPos = new Vector2(previousPlayerCoords.x + x, previousPlayerCoords.y + y);
				// A cached chunk keeps the biome it got at creation, even if the thresholds have
				// moved since.
				if (currentTerrainChunks.ContainsKey(chunkPos))
				{
					currentTerrainChunks[chunkPos].SetActive(true);
				}
				else
				{
					GameObject chunk = Instantiate(chunkRenderer);
					chunk.transform.parent = transform;
					chunk.name = "Terrain Chunk (" + chunkPos.x + ", " + chunkPos.y + ")";
					TerrainMeshGenerator chunkMeshGenerator = chunk.AddComponent<TerrainMeshGenerator>();

					float biome = Mathf.PerlinNoise(chunkPos.x / biomeScale, chunkPos.y / biomeScale);

					if (biome < hillsBiomeThreshold)
					{
						chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ, TerrainMeshGenerator.Biome.PLAINS);
					}
					else if (biome < mountainBiomeThreshold)
					{
						chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ, TerrainMeshGenerator.Biome.HILLS);
					}
					else if (biome < waterBiomeThreshold)
					{
						chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ, TerrainMeshGenerator.Biome.MOUNTAIN);
					}
					else
					{
						chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ, TerrainMeshGenerator.Biome.WATER);
					}
					chunkMeshGenerator.Generate();
					currentTerrainChunks.Add(chunkPos, chunk);
				}
			}
		}


		// Terrain for the whole window is finished above, so these neighbour lookups find every
		// chunk they need.
		for (int x = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); x <= (System.Math.Sqrt(chunkRenderSize) / 2 - 1); x++)
		{
			for (int y = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); y <= System.Math.Sqrt(chunkRenderSize) / 2; y++)
			{
				Vector2 chunkPos = new Vector2(previousPlayerCoords.x + x, previousPlayerCoords.y + y);
				// A reused mesh keeps the neighbour data it was built with.
				if (currentHSChunks.ContainsKey(chunkPos))
				{
					currentHSChunks[chunkPos].SetActive(true);
				}
				else
				{
					GameObject chunk = Instantiate(chunkRenderer);
					chunk.transform.parent = transform;
					chunk.name = "HS Chunk (" + chunkPos.x + ", " + chunkPos.y + ")";
					HSMeshGenerator chunkMeshGenerator = chunk.AddComponent<HSMeshGenerator>();

					chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ,
											GetChunkInfoAsLeft(chunkPos), GetChunkInfoAsRight(new Vector2(chunkPos.x + 1, chunkPos.y)),
											GetTexture(chunkPos), GetTexture(new Vector2(chunkPos.x + 1, chunkPos.y)),
											GetTextureScale(chunkPos), GetTextureScale(new Vector2(chunkPos.x + 1, chunkPos.y)));
					chunkMeshGenerator.Generate();
					currentHSChunks.Add(chunkPos, chunk);
				}
			}
		}


		for (int x = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); x <= System.Math.Sqrt(chunkRenderSize) / 2; x++)
		{
			for (int y = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); y <= (System.Math.Sqrt(chunkRenderSize) / 2 - 1); y++)
			{
				Vector2 chunkPos = new Vector2(previousPlayerCoords.x + x, previousPlayerCoords.y + y);
				if (currentVSChunks.ContainsKey(chunkPos))
				{
					currentVSChunks[chunkPos].SetActive(true);
				}
				else
				{
					GameObject chunk = Instantiate(chunkRenderer);
					chunk.transform.parent = transform;
					chunk.name = "VS Chunk (" + chunkPos.x + ", " + chunkPos.y + ")";
					VSMeshGenerator chunkMeshGenerator = chunk.AddComponent<VSMeshGenerator>();

					chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ,
											GetChunkInfoAsBottom(chunkPos), GetChunkInfoAsTop(new Vector2(chunkPos.x, chunkPos.y + 1)),
											GetTexture(chunkPos), GetTexture(new Vector2(chunkPos.x, chunkPos.y + 1)),
											GetTextureScale(chunkPos), GetTextureScale(new Vector2(chunkPos.x, chunkPos.y + 1)));
					chunkMeshGenerator.Generate();
					currentVSChunks.Add(chunkPos, chunk);
				}
			}
		}

		for (int x = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); x <= (System.Math.Sqrt(chunkRenderSize) / 2 - 1); x++)
		{
			for (int y = -(int)(System.Math.Sqrt(chunkRenderSize) / 2); y <= (System.Math.Sqrt(chunkRenderSize) / 2 - 1); y++)
			{
				Vector2 chunkPos = new Vector2(previousPlayerCoords.x + x, previousPlayerCoords.y + y);
				if (currentDSChunks.ContainsKey(chunkPos))
				{
					currentDSChunks[chunkPos].SetActive(true);
				}
				else
				{
					GameObject chunk = Instantiate(chunkRenderer);
					chunk.transform.parent = transform;
					chunk.name = "DS Chunk (" + chunkPos.x + ", " + chunkPos.y + ")";
					DSMeshGenerator chunkMeshGenerator = chunk.AddComponent<DSMeshGenerator>();

					chunkMeshGenerator.SetData(chunkSize, chunkPos, sewSizeX, sewSizeZ,
												GetChunkInfoAsBottomLeft(chunkPos), GetChunkInfoAsTopLeft(new Vector2(chunkPos.x, chunkPos.y + 1)),
												GetChunkInfoAsBottomRight(new Vector2(chunkPos.x + 1, chunkPos.y)), GetChunkInfoAsTopRight(new Vector2(chunkPos.x + 1, chunkPos.y + 1)),
												GetTexture(chunkPos), GetTexture(new Vector2(chunkPos.x, chunkPos.y + 1)),
												GetTexture(new Vector2(chunkPos.x + 1, chunkPos.y)), GetTexture(new Vector2(chunkPos.x + 1, chunkPos.y + 1)),
												GetTextureScale(chunkPos), GetTextureScale(new Vector2(chunkPos.x, chunkPos.y + 1)),
												GetTextureScale(new Vector2(chunkPos.x + 1, chunkPos.y)), GetTextureScale(new Vector2(chunkPos.x + 1, chunkPos.y + 1)));
					chunkMeshGenerator.Generate();
					currentDSChunks.Add(chunkPos, chunk);
				}
			}
		}
	}

	/// <summary>
	/// Converts world x and z to chunk coordinates with a stride of chunkSize + sewSize - 2,
	/// centring chunk 0 on the origin. With chunkSize 32 and sewSizeX 1, the stride is 31 and
	/// sewSizeX / 2 is 0. Then x 15 gives (15 + 15) / 31 = 0, and x 16 gives 31 / 31 = 1.
	/// </summary>
	private Vector2 PositionToChunkCoord(Vector3 pos)
    {
		Vector2 position = new Vector2();

		if (pos.x >= -chunkSize / 2 + 1 - sewSizeX / 2)
		{
			position.x = ((int)pos.x + chunkSize / 2 - 1 + sewSizeX / 2) / (chunkSize + sewSizeX - 2);
		}
		else
		{
			// Integer division truncates toward zero, so negative positions subtract the
			// half-chunk instead of adding it. x -16 gives (-16 - 15) / 31 = -1, and x -47 gives
			// -62 / 31 = -2, so chunk -1 covers -46..-16.
			position.x = ((int)pos.x - chunkSize / 2 + 1 - sewSizeX / 2) / (chunkSize + sewSizeX - 2);
		}

		// Same rule on z, stored in the vector's y.
		if (pos.z >= -chunkSize / 2 + 1 - sewSizeZ / 2)
		{
			position.y = ((int)pos.z + chunkSize / 2 - 1 + sewSizeZ / 2) / (chunkSize + sewSizeZ - 2);
		}
		else
		{
			position.y = ((int)pos.z - chunkSize / 2 + 1 - sewSizeZ / 2) / (chunkSize + sewSizeZ - 2);
		}

		return position;
	}

	/// <summary>
	/// Returns edge data only from an existing terrain chunk. A missing chunk logs the coordinate
	/// and a message, then returns null, which callers pass straight into SetData.
	/// </summary>
	public float[] GetChunkInfoAsLeft(Vector2 chunkPos)
    {
		if (currentTerrainChunks.ContainsKey(chunkPos))
        {
			return currentTerrainChunks[chunkPos].GetComponent<TerrainMeshGenerator>().GetChunksInfoAsLeft();
		}
		else
        {
			Debug.LogError(chunkPos);
			Debug.LogError("Chunk not found");
			return null;
        }
    }
	public Texture GetTexture(Vector2 chunkPos)
    {
		if(currentTerrainChunks.ContainsKey(chunkPos))
        {
			return currentTerrainChunks[chunkPos].GetComponent<TerrainMeshGenerator>().GetTexture();
		}
        else
        {
			Debug.LogError(chunkPos);
			Debug.LogError("Chunk not found");
			return null;
		}
    }
	/// <summary>
	/// Returns 0 rather than null when the chunk is missing.
	/// </summary>
	public float GetTextureScale(Vector2 chunkPos)
    {
		if (currentTerrainChunks.ContainsKey(chunkPos))
		{
			return currentTerrainChunks[chunkPos].GetComponent<TerrainMeshGenerator>().GetTextureScale();
		}
		else
		{
			Debug.LogError(chunkPos);
			Debug.LogError("Chunk not found");
			return 0;
		}
	}
	public float[] GetChunkInfoAsRight(Vector2 chunkPos)
	{
		if (currentTerrainChunks.ContainsKey(chunkPos))
		{
			return currentTerrainChunks[chunkPos].GetComponent<TerrainMeshGenerator>().GetChunksInfoAsRight();
		}
		else
		{
			Debug.LogError(chunkPos);
			Debug.LogError("Chunk not found");
			return null;
		}
	}
	public float[] GetChunkInfoAsBottom(Vector2 chunkPos)
	{
		if (currentTerrainChunks.ContainsKey(chunkPos))
		{
			return currentTerrainChunks[chunkPos].GetComponent<TerrainMeshGenerator>().GetChunksInfoAsBottom();
		}
		else 
		{
			Debug.LogError(chunkPos);
			Debug.LogError("Chunk not found");
			return null;
		}
	}
	public float[] GetChunkInfoAsTop(Vector2 chunkPos)
	{
		if (currentTerrainChunks.ContainsKey(chunkPos))
		{
			return currentTerrainChunks[chunkPos].GetComponent<TerrainMeshGenerator>().GetChunksInfoAsTop();
		}
		else
        {
			Debug.LogError(chunkPos);
			Debug.LogError("Chunk not found");
			return null;
        }
	}
	/// <summary>
	/// Same lookup pattern as the edge getters, used when building DS meshes.
	/// </summary>
	public float[] GetChunkInfoAsBottomLeft(Vector2 position)
    {
		if(currentTerrainChunks.ContainsKey(position))
        {
			return currentTerrainChunks[position].GetComponent<TerrainMeshGenerator>().GetChunksInfoAsBottomLeft();
		}
        else
        {
			Debug.LogError(position);
			Debug.LogError("Chunk Not Found");
			return null;
        }
    }
	public float[] GetChunkInfoAsTopLeft(Vector2 position)
	{
		if (currentTerrainChunks.ContainsKey(position))
		{
			return currentTerrainChunks[position].GetComponent<TerrainMeshGenerator>().GetChunksInfoAsTopLeft();
		}
		else
		{
			Debug.LogError(position);
			Debug.LogError("Chunk Not Found");
			return null;
		}
	}
	public float[] GetChunkInfoAsBottomRight(Vector2 position)
	{
		if (currentTerrainChunks.ContainsKey(position))
		{
			return currentTerrainChunks[position].GetComponent<TerrainMeshGenerator>().GetChunksInfoAsBottomRight();
		}
		else
		{
			Debug.LogError(position);
			Debug.LogError("Chunk Not Found");
			return null;
		}
	}
	public float[] GetChunkInfoAsTopRight(Vector2 position)
	{
		if (currentTerrainChunks.ContainsKey(position))
		{
			return currentTerrainChunks[position].GetComponent<TerrainMeshGenerator>().GetChunksInfoAsTopRight();
		}
		else
		{
			Debug.LogError(position);
			Debug.LogError("Chunk Not Found");
			return null;
		}
	}
}
