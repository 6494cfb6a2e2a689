using UnityEngine;
using Unity.Jobs;
using Unity.Collections;

/// <summary>
/// Builds a mesh between two chunks by blending a left and a right height map across sewSizeX rows
/// of chunkSize vertices each.
/// </summary>
public class HSMeshGenerator : MonoBehaviour
{
    public SurfaceGenerator surfaceGenerator;
    private int chunkSize;
    private float[] leftChunkHeightMap;
    private float[] rightChunkHeightMap;

    struct VerticesJob : IJobParallelFor
    {
        [ReadOnly] public NativeArray<float> leftChunkHeightMap;
        [ReadOnly] public NativeArray<float> rightChunkHeightMap;

        [ReadOnly] public Vector2 position;
        [ReadOnly] public int chunkSize;
        [ReadOnly] public int sewSizeX, sewSizeZ;

        public NativeArray<Vector3> verticesResult;

        /// <summary>
        /// Rows here are chunkSize long, so u counts rows along x and v is the vertex within a row.
        /// </summary>
        public void Execute(int index)
        {
            // index to 2D array index
            int u = index / chunkSize;
            int v = index % chunkSize;

            // Controls how much is left chunk and how much is right
            // it will be 100% of light and 0% at eh end
            float lrlerp = 1 - u / System.Math.Max(sewSizeX - 1f, 1f);

            // lrlerp is 1 at u = 0 and 0 at the last row. The Max avoids dividing by zero when
            // sewSizeX is 1. Example: sewSizeX = 3, u = 1 gives an even mix of both maps.
            float level = lrlerp * leftChunkHeightMap[index] + (1 - lrlerp) * rightChunkHeightMap[index];

            // chunkSize / 2 is integer division. Example: position.x = 1, chunkSize = 5, sewSizeX
            // = 3, u = 0 gives 4 + 2 + 0 + 2 = 8.
            float xPos = (position.x * (chunkSize - 1)) + chunkSize / 2 + (u) + (position.x * (sewSizeX - 1));

            // -- chunkSize / 2 + v -- to avoid some floating terrain
            float yPos = position.y * (chunkSize - 1) - chunkSize / 2 + (v) + position.y * (sewSizeZ - 1) + 1;

            // ((x chunk number) * (chunk size - offset))
            // (chunk size / 2) -- to restore mesh position

            
            verticesResult[index] = new Vector3(xPos, level, yPos);
        }
    }


    /// <summary>
    /// Same two-triangle layout as the vertices, with chunkSize vertices per row.
    /// </summary>
    struct TrianglesJob : IJobParallelFor
    {
        [ReadOnly] public int chunkSize;
        /// <summary>
        /// Each index writes six slots other than its own, so the per-index write restriction is
        /// lifted.
        /// </summary>
        [NativeDisableParallelForRestriction] public NativeArray<int> trianglesResult;
        public void Execute(int index)
        {
            // The last vertex of each row starts no quad. Each row passed holds chunkSize - 1
            // quads, so tris drops 6 indices per row.
            if ((index + 1) % chunkSize != 0) 
            {
                // fixing 2D array into 1D array
                int tris = index * 6 - 6 * (index / chunkSize);

                // index 0 is (0, 0, 0)
                // index chunkSize is (0, ? 0) has same x (0, 53, 0)
                // chunkSize + 1 is (0, ? 0) next x (1, 48, 0) for example
                // chunkSize is (0, 53, 0) and chunkSize + 1 is (1, 48, 0)

                // Quad is a flat rectangle on the 3D scene
                // First angle of the quad
                trianglesResult[tris] = index;

                // Second angle of the quad
                trianglesResult[tris + 1] = index + 1;

                // Third angle of the quad
                trianglesResult[tris + 2] = index + chunkSize;

                // First angle of second triangle is third angle of the first triangle
                trianglesResult[tris + 3] = index + chunkSize;

                // Second angle of the second triangle is second angle of the first triangle
                trianglesResult[tris + 4] = index + 1;

                // Last angle of the second triangle is first angle of second row of vertices
                // sewSizeX is size of second row of vertices (but indexed from first row)
                // index s(0, 53, 0) -> index + ChunkSize (0, 53+1, 0) is the next triangle
                trianglesResult[tris + 5] = index + chunkSize + 1;
            }
        }

    }

    private NativeArray<Vector3> vertices;
    private NativeArray<int> triangles;

    private NativeArray<float> leftHM;
    private NativeArray<float> rightHM;

    private Texture leftTexture;
    private Texture rightTexture;

    private float leftTextureScale;
    private float rightTextureScale;

    private Vector2 position;
    private int sewSizeX, sewSizeZ;

