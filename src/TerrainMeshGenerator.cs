/*
 * Builds one square terrain chunk mesh from noise. SetData stores the chunk's size, grid position,
 * gap widths and biome. Generate then picks noise settings and a SurfaceGenerator material for
 * that biome, samples a chunkSize by chunkSize height map, and turns it into vertices and two
 * triangles per grid cell with two parallel jobs that are completed at once. It writes the result
 * into the MeshFilter's mesh. The GetChunksInfoAs methods sample patches of the same noise beside
 * the chunk, sized by sewSizeX and sewSizeZ; they, GetTexture and GetTextureScale read fields that
 * Generate sets, so they belong after it.
 */
using Unity.Collections;
using UnityEngine;
using Unity.Jobs;

public class TerrainMeshGenerator : MonoBehaviour
{
    /// <summary>
    /// Selects the noise settings and material branch in Generate; any value other than MOUNTAIN,
    /// HILLS or PLAINS falls through to the water branch.
    /// </summary>
    public enum Biome
    {
        MOUNTAIN = 0,
        PLAINS = 1,
        HILLS = 2,
        WATER = 3
    }

    #region References
    public SurfaceGenerator surfaceGenerator;
    private int chunkSize;
    /// <summary>
    /// Noise samples for the chunk, one per vertex, in the order VerticesJob reads them (x = index
    /// / chunkSize, z = index % chunkSize).
    /// </summary>
    private float[] heightMap;
    #endregion

    #region Algoritmo
    /// <summary>
    /// Valid only inside Generate, which allocates them with Allocator.TempJob and disposes them
    /// before returning.
    /// </summary>
    private NativeArray<Vector3> vertices;
    private NativeArray<int> triangles;
    #endregion

    #region Propiedades del mapa de alturas Algoritmo
    // Row, Column (position)
    private Vector2 position;
    private int octaves;
    /// <summary>
    /// Gap width in samples between neighbouring chunks along x (sewSizeZ along z); it enters both
    /// the noise offsets and the vertex placement for every grid step.
    /// </summary>
    private int sewSizeX;
    private int sewSizeZ;
    private float noiseScale;
    private float verticalNoiseScale;
    private float persistance;
    private float lacunarity;
    private float heightOffset;
    private Biome biome;
    private Material mat;
    #endregion

    /// <summary>
    /// Needs SetData first. Runs synchronously because each job is completed before its results are
    /// used, which is also what lets every TempJob array be disposed at the end.
    /// </summary>
    public void Generate()
    {
        surfaceGenerator = FindObjectOfType<SurfaceGenerator>();
        // Mountain settings are re-rolled with UnityEngine.Random on every call, so a second
        // Generate changes the surface; the int overload used for heightOffset yields 160 to 299.
        if (biome == Biome.MOUNTAIN)
        {
            noiseScale = 400;
            verticalNoiseScale = Random.Range(250f, 300f);
            octaves = 5;
            persistance = Random.Range(0.3f, 0.4f);
            lacunarity = Random.Range(2.5f, 3.1f);
            heightOffset = Random.Range(160, 300);
            mat = surfaceGenerator.mountainMat;
        }
        else if (biome == Biome.HILLS)
        {
            noiseScale = 400;
            verticalNoiseScale = 100;
            octaves = 3;
            persistance = 0.2f;
            lacunarity = 2.5f;
            heightOffset = 50;
            mat = surfaceGenerator.hillsMat;
        }
        else if (biome == Biome.PLAINS)
        {
            noiseScale = 100;
            verticalNoiseScale = 5;
            octaves = 3;
            persistance = 0.0f;
            lacunarity = 1f;
            heightOffset = 0;
            mat = surfaceGenerator.plainsMat;
        }
        else //Water
        {
            noiseScale = 100;
            verticalNoiseScale = 5;
            octaves = 3;
            persistance = 0.0f;
            lacunarity = 1f;
            heightOffset = 0;
            mat = surfaceGenerator.waterMat;
        }

        // The offset is the chunk's first sample, using integer chunkSize / 2: with chunkSize 5,
        // sewSizeX 3 and position.x 2, x = 2*4 - 2 + 1 + 2*3 = 13.
        heightMap = Noise.GenerateNoiseMap(
            chunkSize, chunkSize,
            noiseScale, verticalNoiseScale,
            (position.x * (chunkSize - 1)) - chunkSize / 2 + 1 + position.x * sewSizeX, (position.y * (chunkSize - 1)) - chunkSize / 2 + 1 + position.y * sewSizeZ, //Posición + el lateral derecho de cada chunk
            octaves, persistance, lacunarity, heightOffset);

        // A job cannot hold a managed float[], hence the copy; entries past heightMap's length
        // stay zero because NativeArray memory is cleared by default.
        NativeArray<float> heights = new NativeArray<float>((chunkSize) * (chunkSize), Allocator.TempJob);

        for (int i = 0; i < heightMap.GetLength(0); ++i)
        {
            heights[i] = heightMap[i];
        }

        vertices = new NativeArray<Vector3>((chunkSize) * (chunkSize), Allocator.TempJob);
        // One Execute per vertex with batch size 1; Complete makes the results readable on the
        // main thread.
        var verticesHandle = new VerticesJob()
        {
            verticesResult = vertices,
            chunkSize = chunkSize,
            position = this.position,
            sewSizeX = sewSizeX,
            sewSizeZ = sewSizeZ,
            heightMap = heights
        }.Schedule(heights.Length, 1);
        verticesHandle.Complete();

        // Two triangles of three indices per grid cell: chunkSize 4 gives 3*3*6 = 54 entries.
        triangles = new NativeArray<int>((chunkSize - 1) * (chunkSize - 1) * 2 * 3, Allocator.TempJob);
        // Scheduled for indices up to the start of the last row minus two, which covers every cell
        // because Execute skips the last column: chunkSize 4 runs 0 to 10, and index 10 fills
        // entries 48 to 53.
        var trianglesHandle = new TrianglesJob()
        {
            trianglesResult = triangles,
            chunkSize = chunkSize
        }.Schedule(vertices.Length - (chunkSize + 1), 1);
        trianglesHandle.Complete();

        // MeshFilter.mesh gives this object its own mesh instance; vertices go in before triangles
        // because Unity rejects triangle indices beyond the current vertex count.
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateNormals();
        GetComponent<Renderer>().material = mat;



        heights.Dispose();
        vertices.Dispose();
        triangles.Dispose();
    }

