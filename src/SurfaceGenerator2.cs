/*
 * Builds a square grid of terrain chunk meshes around the player, plus seam strips and corner
 * patches that blend neighbouring chunks, using one parallel job over native arrays. Start and
 * UpdateVisibleChunks pick a biome per chunk from Perlin noise and fill per-chunk noise parameter
 * arrays. They then run TerrainMeshGeneratorJob to completion, and its packed vertex and triangle
 * buffers are sliced into meshes on pre-made child objects. Update watches the player's chunk
 * coordinate and, once waitingforJob is raised, rebuilds every child mesh and disposes the native
 * arrays. Child order matters: terrain chunks come first, then horizontal seams, vertical seams
 * and corner patches, and the mesh loops index meshRenderers by that order.
 */
using System.Collections.Generic;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

public class SurfaceGenerator2 : MonoBehaviour
{
    public string seed = "seed";
    /// <summary>
    /// Vertices per side of each terrain chunk. Chunks are spaced chunkSize + sewSize - 2 units
    /// apart, so with the defaults (32, sew width 1) each chunk spans 31 units and shares its edge
    /// column with its neighbour.
    /// </summary>
    public int chunkSize = 32;
    /// <summary>
    /// Number of terrain chunks, laid out as a sqrt by sqrt grid centred on the player. The
    /// centring loops fill exactly this many entries only when it is an odd perfect square such as
    /// 9 or 25.
    /// </summary>
    public int chunkRenderSize = 9;
    /// <summary>
    /// Vertex width of the strips that join chunks along x (sewSizeZ does the same along z). A
    /// width of 1 makes the strip a single shared edge line with no triangles, since its triangle
    /// array has sewSize - 1 rows.
    /// </summary>
    public int sewSizeX = 1;
    public int sewSizeZ = 1;
    public PlayerControls player;
    public GameObject chunkRenderer;
    public bool useRandomSeed = false;
    public bool randomParams = false;

    /// <summary>
    /// Divides chunk coordinates before the biome noise is sampled, so larger values make each
    /// biome region span more chunks.
    /// </summary>
    public float biomeScale = 1;
    /// <summary>
    /// Biome noise below hillsThreshold gives code 2, below mountainsThreshold code 1, and anything
    /// else code 0. The mesh loops map these codes to plainsMat, hillsMat and mountainMat.
    /// </summary>
    [Range(0, 1)]
    public float hillsThreshold = .3f;
    [Range(0, 1)]
    public float mountainsThreshold = .6f;
    public Material mountainMat;
    public Material hillsMat;
    public Material plainsMat;
    /// <summary>
    /// Chunk lookup used by the chunk-info and texture getters, keyed by chunk coordinate. An
    /// unknown key makes them log an error and return null or 0.
    /// </summary>
    private Dictionary<Vector2, GameObject> currentTerrainChunks = new Dictionary<Vector2, GameObject>();


    /// <summary>
    /// Side length of the chunk grid, the integer square root of chunkRenderSize. For 9 it is 3,
    /// giving 3 * 2 = 6 seams along each axis and 2 * 2 = 4 corner patches.
    /// </summary>
    int sqrt;
    /// <summary>
    /// Raised by UpdateVisibleChunks once its job outputs are ready. Update consumes it to rebuild
    /// meshes and dispose the native arrays, then clears it.
    /// </summary>
    bool waitingforJob = false;
    /// <summary>
    /// Chunk coordinate the current meshes were built around; Update compares against it to detect
    /// that the player entered another chunk.
    /// </summary>
    Vector2 previousPlayerCoords;
    /// <summary>
    /// Renderers of the instantiated children in creation order: terrain chunks, horizontal seams,
    /// vertical seams, corner patches. The index arithmetic assumes one MeshRenderer per child and
    /// none on this object itself.
    /// </summary>
    MeshRenderer[] meshRenderers;

    float startTime;
    /// <summary>
    /// Per-chunk job inputs, indexed by chunkIndex = x offset * sqrt + z offset, as the centring
    /// loops fill them.
    /// </summary>
    NativeArray<Vector2> positions;
    NativeArray<float> noiseScales;
    NativeArray<float> noiseVerticalScales;
    NativeArray<float> persistances;
    NativeArray<float> lacunarities;
    NativeArray<float> heightOffsets;
    NativeArray<int> octaves;
    NativeArray<int> biomes;
    /// <summary>
    /// Each triangle buffer holds the index list for one chunk of its kind, because every chunk of
    /// that kind has the same grid topology. Only the job iterations of the first chunk or seam
    /// write them.
    /// </summary>
    NativeArray<int> terrainTriangles;
    NativeArray<int> hsTriangles;
    NativeArray<int> vsTriangles;
    NativeArray<int> dsTriangles;
    /// <summary>
    /// Chunks of one kind are packed back to back, so chunk k's vertices start at k times the
    /// per-chunk vertex count; the mesh loops slice the buffers that way.
    /// </summary>
    NativeArray<Vector3> terrainVertices;
    NativeArray<Vector3> hsVertices;
    NativeArray<Vector3> vsVertices;
    NativeArray<Vector3> dsVertices;
    /// <summary>
    /// Handle that Update checks before rebuilding. Start assigns this field; UpdateVisibleChunks
    /// waits on its own local handle instead.
    /// </summary>
    JobHandle tMGJHandle;