    /// <summary>
    /// Both height arrays must hold at least chunkSize * sewSizeX values, and both textures must be
    /// set. All native arrays are freed before returning.
    /// </summary>
    public void Generate()
    {
        surfaceGenerator = FindObjectOfType<SurfaceGenerator>();
        Mesh mesh = GetComponent<MeshFilter>().mesh;

        // job of finding correct position
        // setting up containers to safe mesh data
        vertices = new NativeArray<Vector3>(sewSizeX * chunkSize, Allocator.TempJob);
        // (size of row of vertice which is same as size of chunk * second row from top to value next to first) * 2 because quer is 2 triangles * next row (fixing the row of vertices)
        triangles = new NativeArray<int>((chunkSize - 1) * (sewSizeX - 1) * 2 * 3, Allocator.TempJob);

        // data equal lenght
        // data for searching heights
        leftHM = new NativeArray<float>(chunkSize * sewSizeX, Allocator.TempJob);
        rightHM = new NativeArray<float>(chunkSize * sewSizeX, Allocator.TempJob);

        // Jobs cannot hold managed arrays, so the maps are copied first.
        for (int i = 0; i < chunkSize * sewSizeX; i++)
        {
            // copying data into 'safe' variables
            leftHM[i] = leftChunkHeightMap[i];
            rightHM[i] = rightChunkHeightMap[i];
        }


        // job that will do calculations
        // for fast process
        // in this case safing chunks
        VerticesJob verticesJob = new VerticesJob
        {
            verticesResult = vertices,
            position = position,

            // data from previous calculations
            chunkSize = chunkSize,
            sewSizeX = sewSizeX,
            sewSizeZ = sewSizeZ,

            leftChunkHeightMap = leftHM,
            rightChunkHeightMap = rightHM
        };

        // Need to know how many jobs we want to do
        // schedule creates batches
        // scheduleParallel creates one job but more, that are parallel

        JobHandle jobHandle = verticesJob.Schedule(chunkSize * sewSizeX, 100);
        // The job must finish before its results are read. Vertices have to be on the mesh before
        // triangles reference them.
        jobHandle.Complete();
        mesh.vertices = vertices.ToArray();


        TrianglesJob trianglesJob = new TrianglesJob
        {
            trianglesResult = triangles,
            chunkSize = chunkSize
        };

        // The last row starts no quads. The extra -1 drops only index chunkSize * (sewSizeX - 1) -
        // 1, the last vertex of its row, which the row check skips anyway, so every quad is still
        // written.
        JobHandle jobHandleTriangles = trianglesJob.Schedule(chunkSize * (sewSizeX - 1) - 1, 100);
        jobHandleTriangles.Complete();
        mesh.triangles = triangles.ToArray();

        mesh.RecalculateNormals();


        // texturing
        GetComponent<MeshRenderer>().material = surfaceGenerator.hsSewingMat;
        GetComponent<MeshRenderer>().material.SetInt("sewChunk", 1);
        GetComponent<MeshRenderer>().material.SetInt("xPosition", (int)position.x);
        GetComponent<MeshRenderer>().material.SetInt("chunkSize", chunkSize);
        GetComponent<MeshRenderer>().material.SetInt("sewSizeX", sewSizeX);

        // If either texture is named "Rocks 1", both slots get it. When both match, the right one
        // wins because its block runs later.
        if (this.leftTexture.name.Equals("Rocks 1"))
        {
            GetComponent<MeshRenderer>().material.SetTexture("leftTexture", this.leftTexture);
            GetComponent<MeshRenderer>().material.SetFloat("leftScale", leftTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("rightTexture", this.leftTexture);
            GetComponent<MeshRenderer>().material.SetFloat("rightScale", leftTextureScale);
        }
        if (this.rightTexture.name.Equals("Rocks 1"))
        {
            GetComponent<MeshRenderer>().material.SetTexture("rightTexture", this.rightTexture);
            GetComponent<MeshRenderer>().material.SetFloat("rightScale", rightTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("leftTexture", this.rightTexture);
            GetComponent<MeshRenderer>().material.SetFloat("leftScale", rightTextureScale);
        }
        if (!this.leftTexture.name.Equals("Rocks 1") && !this.rightTexture.name.Equals("Rocks 1"))
        {
            GetComponent<MeshRenderer>().material.SetTexture("leftTexture", this.leftTexture);
            GetComponent<MeshRenderer>().material.SetFloat("leftScale", leftTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("rightTexture", this.rightTexture);
            GetComponent<MeshRenderer>().material.SetFloat("rightScale", rightTextureScale);
        }
        

        // To safe memory
        leftHM.Dispose();
        rightHM.Dispose();
        vertices.Dispose();
        triangles.Dispose();

    }

    // -- Storing data to generate
    public void SetData(int chunkSize, Vector2 position, int sewSizeX, int sewSizeZ, float[] leftChunkHeightMap, float[] rightChunkHeightMap, Texture leftTexture, Texture rightTexture, float leftTextureScale, float rightTextureScale)
    {
        // Arrays and textures are kept by reference, and Generate reads them as they are when it
        // runs.
        this.chunkSize = chunkSize;
        this.position = position;
        this.sewSizeX = sewSizeX;
        this.sewSizeZ = sewSizeZ;

        this.leftChunkHeightMap = leftChunkHeightMap;
        this.rightChunkHeightMap = rightChunkHeightMap;

        this.leftTexture = leftTexture;
        this.rightTexture = rightTexture;

        this.leftTextureScale = leftTextureScale;
        this.rightTextureScale = rightTextureScale;
    }
}