    /// <summary>
    /// Stores placement only; noise settings and material are chosen later in Generate.
    /// </summary>
    public void SetData(int chunkSize, Vector2 position, int sewSizeX, int sewSizeZ, Biome biome)
    {
        this.chunkSize = chunkSize;
        this.position = position;
        this.sewSizeX = sewSizeX;
        this.sewSizeZ = sewSizeZ;

        this.biome = biome;
    }

    /// <summary>
    /// Samples a sewSizeX by chunkSize patch with the chunk's own z start, but an x start of
    /// chunkSize / 2 + chunkSize / 2 - 1 past the chunk's first x, which is its last column when
    /// chunkSize is even.
    /// </summary>
    public float[] GetChunksInfoAsLeft()
    {
        return Noise.GenerateNoiseMap(
            sewSizeX, chunkSize,

            noiseScale, verticalNoiseScale,
            (position.x * (chunkSize - 1)) + position.x * sewSizeX + chunkSize / 2, (position.y * (chunkSize - 1)) + position.y * sewSizeZ - chunkSize / 2 + 1, //Posición + el lateral izquierdo de cada chunk
            octaves, persistance, lacunarity, heightOffset);
    }

    /// <summary>
    /// The x start is 1 - sewSizeX from the chunk's first x, so with sewSizeX 3 the patch spans the
    /// two samples before the chunk and its first column.
    /// </summary>
    public float[] GetChunksInfoAsRight()
    {
        return Noise.GenerateNoiseMap(
            sewSizeX, chunkSize,

            noiseScale, verticalNoiseScale,
            (position.x * (chunkSize - 1)) + position.x * sewSizeX - chunkSize / 2 + 2 - sewSizeX, (position.y * (chunkSize - 1)) + position.y * sewSizeZ - chunkSize / 2 + 1, //Posición + el lateral derecho de cada chunk
            octaves, persistance, lacunarity, heightOffset);
    }

    /// <summary>
    /// Same idea along z: a chunkSize by sewSizeZ patch starting at the chunk's z base + chunkSize
    /// / 2, the chunk's last row for even chunkSize.
    /// </summary>
    public float[] GetChunksInfoAsBottom()
    {
        return Noise.GenerateNoiseMap(
            chunkSize, sewSizeZ,

            noiseScale, verticalNoiseScale,
            (position.x * (chunkSize - 1)) - chunkSize / 2 + 1 + position.x * sewSizeX, (position.y * (chunkSize - 1)) + position.y * sewSizeZ + chunkSize / 2, //Posición + el lateral inferior de cada chunk
            octaves, persistance, lacunarity, heightOffset);
    }

    /// <summary>
    /// The z start is 1 - sewSizeZ from the chunk's first z, so the patch ends on the chunk's first
    /// row.
    /// </summary>
    public float[] GetChunksInfoAsTop()
    {
        return Noise.GenerateNoiseMap(
            chunkSize, sewSizeZ,

            noiseScale, verticalNoiseScale,
            (position.x * (chunkSize - 1)) - chunkSize / 2 + 1 + position.x * sewSizeX, (position.y * (chunkSize - 1)) + position.y * sewSizeZ - chunkSize / 2 + 2 - sewSizeZ, //Posición + el lateral superior de cada chunk
            octaves, persistance, lacunarity, heightOffset);
    }