    // Start is called before the first frame update
    void Start()
    {
        startTime = Time.realtimeSinceStartup;
        // Truncated integer square root, used as the grid side everywhere below.
        sqrt = (int)System.Math.Sqrt(chunkRenderSize);

        //Initializing arrays

        positions = new NativeArray<Vector2>(chunkRenderSize, Allocator.Persistent);
        // Persistent allocations outlive the frame and must be disposed explicitly; Update
        // disposes them after copying the job output into meshes.
        noiseScales = new NativeArray<float>(chunkRenderSize, Allocator.Persistent);
        noiseVerticalScales = new NativeArray<float>(chunkRenderSize, Allocator.Persistent);

        octaves = new NativeArray<int>(chunkRenderSize, Allocator.Persistent);
        persistances = new NativeArray<float>(chunkRenderSize, Allocator.Persistent);
        lacunarities = new NativeArray<float>(chunkRenderSize, Allocator.Persistent);

        heightOffsets = new NativeArray<float>(chunkRenderSize, Allocator.Persistent);

        biomes = new NativeArray<int>(chunkRenderSize, Allocator.Persistent);

        // One chunkSize by chunkSize vertex grid per terrain chunk; 32 and 9 give 32 * 32 * 9 =
        // 9216 vertices.
        terrainVertices = new NativeArray<Vector3>(chunkSize * chunkSize * chunkRenderSize, Allocator.Persistent);

        // Horizontal seams sit between x-neighbours: sqrt columns by sqrt - 1 gaps, each chunkSize
        // by sewSizeX vertices. Vertical seams mirror this with sewSizeZ, and corner patches fill
        // the (sqrt - 1) squared gaps where four chunks meet.
        hsVertices = new NativeArray<Vector3>(chunkSize *sewSizeX* sqrt * (sqrt - 1), Allocator.Persistent);
        vsVertices = new NativeArray<Vector3>(chunkSize* sewSizeZ* sqrt * (sqrt - 1), Allocator.Persistent);
        dsVertices = new NativeArray<Vector3>(sewSizeX * sewSizeZ * (sqrt - 1) * (sqrt - 1), Allocator.Persistent);

        // (chunkSize - 1) squared quads, each two triangles of three indices; 32 gives 31 * 31 * 6
        // = 5766 indices.
        terrainTriangles = new NativeArray<int>((chunkSize - 1) * (chunkSize - 1) * 6, Allocator.Persistent);
        hsTriangles = new NativeArray<int>((chunkSize - 1) * (sewSizeX - 1) * 6, Allocator.Persistent);
        vsTriangles = new NativeArray<int>((chunkSize - 1) * (sewSizeZ - 1) * 6, Allocator.Persistent);
        dsTriangles = new NativeArray<int>((sewSizeX - 1) * (sewSizeZ - 1) * 6, Allocator.Persistent);



        previousPlayerCoords = PositionToChunkCoord(player.transform.position);

        // Total child count is the terrain chunks, two sets of sqrt * (sqrt - 1) seams and (sqrt -
        // 1) squared corners. Nine chunks give 9 + 6 + 6 + 4 = 25 children, and the name ranges
        // follow the same order later used to pick slices.
        for (int i = 0; i < chunkRenderSize + sqrt * (sqrt - 1) + sqrt * (sqrt - 1) + (sqrt - 1) * (sqrt - 1); i++)
        {
            GameObject chunkObj = Instantiate(chunkRenderer);
            chunkObj.transform.parent = transform;
            if (i < chunkRenderSize)
            {
                chunkObj.name = "Terrain Chunk " + i;
            }
            else if (i < chunkRenderSize + sqrt * (sqrt - 1))
            {
                chunkObj.name = "HS Chunk " + (i - chunkRenderSize);
            }
            else if (i < chunkRenderSize + sqrt * (sqrt - 1) + sqrt * (sqrt - 1))
            {
                chunkObj.name = "VS Chunk " + (i - (chunkRenderSize + sqrt * (sqrt - 1)));
            }
            else
            {
                chunkObj.name = "DS Chunk " + (i - (chunkRenderSize + sqrt * (sqrt - 1) + sqrt * (sqrt - 1)));
            }
        }
        // Collected after all children exist, so the array positions match creation order.
        meshRenderers = GetComponentsInChildren<MeshRenderer>();

        int index = 0;
        // Offsets run from -sqrt/2 to sqrt/2 with z innermost, so index = (i + sqrt/2) * sqrt + (j
        // + sqrt/2). For sqrt 3 the player's own chunk lands at index 4, the middle of the grid.
        for (int i = -sqrt / 2; i <= sqrt / 2; i++)
        {
            for (int j = -sqrt / 2; j <= sqrt / 2; j++)
            {
                positions[index] = new Vector2(previousPlayerCoords.x + i, previousPlayerCoords.y + j);

                // Samples Perlin noise at the chunk coordinate shifted by 20 in x and divided by
                // biomeScale. The result, roughly 0 to 1, is compared against the thresholds.
                float biome = Mathf.PerlinNoise((positions[index].x + 20) / biomeScale, (positions[index].y) / biomeScale);

                if (biome < hillsThreshold)
                {
                    // Flat biome: a persistence of 0 zeroes the vertical scale after the first
                    // octave, so only one octave contributes and heights stay within about plus or
                    // minus 5 of a zero offset.
                    noiseScales[index] = 100;
                    noiseVerticalScales[index] = 5;
                    octaves[index] = 3;
                    persistances[index] = 0;
                    lacunarities[index] = 1;
                    heightOffsets[index] = 0;
                    biomes[index] = 2;
                }
                else if (biome < mountainsThreshold)
                {
                    // Hills: a persistence just above 2 roughly doubles each octave's vertical
                    // scale (100, about 200, about 400), and a lacunarity near 2 doubles the
                    // sampling frequency. The three varied values all read the same low-frequency
                    // noise sample, so they rise and fall together across the world.
                    noiseScales[index] = 400;
                    noiseVerticalScales[index] = 100;
                    octaves[index] = 3;
                    persistances[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * .05f + 2;
                    lacunarities[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * .05f + 2;
                    heightOffsets[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * 10 + 40;
                    biomes[index] = 1;
                }
                else
                {
                    // Mountains: five octaves whose vertical scale starts at about 250 to 300 and
                    // shrinks by a factor of 0.3 to 0.4 per octave. Frequency grows 2.5 to 3.1
                    // times per octave, on top of a 300 to 340 height offset.
                    noiseScales[index] = 400;
                    noiseVerticalScales[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * 50 + 250;
                    octaves[index] = 5;
                    persistances[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * .1f + .3f;
                    lacunarities[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * .6f + 2.5f;
                    heightOffsets[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * 40 + 300;
                    biomes[index] = 0;
                }

                index++;
            }
        }

        // Hands the job the sizes and native array handles; it reads parameters by chunkIndex and
        // writes every vertex and triangle buffer.
        TerrainMeshGeneratorJob tMGJ = new TerrainMeshGeneratorJob
        {
            chunkSize = chunkSize,
            sewSizeX = sewSizeX,
            sewSizeZ = sewSizeZ,
            sqrt = sqrt,
            positions = positions,
            noiseScales = noiseScales,
            verticalNoiseScales = noiseVerticalScales,
            octaves = octaves,
            persistances = persistances,
            lacunarities = lacunarities,
            heightOffsets = heightOffsets,
            terrainVertices = terrainVertices,
            hsVertices = hsVertices,
            vsVertices = vsVertices,
            dsVertices = dsVertices,
            terrainTriangles = terrainTriangles,
            hsTriangles = hsTriangles,
            vsTriangles = vsTriangles,
            dsTriangles = dsTriangles
        };
        // Runs one iteration per terrain vertex, batched one chunk at a time. Seam and corner
        // vertices come from the lower-numbered iterations of the same job, so their counts must
        // not exceed this range.
        tMGJHandle = tMGJ.Schedule(chunkSize * chunkSize * chunkRenderSize, chunkSize * chunkSize);

        // Blocks until the job finishes, so the buffers can be read on the main thread below.
        tMGJHandle.Complete();


        // Builds each child mesh in creation order from its slice of the packed vertex buffer plus
        // the shared triangle buffer for its kind.
        for (int meshIndex = 0; meshIndex < chunkRenderSize + sqrt * (sqrt - 1) + sqrt * (sqrt - 1) + (sqrt - 1) * (sqrt - 1); meshIndex++)
        {
            if (meshIndex < chunkRenderSize)
            {
                Mesh mesh = new Mesh();
                // Terrain chunk k reads chunkSize squared vertices starting at k * chunkSize
                // squared; with 32, chunk 2 starts at 2048.
                NativeSlice<Vector3> tSlice = new NativeSlice<Vector3>(terrainVertices, meshIndex * chunkSize * chunkSize, chunkSize * chunkSize);
                mesh.vertices = tSlice.ToArray();
                mesh.triangles = terrainTriangles.ToArray();
                mesh.RecalculateNormals();
                meshRenderers[meshIndex].GetComponent<MeshFilter>().mesh = mesh;
                // The biome code picks the material: 0 mountains, 1 hills, anything else plains.
                if(biomes[meshIndex] == 0)
                {
                    meshRenderers[meshIndex].material = mountainMat;
                }
                else if(biomes[meshIndex] == 1)
                {
                    meshRenderers[meshIndex].material = hillsMat;
                }
                else
                {
                    meshRenderers[meshIndex].material = plainsMat;
                }
            }
            else if (meshIndex < chunkRenderSize + sqrt * (sqrt - 1))
            {
                Mesh mesh = new Mesh();
                // Seam number meshIndex - chunkRenderSize equals the job's chunkIndex for
                // horizontal seams, so seam k joins terrain chunk k to chunk k + sqrt.
                NativeSlice<Vector3> hSlice = new NativeSlice<Vector3>(hsVertices, (meshIndex - chunkRenderSize) * chunkSize * sewSizeX, chunkSize * sewSizeX);
                mesh.vertices = hSlice.ToArray();
                mesh.triangles = hsTriangles.ToArray();
                mesh.RecalculateNormals();
                meshRenderers[meshIndex].GetComponent<MeshFilter>().mesh = mesh;
            }
            else if (meshIndex < chunkRenderSize + sqrt * (sqrt - 1) + sqrt * (sqrt - 1))
            {
                Mesh mesh = new Mesh();
                // Vertical seam m is the m-th seam in the job's own numbering, which skips the
                // last chunk of each x-row.
                NativeSlice<Vector3> vSlice = new NativeSlice<Vector3>(vsVertices, (meshIndex - (chunkRenderSize + sqrt * (sqrt - 1))) * chunkSize * sewSizeZ, chunkSize * sewSizeZ);
                mesh.vertices = vSlice.ToArray();
                mesh.triangles = vsTriangles.ToArray();
                mesh.RecalculateNormals();
                meshRenderers[meshIndex].GetComponent<MeshFilter>().mesh = mesh;
            }
            else
            {
                Mesh mesh = new Mesh();
                // Corner patch slices are sewSizeX * sewSizeZ vertices each. With both widths 1,
                // each patch is a single vertex with an empty triangle list.
                NativeSlice<Vector3> dSlice = new NativeSlice<Vector3>(dsVertices, (meshIndex - (chunkRenderSize + sqrt * (sqrt - 1) + sqrt * (sqrt - 1))) * sewSizeX * sewSizeZ, sewSizeX * sewSizeZ);
                mesh.vertices = dSlice.ToArray();
                mesh.triangles = dsTriangles.ToArray();
                mesh.RecalculateNormals();
                meshRenderers[meshIndex].GetComponent<MeshFilter>().mesh = mesh;
            }



        }
        Debug.Log("" + (Time.realtimeSinceStartup - startTime) + "ms");

        // Logs the first vertex of the first terrain chunk and of the first horizontal seam.
        PrintVerticesHS0();
    }

    // Update is called once per frame
    void Update()
    {
        float updateStartTime = Time.realtimeSinceStartup;
        // Maps the player position to the same chunk grid the job uses.
        Vector2 playerChunkCoord = PositionToChunkCoord(player.transform.position);

        if (previousPlayerCoords != playerChunkCoord) //Check if player has passed to different chunk
        {
            // Regeneration runs before the rebuild check below, so the new meshes are applied in
            // the same frame the player crosses a chunk boundary.
            previousPlayerCoords = PositionToChunkCoord(player.transform.position);
            UpdateVisibleChunks();
        }

        // Proceeds only after UpdateVisibleChunks has raised waitingforJob. The handle field is
        // already complete at that point, since Start waited on it.
        if (tMGJHandle.IsCompleted && waitingforJob)
        {
            //Setting meshes for each chunk
            for (int index = 0; index < chunkRenderSize + sqrt * (sqrt - 1) + sqrt * (sqrt - 1) + (sqrt - 1) * (sqrt - 1); index++)
            {
                // Destroys this child's previous mesh before a new one replaces it, so repeated
                // rebuilds do not pile up mesh objects.
                Destroy(meshRenderers[index].GetComponent<MeshFilter>().sharedMesh);
                if (index < chunkRenderSize)
                {
                    Mesh mesh = new Mesh();
                    // Uses the same slicing as Start: each child takes its fixed-length slice of
                    // the packed buffer.
                    NativeSlice<Vector3> tSlice = new NativeSlice<Vector3>(terrainVertices, index * chunkSize * chunkSize, chunkSize * chunkSize);
                    mesh.vertices = tSlice.ToArray();
                    mesh.triangles = terrainTriangles.ToArray();
                    mesh.RecalculateNormals();
                    meshRenderers[index].GetComponent<MeshFilter>().mesh = mesh;
                    if (biomes[index] == 0)
                    {
                        meshRenderers[index].material = mountainMat;
                    }
                    else if (biomes[index] == 1)
                    {
                        meshRenderers[index].material = hillsMat;
                    }
                    else
                    {
                        meshRenderers[index].material = plainsMat;
                    }
                }
                else if (index < chunkRenderSize + sqrt * (sqrt - 1))
                {
                    Mesh mesh = new Mesh();
                    NativeSlice<Vector3> hSlice = new NativeSlice<Vector3>(hsVertices, (index - chunkRenderSize) * chunkSize * sewSizeX, chunkSize * sewSizeX);
                    mesh.vertices = hSlice.ToArray();
                    mesh.triangles = hsTriangles.ToArray();
                    mesh.RecalculateNormals();
                    meshRenderers[index].GetComponent<MeshFilter>().mesh = mesh;
                }
                else if (index < chunkRenderSize + sqrt * (sqrt - 1) + sqrt * (sqrt - 1))
                {
                    Mesh mesh = new Mesh();
                    NativeSlice<Vector3> vSlice = new NativeSlice<Vector3>(vsVertices, (index - (chunkRenderSize + sqrt * (sqrt - 1))) * chunkSize * sewSizeZ, chunkSize * sewSizeZ);
                    mesh.vertices = vSlice.ToArray();
                    mesh.triangles = vsTriangles.ToArray();
                    mesh.RecalculateNormals();
                    meshRenderers[index].GetComponent<MeshFilter>().mesh = mesh;
                }
                else
                {
                    Mesh mesh = new Mesh();
                    NativeSlice<Vector3> dSlice = new NativeSlice<Vector3>(dsVertices, (index - (chunkRenderSize + sqrt * (sqrt - 1) + sqrt * (sqrt - 1))) * sewSizeX * sewSizeZ, sewSizeX * sewSizeZ);
                    mesh.vertices = dSlice.ToArray();
                    mesh.triangles = dsTriangles.ToArray();
                    mesh.RecalculateNormals();
                    meshRenderers[index].GetComponent<MeshFilter>().mesh = mesh;
                }


            }

            // Every native array allocated by UpdateVisibleChunks is disposed once its contents
            // are copied into managed meshes; the next chunk change allocates fresh ones.
            noiseScales.Dispose();
            noiseVerticalScales.Dispose();
            octaves.Dispose();
            persistances.Dispose();
            lacunarities.Dispose();
            heightOffsets.Dispose();
            terrainVertices.Dispose();
            hsVertices.Dispose();
            vsVertices.Dispose();
            dsVertices.Dispose();
            terrainTriangles.Dispose();
            hsTriangles.Dispose();
            vsTriangles.Dispose();
            dsTriangles.Dispose();
            biomes.Dispose();
            positions.Dispose();
            // Cleared so the rebuild runs once per regeneration.
            waitingforJob = false;
            Debug.Log("" + (Time.realtimeSinceStartup - updateStartTime) + "ms");
        }
    }

    /// <summary>
    /// Reallocates all job inputs and outputs and recentres the chunk grid on the player's current
    /// chunk. It then picks biomes and parameters exactly as Start does and runs the job to
    /// completion. The mesh rebuild and disposal are left to Update, which starts when
    /// waitingforJob is raised.
    /// </summary>
    void UpdateVisibleChunks()
    {
        startTime = Time.realtimeSinceStartup;
        // A local grid side that shadows the field with the same value.
        int sqrt = (int)System.Math.Sqrt(chunkRenderSize);

        //Initializing cache

        positions = new NativeArray<Vector2>(chunkRenderSize, Allocator.Persistent);
        noiseScales = new NativeArray<float>(chunkRenderSize, Allocator.Persistent);
        noiseVerticalScales = new NativeArray<float>(chunkRenderSize, Allocator.Persistent);

        octaves = new NativeArray<int>(chunkRenderSize, Allocator.Persistent);
        persistances = new NativeArray<float>(chunkRenderSize, Allocator.Persistent);
        lacunarities = new NativeArray<float>(chunkRenderSize, Allocator.Persistent);

        heightOffsets = new NativeArray<float>(chunkRenderSize, Allocator.Persistent);

        biomes = new NativeArray<int>(chunkRenderSize, Allocator.Persistent);

        terrainVertices = new NativeArray<Vector3>(chunkSize * chunkSize * chunkRenderSize, Allocator.Persistent);

        hsVertices = new NativeArray<Vector3>(chunkSize * sewSizeX * sqrt * (sqrt - 1), Allocator.Persistent);
        vsVertices = new NativeArray<Vector3>(chunkSize * sewSizeZ * sqrt * (sqrt - 1), Allocator.Persistent);
        dsVertices = new NativeArray<Vector3>(sewSizeX * sewSizeZ * (sqrt - 1) * (sqrt - 1), Allocator.Persistent);

        terrainTriangles = new NativeArray<int>((chunkSize - 1) * (chunkSize - 1) * 6, Allocator.Persistent);
        hsTriangles = new NativeArray<int>((chunkSize - 1) * (sewSizeX - 1) * 6, Allocator.Persistent);
        vsTriangles = new NativeArray<int>((chunkSize - 1) * (sewSizeZ - 1) * 6, Allocator.Persistent);
        dsTriangles = new NativeArray<int>((sewSizeX - 1) * (sewSizeZ - 1) * 6, Allocator.Persistent);

        // Recomputed here so the grid centre matches the coordinate Update has just compared.
        previousPlayerCoords = PositionToChunkCoord(player.transform.position);

        meshRenderers = GetComponentsInChildren<MeshRenderer>();

        //Initializing positions, changing index etc.

        Debug.Log(previousPlayerCoords.x + " " + previousPlayerCoords.y);

        // Same centring and biome selection as Start. Parameters depend only on the chunk
        // coordinate, so a chunk gets the same biome and shape each time it is regenerated, as
        // long as biomeScale and the thresholds stay unchanged.
        int index = 0;
        for (int i = -sqrt / 2; i <= sqrt / 2; i++)
        {
            for (int j = -sqrt / 2; j <= sqrt / 2; j++)
            {
                positions[index] = new Vector2(previousPlayerCoords.x + i, previousPlayerCoords.y + j);

                float biome = Mathf.PerlinNoise((positions[index].x + 20) / biomeScale, (positions[index].y) / biomeScale);

                if (biome < hillsThreshold)
                {
                    noiseScales[index] = 100;
                    noiseVerticalScales[index] = 5;
                    octaves[index] = 3;
                    persistances[index] = 0;
                    lacunarities[index] = 1;
                    heightOffsets[index] = 0;
                    biomes[index] = 2;
                }
                else if (biome < mountainsThreshold)
                {
                    noiseScales[index] = 400;
                    noiseVerticalScales[index] = 100;
                    octaves[index] = 3;
                    persistances[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * .05f + 2;
                    lacunarities[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * .05f + 2;
                    heightOffsets[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * 10 + 40;
                    biomes[index] = 1;
                }
                else
                {
                    noiseScales[index] = 400;
                    noiseVerticalScales[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * 50 + 250;
                    octaves[index] = 5;
                    persistances[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * .1f + .3f;
                    lacunarities[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * .6f + 2.5f;
                    heightOffsets[index] = Mathf.PerlinNoise(positions[index].x / 10000, positions[index].y / 10000) * 40 + 300;
                    biomes[index] = 0;
                }

                index++;
            }
        }


        TerrainMeshGeneratorJob tMGJ = new TerrainMeshGeneratorJob
        {
            chunkSize = chunkSize,
            sewSizeX = sewSizeX,
            sewSizeZ = sewSizeZ,
            sqrt = sqrt,
            positions = positions,
            noiseScales = noiseScales,
            verticalNoiseScales = noiseVerticalScales,
            octaves = octaves,
            persistances = persistances,
            lacunarities = lacunarities,
            heightOffsets = heightOffsets,
            terrainVertices = terrainVertices,
            hsVertices = hsVertices,
            vsVertices = vsVertices,
            dsVertices = dsVertices,
            terrainTriangles = terrainTriangles,
            hsTriangles = hsTriangles,
            vsTriangles = vsTriangles,
            dsTriangles = dsTriangles
        };

        // The batch size here is one row of chunkSize iterations rather than a whole chunk. It
        // only changes how iterations are split among workers, since each iteration writes its own
        // slots.
        JobHandle tMGJHandle = tMGJ.Schedule(chunkSize * chunkSize * chunkRenderSize, chunkSize);

        // Waits on this local handle so the buffers are complete before Update reads them.
        tMGJHandle.Complete();

        waitingforJob = true;

    }
    /// <summary>
    /// Logs vertex 0 of meshRenderers[0] and of meshRenderers[sqrt * sqrt]; when chunkRenderSize is
    /// a perfect square, the second is the first horizontal seam.
    /// </summary>
    void PrintVerticesHS0()
    {
        int sqrt = (int)System.Math.Sqrt(chunkRenderSize);

        Debug.Log(meshRenderers[0].GetComponent<MeshFilter>().mesh.vertices[0]);
        Debug.Log(meshRenderers[sqrt * sqrt].GetComponent<MeshFilter>().mesh.vertices[0]);
    }



    /// <summary>
    /// Maps a world position to chunk coordinates using the stride chunkSize + sewSize - 2, shifted
    /// by half a chunk so chunk 0 covers its centred span. The negative branch subtracts the shift,
    /// so C# truncating division still steps away from zero. With 32 and sew width 1 the stride is
    /// 31: x = 16 gives (16 + 15) / 31 = 1, x = 15 gives 0, and x = -16 gives (-16 - 15) / 31 = -1.
    /// </summary>
    Vector2 PositionToChunkCoord(Vector3 pos)
    {
        Vector2 chunkCoord = new Vector2();

        //Account for extra bits of mesh
        if (pos.x >= -chunkSize / 2 + 1 - sewSizeX / 2)
        {
            chunkCoord.x = ((int)pos.x + chunkSize / 2 - 1 + sewSizeX / 2) / (chunkSize + sewSizeX - 2);
        }
        else
        {
            // With the defaults, chunk -1 spans x from -46 to -15: -46 gives (-46 - 15) / 31 = -1,
            // and -47 gives -62 / 31 = -2.
            chunkCoord.x = ((int)pos.x - chunkSize / 2 + 1 - sewSizeX / 2) / (chunkSize + sewSizeX - 2);
        }

        if (pos.z >= -chunkSize / 2 + 1 - sewSizeZ / 2)
        {
            // Same mapping along z, using sewSizeZ for the stride; the result goes into the
            // Vector2's y.
            chunkCoord.y = ((int)pos.z + chunkSize / 2 - 1 + sewSizeZ / 2) / (chunkSize + sewSizeZ - 2);
        }
        else
        {
            chunkCoord.y = ((int)pos.z - chunkSize / 2 + 1 - sewSizeZ / 2) / (chunkSize + sewSizeZ - 2);
        }
        return chunkCoord;
    }
    /// <summary>
    /// Forwards to the TerrainMeshGenerator component on the stored chunk object. The texture and
    /// the other edge and corner getters below follow the same lookup and error path and differ
    /// only in the method they call.
    /// </summary>
    public float[] GetChunkInfoAsLeft(Vector2 chunkPos)
    {
        if (currentTerrainChunks.ContainsKey(chunkPos))
        {
            return currentTerrainChunks[chunkPos].GetComponent<TerrainMeshGenerator>().GetChunksInfoAsLeft();
        }
        else
        {
            Debug.LogError("Chunk not found");
            return null;
        }
    }
    public Texture GetTexture(Vector2 chunkPos)
    {
        if (currentTerrainChunks.ContainsKey(chunkPos))
        {
        
            return currentTerrainChunks[chunkPos].GetComponent<TerrainMeshGenerator>().GetTexture();
        }
        else
        {
            Debug.LogError("Chunk not found");
            return null;
        }
    }
    /// <summary>
    /// Returns 0 rather than null for an unknown chunk, since the result is a float.
    /// </summary>
    public float GetTextureScale(Vector2 chunkPos)
    {
        if (currentTerrainChunks.ContainsKey(chunkPos))
        {

            return currentTerrainChunks[chunkPos].GetComponent<TerrainMeshGenerator>().GetTextureScale();
        }
        else
        {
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
            Debug.LogError("Chunk not found");
            return null;
        }
    }



    public float[] GetChunkInfoAsBottomLeft(Vector2 position)
    {
        if (currentTerrainChunks.ContainsKey(position))
        {
            return currentTerrainChunks[position].GetComponent<TerrainMeshGenerator>().GetChunksInfoAsBottomLeft();
        }
        else
        {
            Debug.LogError("Chunk Not Found");
            return null;
        }
    }

    public  float[] GetChunkInfoAsTopLeft(Vector2 position)
    {
        if (currentTerrainChunks.ContainsKey(position))
        {
            return currentTerrainChunks[position].GetComponent<TerrainMeshGenerator>().GetChunksInfoAsTopLeft();
        }
        else
        {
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
            Debug.LogError("Chunk Not Found");
            return null;
        }
    }

    public  float[] GetChunkInfoAsTopRight(Vector2 position)
    {
        if (currentTerrainChunks.ContainsKey(position))
        {
            return currentTerrainChunks[position].GetComponent<TerrainMeshGenerator>().GetChunksInfoAsTopRight();
        }
        else
        {
            Debug.LogError("Chunk Not Found");
            return null;
        }
    }
    /// <summary>
    /// Draws a half-unit cube at each vertex of the first horizontal seam mesh. The null check
    /// skips drawing until Start has collected the renderers.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (meshRenderers == null)
        {
            return;
        }
        int sqrt = (int)System.Math.Sqrt(chunkRenderSize);
        for (int i = 0; i < meshRenderers[sqrt * sqrt].GetComponent<MeshFilter>().mesh.vertexCount; i++)
        {
            Gizmos.DrawCube(meshRenderers[sqrt * sqrt].GetComponent<MeshFilter>().mesh.vertices[i], Vector3.one / 2);
        }
    }

    /// <summary>
    /// Computes every vertex of every terrain chunk, seam and corner patch in one parallel pass.
    /// Each iteration index decodes to one terrain vertex and, for lower indices, also to one
    /// vertex of each seam kind. The iterations of the first chunk or seam also fill the shared
    /// triangle buffers.
    /// </summary>
    public struct TerrainMeshGeneratorJob : IJobParallelFor
    {
        [ReadOnly] public int chunkSize;
        [ReadOnly] public int sewSizeX;
        [ReadOnly] public int sewSizeZ;
        /// <summary>
        /// Grid side: chunk k's neighbour in +x is k + sqrt, and its neighbour in +z is k + 1.
        /// </summary>
        [ReadOnly] public int sqrt;

        /// <summary>
        /// Chunk coordinates, with x the grid x and y the grid z.
        /// </summary>
        [ReadOnly] public NativeArray<Vector2> positions;
        [ReadOnly] public NativeArray<float> noiseScales;
        [ReadOnly] public NativeArray<float> verticalNoiseScales;
        [ReadOnly] public NativeArray<float> persistances;
        [ReadOnly] public NativeArray<float> lacunarities;
        [ReadOnly] public NativeArray<float> heightOffsets;
        [ReadOnly] public NativeArray<int> octaves;
        [ReadOnly] public Biome biome;


        /// <summary>
        /// Writes go to computed slots other than the iteration index, which the parallel-for
        /// safety check would otherwise reject; the index decoding gives each iteration its own
        /// vertex slot.
        /// </summary>
        [NativeDisableParallelForRestriction] public NativeArray<Vector3> terrainVertices;
        [NativeDisableParallelForRestriction] public NativeArray<Vector3> hsVertices;
        [NativeDisableParallelForRestriction] public NativeArray<Vector3> vsVertices;
        [NativeDisableParallelForRestriction] public NativeArray<Vector3> dsVertices;

        [NativeDisableParallelForRestriction] public NativeArray<int> terrainTriangles;
        [NativeDisableParallelForRestriction] public NativeArray<int> hsTriangles;
        [NativeDisableParallelForRestriction] public NativeArray<int> vsTriangles;
        [NativeDisableParallelForRestriction] public NativeArray<int> dsTriangles;
        public enum Biome
        {
            PLAINS, HILLS, MOUNTAINS
        }

        public void Execute(int index)
        {
            // Terrain iteration layout: within each run of chunkSize * sqrt indices, z varies
            // fastest, then the chunk's z offset, then x, then the chunk's x offset. With 32 and
            // sqrt 3, index 40 decodes to chunkIndex 1, x 0, z 8, and index 100 to chunkIndex 0, x
            // 1, z 4.
            int chunk = index / (chunkSize * sqrt) / chunkSize;
            int indexWithoutChunk = index / chunkSize % (sqrt);

            int chunkIndex = chunk * (sqrt) + indexWithoutChunk;
            int x = (index / (chunkSize * sqrt)) % chunkSize;
            int z = index % chunkSize;
            int hSlice = x * chunkSize + z;
            // Slot in the packed terrain buffer: chunk 1, x 0, z 8 lands at 1024 + 8 = 1032 with
            // chunkSize 32.
            int tVertIndex = (chunkIndex * chunkSize * chunkSize) + (x * chunkSize) + z;
            int triIndex = x * chunkSize + z;


            float amp = 1;
            float scale = noiseScales[chunkIndex];
            float noiseV = verticalNoiseScales[chunkIndex];
            float height = 0;
            float leftHeight = 0;
            float rightHeight = 0;


            // Chunks step by chunkSize + sewSizeX - 2 and are centred by subtracting chunkSize/2 -
            // 1. With 32 and sew width 1, chunk 0 spans -15 to 16 and chunk 1 starts at 16,
            // sharing that column. A sew width of 4 moves chunk 1 to 19, leaving 16 to 19 for the
            // strip.
            float posX = x + (sewSizeX + chunkSize - 2) * positions[chunkIndex].x - (chunkSize / 2 - 1);
            float posZ = z + (sewSizeZ + chunkSize - 2) * positions[chunkIndex].y - (chunkSize / 2 - 1);

            // Each octave samples Perlin noise at local x and z plus 100000 times the chunk
            // coordinate, divided by scale and multiplied by amp. The sample is mapped to roughly
            // -1 to 1 and weighted by noiseV, after which persistence scales noiseV and lacunarity
            // scales amp. Because local rather than world coordinates are sampled, neighbouring
            // chunk edges generally differ in height, and the strips below blend across that gap.
            for (int i = 0; i < octaves[chunkIndex]; i++)
            {
                
                float noiseH = (x + 100000 * positions[chunkIndex].x) / scale * amp;
                float noiseZ = (z + 100000 * positions[chunkIndex].y) / scale * amp;
                height += ((Mathf.PerlinNoise(noiseH, noiseZ) * 2 - 1) * noiseV);

                if (chunkIndex > sqrt)
                {
                    float noiseHLeft = (x - (chunkSize - 1) + 100000 * positions[chunkIndex].x) / scale * amp;
                    float noiseZLeft = (z - (chunkSize  - 1) + 100000 * positions[chunkIndex].y) / scale * amp;
                    leftHeight += ((Mathf.PerlinNoise(noiseHLeft, noiseZLeft) * 2 - 1) * noiseV);
                }
                if (chunkIndex < sqrt * (sqrt - 1))
                {
                    float noiseHRight = (x + (chunkSize - 1) + 100000 * positions[chunkIndex].x) / scale * amp;
                    float noiseZRight = (z + (chunkSize - 1) + 100000 * positions[chunkIndex].y) / scale * amp;
                    rightHeight += ((Mathf.PerlinNoise(noiseHRight, noiseZRight) * 2 - 1) * noiseV);
                }
                noiseV *= persistances[chunkIndex];
                amp *= lacunarities[chunkIndex];
            }
            // The height offset is added after the octave sum, so it raises or lowers the whole
            // chunk.
            terrainVertices[tVertIndex] = new Vector3(posX, height + heightOffsets[chunkIndex], posZ);

            // Only chunk 0's iterations write triangles, because every terrain chunk shares one
            // triangle list.
            if (chunkIndex == 0)
            {
                // Skips the last z and the last x, which start no quad. The quad slot is x *
                // (chunkSize - 1) + z, so x 1, z 4 with 32 writes from index 6 * 35 = 210. The two
                // triangles are (v, v+1, v+chunkSize) and (v+chunkSize, v+1, v+chunkSize+1).
                if ((triIndex + 1) % (chunkSize) != 0 && (x + 1) % (chunkSize) != 0)
                {
                    
                    int i = triIndex * 6 - 6 * x;
                    terrainTriangles[i + 0] = triIndex;
                    terrainTriangles[i + 1] = triIndex + 1;
                    terrainTriangles[i + 2] = triIndex + chunkSize;
                    terrainTriangles[i + 3] = triIndex + chunkSize;
                    terrainTriangles[i + 4] = triIndex + 1;
                    terrainTriangles[i + 5] = triIndex + chunkSize + 1;
                    
                    //Add triangles to terrain mesh.

                }
            }
            // Horizontal seam pass, run by the first chunkSize * sewSizeX * sqrt * (sqrt - 1)
            // iterations. Decoding mirrors the terrain one, with sewSizeX in place of chunkSize
            // for x, giving a strip from chunk chunkIndex to chunkIndex + sqrt.
            if (index < chunkSize * sewSizeX * sqrt * (sqrt - 1))
            {
                chunk = index / (chunkSize * sqrt) / sewSizeX;
                indexWithoutChunk = index / chunkSize % (sqrt);

                chunkIndex = chunk * (sqrt) + indexWithoutChunk;
                x = (index / (chunkSize * sqrt)) % sewSizeX;
                z = index % chunkSize;

                amp = 1;
                noiseV = verticalNoiseScales[chunkIndex];
                scale = noiseScales[chunkIndex];
                leftHeight = 0;

                // Continues chunkIndex's noise past its last column: seam x 0 samples column
                // chunkSize - 1, the same point as that chunk's edge vertex.
                for (int i = 0; i < octaves[chunkIndex]; i++)
                {

                    float noiseHLeft = (x + (chunkSize - 1) + 100000 * positions[chunkIndex].x) / scale * amp;
                    float noiseZLeft = (z + 100000 * positions[chunkIndex].y) / scale * amp;
                    leftHeight += ((Mathf.PerlinNoise(noiseHLeft, noiseZLeft) * 2 - 1) * noiseV);

                    noiseV *= persistances[chunkIndex];
                    amp *= lacunarities[chunkIndex];
                }
                leftHeight += heightOffsets[chunkIndex];

                amp = 1;
                noiseV = verticalNoiseScales[chunkIndex + sqrt];
                scale = noiseScales[chunkIndex + sqrt];
                rightHeight = 0;

                // Uses the neighbour's parameters and shifts x back by sewSizeX - 1, so the last
                // seam column samples the neighbour's column 0 and matches its first terrain
                // vertex.
                for (int i = 0; i < octaves[chunkIndex + sqrt]; i++)
                {

                    float noiseHRight = (x - (sewSizeX - 1) + 100000 * positions[chunkIndex + sqrt].x) / scale * amp;
                    float noiseZRight = (z + 100000 * positions[chunkIndex + sqrt].y) / scale * amp;
                    rightHeight += ((Mathf.PerlinNoise(noiseHRight, noiseZRight) * 2 - 1) * noiseV);

                    noiseV *= persistances[chunkIndex + sqrt];
                    amp *= lacunarities[chunkIndex + sqrt];
                }
                rightHeight += heightOffsets[chunkIndex + sqrt];


                // Seam x 0 sits on the left chunk's last column: with 32 and sew width 4, chunk
                // 0's edge is at 16 and the seam spans 16 to 19, where chunk 1 begins.
                posX = positions[chunkIndex].x * (chunkSize - 1) + chunkSize / 2 + x + positions[chunkIndex].x * (sewSizeX - 1);
                // Equals the terrain z formula: chunkY * (chunkSize + sewSizeZ - 2) - (chunkSize/2
                // - 1) + z.
                posZ = positions[chunkIndex].y * (chunkSize - 1) - chunkSize / 2 + z + positions[chunkIndex].y * (sewSizeZ - 1) + 1;

                // Linear blend across the strip: for sewSizeX 4, t goes 0, 1/3, 2/3, 1, so the
                // ends equal each chunk's edge height. The Max with 1 stops a width-1 seam from
                // dividing by zero, giving t 0 and the left height.
                float t = (float)x / System.Math.Max(sewSizeX - 1, 1);
                float interperlatedHeight = (1 - t) * leftHeight + t * rightHeight;
                hSlice = x * chunkSize + z;
                // Seam k's vertices start at k * chunkSize * sewSizeX, stored x-major with z
                // fastest.
                tVertIndex = chunkIndex * chunkSize * sewSizeX + hSlice;
                hsVertices[tVertIndex] = new Vector3(posX, interperlatedHeight, posZ);

                // Seam 0 alone writes the shared triangles, using quad slot x * (chunkSize - 1) +
                // z and skipping the last z and last x.
                if (chunkIndex == 0)
                {
                    if ((z + 1) % chunkSize != 0 && (x + 1) % sewSizeX != 0)
                    {
                        int i = hSlice * 6 - 6 * x;
                       
                        hsTriangles[i + 0] = hSlice;
                        hsTriangles[i + 1] = hSlice + 1;
                        hsTriangles[i + 2] = hSlice + chunkSize;
                        hsTriangles[i + 3] = hSlice + chunkSize;
                        hsTriangles[i + 4] = hSlice + 1;
                        hsTriangles[i + 5] = hSlice + chunkSize + 1; 
                    }
                }
            }
            // Vertical seam pass. Seam numbers skip each row's last chunk to find the lower chunk
            // of a +z pair: with sqrt 3, seams 0 to 5 map to chunkIndex 0, 1, 3, 4, 6, 7. Within a
            // seam, z across the width varies fastest, and vertices are stored at the iteration
            // index itself.
            if (index < chunkSize * sewSizeZ * sqrt * (sqrt - 1))
            {
                chunk = index / (chunkSize * sewSizeZ);
                chunkIndex = chunk / (sqrt - 1) * sqrt + chunk % (sqrt - 1);
                x = index / sewSizeZ % chunkSize;
                z = index % sewSizeZ;

                // Bottom samples chunkIndex past its last row, and top samples chunkIndex + 1
                // shifted back by sewSizeZ - 1, so both ends of the strip match the chunks' edge
                // heights.
                float bottomHeight = NoiseHeight(chunkIndex, x, z + (chunkSize - 1));
                float topHeight = NoiseHeight(chunkIndex + 1, x, z - (sewSizeZ - 1));

                posX = x + (sewSizeX + chunkSize - 2) * positions[chunkIndex].x - (chunkSize / 2 - 1);
                // z starts at the lower chunk's last row, chunkSize/2 past its centre, and steps
                // one unit per seam row.
                posZ = positions[chunkIndex].y * (chunkSize - 1) + chunkSize / 2 + z + positions[chunkIndex].y * (sewSizeZ - 1);

                float t = (float)z / System.Math.Max(sewSizeZ - 1, 1);
                vsVertices[index] = new Vector3(posX, (1 - t) * bottomHeight + t * topHeight, posZ);

                if (chunk == 0)
                {
                    if ((z + 1) % sewSizeZ != 0 && (x + 1) % chunkSize != 0)
                    {
                        // Quad slot x * (sewSizeZ - 1) + z; rows are sewSizeZ vertices long, hence
                        // the + sewSizeZ neighbours.
                        int i = index * 6 - 6 * x;

                        vsTriangles[i + 0] = index;
                        vsTriangles[i + 1] = index + 1;
                        vsTriangles[i + 2] = index + sewSizeZ;
                        vsTriangles[i + 3] = index + sewSizeZ;
                        vsTriangles[i + 4] = index + 1;
                        vsTriangles[i + 5] = index + sewSizeZ + 1;
                    }
                }
            }
            // Corner patch pass: each patch fills the gap where chunkIndex and its +x, +z and +x+z
            // neighbours meet, using the same seam-to-chunk mapping as vertical seams.
            if (index < sewSizeX * sewSizeZ * (sqrt - 1) * (sqrt - 1))
            {
                chunk = index / (sewSizeX * sewSizeZ);
                chunkIndex = chunk / (sqrt - 1) * sqrt + chunk % (sqrt - 1);
                x = index / sewSizeZ % sewSizeX;
                z = index % sewSizeZ;

                float tX = (float)x / System.Math.Max(sewSizeX - 1, 1);
                // Bilinear blend: each of the four corner heights extends one chunk's noise toward
                // the patch, blended along x with tX and then along z with t. With both widths 1
                // both weights are 0, and the patch takes chunkIndex's height at its far corner.
                float bottomHeight = (1 - tX) * NoiseHeight(chunkIndex, x + (chunkSize - 1), z + (chunkSize - 1)) + tX * NoiseHeight(chunkIndex + sqrt, x - (sewSizeX - 1), z + (chunkSize - 1));
                float topHeight = (1 - tX) * NoiseHeight(chunkIndex + 1, x + (chunkSize - 1), z - (sewSizeZ - 1)) + tX * NoiseHeight(chunkIndex + sqrt + 1, x - (sewSizeX - 1), z - (sewSizeZ - 1));

                // The patch starts at the lower chunk's far corner in both x and z.
                posX = positions[chunkIndex].x * (chunkSize - 1) + chunkSize / 2 + x + positions[chunkIndex].x * (sewSizeX - 1);
                posZ = positions[chunkIndex].y * (chunkSize - 1) + chunkSize / 2 + z + positions[chunkIndex].y * (sewSizeZ - 1);

                float t = (float)z / System.Math.Max(sewSizeZ - 1, 1);
                dsVertices[index] = new Vector3(posX, (1 - t) * bottomHeight + t * topHeight, posZ);

                if (chunk == 0)
                {
                    if ((z + 1) % sewSizeZ != 0 && (x + 1) % sewSizeX != 0)
                    {
                        // Quad slot x * (sewSizeZ - 1) + z within patch 0, matching the vertical
                        // seam layout.
                        int i = index * 6 - 6 * x;

                        dsTriangles[i + 0] = index;
                        dsTriangles[i + 1] = index + 1;
                        dsTriangles[i + 2] = index + sewSizeZ;
                        dsTriangles[i + 3] = index + sewSizeZ;
                        dsTriangles[i + 4] = index + 1;
                        dsTriangles[i + 5] = index + sewSizeZ + 1;
                    }
                }
            }
        }

        // The chunk's noise height at (x, z), carried on past its edges as the HS block carries it.
        float NoiseHeight(int chunkIndex, int x, int z)
        {
            float amp = 1;
            float noiseV = verticalNoiseScales[chunkIndex];
            float height = 0;

            for (int i = 0; i < octaves[chunkIndex]; i++)
            {
                float noiseH = (x + 100000 * positions[chunkIndex].x) / noiseScales[chunkIndex] * amp;
                float noiseZ = (z + 100000 * positions[chunkIndex].y) / noiseScales[chunkIndex] * amp;
                height += ((Mathf.PerlinNoise(noiseH, noiseZ) * 2 - 1) * noiseV);

                noiseV *= persistances[chunkIndex];
                amp *= lacunarities[chunkIndex];
            }
            return height + heightOffsets[chunkIndex];
        }

    }

}