    /// <summary>
    /// This and the three corner methods below pair the Left or Right x start with the Bottom or
    /// Top z start in a sewSizeX by sewSizeZ patch.
    /// </summary>
    public float[] GetChunksInfoAsBottomLeft()
    {
        return Noise.GenerateNoiseMap(
            sewSizeX, sewSizeZ,
            
            noiseScale, verticalNoiseScale,
            (position.x * (chunkSize - 1)) + position.x * sewSizeX + chunkSize / 2, (position.y * (chunkSize - 1)) + position.y * sewSizeZ + chunkSize / 2, //Posición + el lateral izquierdo de cada chunk
            octaves, persistance, lacunarity, heightOffset);
    }

    public float[] GetChunksInfoAsTopLeft()
    {
        return Noise.GenerateNoiseMap(
            sewSizeX, sewSizeZ,

            noiseScale, verticalNoiseScale,
            (position.x * (chunkSize - 1)) + position.x * sewSizeX + chunkSize / 2, (position.y * (chunkSize - 1)) + position.y * sewSizeZ - chunkSize / 2 + 2 - sewSizeZ, //Posición + el lateral derecho de cada chunk
            octaves, persistance, lacunarity, heightOffset);
    }

    public float[] GetChunksInfoAsBottomRight()
    {
        return Noise.GenerateNoiseMap(
            sewSizeX, sewSizeZ,

            noiseScale, verticalNoiseScale,
            (position.x * (chunkSize - 1)) + position.x * sewSizeX - chunkSize / 2 + 2 - sewSizeX, (position.y * (chunkSize - 1)) + position.y * sewSizeZ + chunkSize / 2, //Posición + el lateral inferior de cada chunk
            octaves, persistance, lacunarity, heightOffset);
    }

    public float[] GetChunksInfoAsTopRight()
    {
        return Noise.GenerateNoiseMap(
            sewSizeX, sewSizeZ,

            noiseScale, verticalNoiseScale,
            (position.x * (chunkSize - 1)) + position.x * sewSizeX - chunkSize / 2 + 2 - sewSizeX, (position.y * (chunkSize - 1)) + position.y * sewSizeZ - chunkSize / 2 + 2 - sewSizeZ, //Posición + el lateral superior de cada chunk
            octaves, persistance, lacunarity, heightOffset);
    }


    /// <summary>
    /// Reads the biome material that Generate assigned; mat is null before Generate runs.
    /// </summary>
    public Texture GetTexture()
    {
        return mat.GetTexture("baseTexture");
    }

    public float GetTextureScale()
    {
        return mat.GetFloat("baseScale");
    }

    public Biome GetBiome()
    {
        return biome;
    }

    #region Jobs
    /// <summary>
    /// Each vertex moves by chunkSize + sewSize - 2 per grid step and is centred by chunkSize / 2 -
    /// 1. Example: chunkSize 4, sewSizeX 3, position.x 1 and index 5 give x = 1 + 5 - 1 = 5.
    /// </summary>
    private struct VerticesJob : IJobParallelFor
    {
        [ReadOnly] public NativeArray<float> heightMap;
        [ReadOnly] public Vector2 position;
        [ReadOnly] public int chunkSize;
        [ReadOnly] public int sewSizeX;
        [ReadOnly] public int sewSizeZ;
        public NativeArray<Vector3> verticesResult;

        public void Execute(int index)
        {
            //Depende de si es izquierda/derecha | arriba/abajo | inferior izq... o superior der...
            verticesResult[index] = new Vector3((index / chunkSize) + (sewSizeX + chunkSize - 2) * position.x - (chunkSize / 2 - 1), heightMap[index], (index % chunkSize) + (sewSizeZ + chunkSize - 2) * position.y - (chunkSize / 2 - 1));
        }
    }

    /// <summary>
    /// For each vertex, writes the cell formed with the next vertex in z and the two vertices in
    /// the next x row. Subtracting the rows before the vertex gives the cell number; times 6 it
    /// gives the write offset. Example: chunkSize 4, index 5 is cell 4 and writes (5, 6, 9), (9, 6,
    /// 10) at 24 to 29.
    /// </summary>
    private struct TrianglesJob : IJobParallelFor
    {
        [ReadOnly] public int chunkSize;
        /// <summary>
        /// Each Execute writes six slots away from its own index, which the default parallel-for
        /// safety check would forbid.
        /// </summary>
        [NativeDisableParallelForRestriction] public NativeArray<int> trianglesResult;

        public void Execute(int index)
        {
            // A vertex with (index + 1) % chunkSize == 0 ends a row and starts no cell.
            if (((index + 1) % chunkSize) != 0)
            {
                var index6 = (6 * index - 6 * (index / chunkSize));

                trianglesResult[index6 + 0] = index;
                trianglesResult[index6 + 1] = index + 1;
                trianglesResult[index6 + 2] = index + chunkSize;

                trianglesResult[index6 + 3] = index + chunkSize;
                trianglesResult[index6 + 4] = index + 1;
                trianglesResult[index6 + 5] = index + chunkSize + 1;
            }
        }
    }
    #endregion
}
