using UnityEngine;
using Unity.Jobs;
using Unity.Collections;


/// <summary>
/// Builds one mesh from four corner height maps, blended bilinearly over a grid of sewSizeX rows
/// with sewSizeZ vertices each. SetData must be called before Generate.
/// </summary>
public class DSMeshGenerator : MonoBehaviour
{
    public SurfaceGenerator surfaceGenerator;
    private Vector2 position;
    private int chunkSize;
    private int sewSizeX, sewSizeZ;
    private float[] bottomLeft;
    private float[] topLeft;
    private float[] bottomRight;
    private float[] topRight;

    struct VerticesJob : IJobParallelFor
    {
        public Vector2 position;
        public int chunkSize;
        public int sewSizeX, sewSizeZ;
        public NativeArray<Vector3> vertices;
        public NativeArray<float> bottomLeftHM;
        public NativeArray<float> topLeftHM;
        public NativeArray<float> bottomRightHM;
        public NativeArray<float> topRightHM;


        /// <summary>
        /// One call per vertex. The grid is row-major, so u is the row along x and v is the
        /// position inside the row along z.
        /// </summary>
        public void Execute(int index)
        {
            // calculating index for T (top)(v) and B (bottom)(u) for 2D array index ("head-tail problem" also called as "Table filling problem")

            int u = index / sewSizeZ;
            int v = index % sewSizeZ;


            // For edges of our chunck we need new calculations (interpolation) 
            float bl = 1 - u / System.Math.Max(sewSizeX - 1f, 1f);
            // tl does the same along z, so at v = 0 the height comes entirely from the bottom
            // pair.
            float tl = 1 - v / System.Math.Max(sewSizeZ - 1f, 1f);

            // interpolating top, then bottom    
            float bottomHD = bl * bottomLeftHM[index] + (1 - bl) * bottomRightHM[index];
            float topHD = bl * topLeftHM[index] + (1 - bl) * topRightHM[index];

            // This blends along z between the two x blends. At u = 0, v = 0 the height is exactly
            // bottomLeftHM[index]. At the far corner it is topRightHM[index].
            float height = tl * bottomHD + (1 - tl) * topHD;

            // need fractional because chunk numbers are integers (ccalculating coordinates based on scale not vertices)
            float fractionalX = sewSizeX / (sewSizeX - 1f);
            float fractionalZ = sewSizeZ / (sewSizeZ - 1f);


            // Calculating position of x and y
            float xPos = (position.x * (chunkSize - 1)) + chunkSize / 2 + (u) + (position.x * (sewSizeX - 1));

            // -- chunkSize / 2 + v -- to avoid some floating terrain
            float yPos = (position.y * (chunkSize - 1)) + chunkSize / 2 + (v) + (position.y * (sewSizeZ - 1));

            // ((x chunk number) * (chunk size - offset))
            // (chunk size / 2) -- to restore mesh position
            // V -- closing the gap

            vertices[index] = new Vector3(xPos, height, yPos);
        }
    }

    /// <summary>
    /// Writes two triangles per grid quad, using the same row-major layout with sewSizeZ vertices
    /// per row.
    /// </summary>
    struct TrianglesJob : IJobParallelFor
    {
        /// <summary>
        /// Each index writes six slots other than its own index, so the per-index write restriction
        /// has to be lifted. No two indices write the same quad.
        /// </summary>
        [NativeDisableParallelForRestriction]
        public NativeArray<int> triangles;
        public int sewSizeZ;

        public void Execute(int index)
        {
            // The last vertex of a row has no neighbour at index + 1 in its row, so it starts no
            // quad. Each row passed holds sewSizeZ - 1 quads of 6 indices, so tris drops 6 per
            // row. Example: sewSizeZ = 4, index = 5 is quad 4 and writes from 30 - 6 = 24.
            if ((index + 1) % sewSizeZ != 0)
            {
                // fixing 2D array into 1D array
                int tris = index * 6 - 6 * (index / sewSizeZ);

                // index 0 is (0, 0, 0)
                // index chunkSize is (0, ? 0) has same x (0, 53, 0)
                // chunkSize + 1 is (0, ? 0) next x (1, 48, 0) for example
                // chunkSize is (0, 53, 0) and chunkSize + 1 is (1, 48, 0)

                // Quad is a flat rectangle on the 3D scene
                // First angle of the quad
                triangles[tris] = index;

                // Second angle of the quad
                triangles[tris + 1] = index + 1;

                // Third angle of the quad
                triangles[tris + 2] = index + sewSizeZ;

                // First angle of second triangle is third angle of the first triangle
                triangles[tris + 3] = index + sewSizeZ;

                // Second angle of the second triangle is second angle of the first triangle
                triangles[tris + 4] = index + 1;

                // Last angle of the second triangle is first angle of second row of vertices
                // sewSizeX is size of second row of vertices (but indexed from first row)
                // index s(0, 53, 0) -> index + ChunkSize (0, 53+1, 0) is the next triangle
                triangles[tris + 5] = index + sewSizeZ + 1;
            }
        }
    }

    private NativeArray<Vector3> vertices;
    private NativeArray<int> triangles;

    private NativeArray<float> bottomLeftHM;
    private NativeArray<float> topLeftHM;
    private NativeArray<float> bottomRightHM;
    private NativeArray<float> topRightHM;


    private Texture bottomLeftTexture;
    private Texture topLeftTexture;
    private Texture bottomRightTexture;
    private Texture topRightTexture;

    private float bottomLeftTextureScale;
    private float topLeftTextureScale;
    private float bottomRightTextureScale;
    private float topRightTextureScale;

    /// <summary>
    /// Allocates TempJob buffers, runs both jobs to completion and disposes everything before
    /// returning, so nothing outlives one call. The four height arrays must each hold at least
    /// sewSizeX * sewSizeZ values in the same row-major order. All four textures must be set,
    /// because their names are read below.
    /// </summary>
    public void Generate()
    {
        surfaceGenerator = FindObjectOfType<SurfaceGenerator>();


        Mesh mesh = GetComponent<MeshFilter>().mesh;

        // job of finding correct position
        // setting up containers to safe mesh data
        vertices = new NativeArray<Vector3>(sewSizeX * sewSizeZ, Allocator.TempJob);
        // There is one quad per cell between adjacent rows and columns, with two triangles of
        // three indices each. Example: 3 rows of 4 vertices give 2 * 3 * 6 = 36 indices.
        triangles = new NativeArray<int>((sewSizeX - 1) * (sewSizeZ - 1) * 2 * 3, Allocator.TempJob);

        // data equal lenght
        // data for searching heights
        bottomLeftHM = new NativeArray<float>(sewSizeX * sewSizeZ, Allocator.TempJob);
        topLeftHM = new NativeArray<float>(sewSizeX * sewSizeZ, Allocator.TempJob);
        bottomRightHM = new NativeArray<float>(sewSizeX * sewSizeZ, Allocator.TempJob);
        topRightHM = new NativeArray<float>(sewSizeX * sewSizeZ, Allocator.TempJob);

        // Jobs cannot hold managed arrays, so the height maps are copied into native arrays first.
        for (int i = 0; i < sewSizeX * sewSizeZ; i++)
        {
            // copying data into 'safe' variables
            bottomLeftHM[i] = bottomLeft[i];
            topLeftHM[i] = topLeft[i];
            bottomRightHM[i] = bottomRight[i];
            topRightHM[i] = topRight[i];
        }


        // job that will do calculations
        // for fast process
        // in this case safing chunks
        VerticesJob verticesJob = new VerticesJob
        {
            vertices = vertices,
            position = position,

            // getting numbers from different chunks
            chunkSize = chunkSize,

            // sew sizes
            sewSizeX = sewSizeX,
            sewSizeZ = sewSizeZ,

            bottomLeftHM = bottomLeftHM,
            topLeftHM = topLeftHM,
            bottomRightHM = bottomRightHM,
            topRightHM = topRightHM
        };

        // Need to know how many jobs we want to do
        // schedule creates batches
        // scheduleParallel creates one job but more, that are parallel

        JobHandle jobHandle = verticesJob.Schedule(sewSizeX * sewSizeZ, 100);
        // Complete must run before ToArray, because reading a native array while a job still
        // writes to it is rejected by the job safety checks.
        jobHandle.Complete();
        // Vertices are assigned before triangles, because Unity checks triangle indices against
        // the current vertex count.
        mesh.vertices = vertices.ToArray();


        TrianglesJob trianglesJob = new TrianglesJob
        {
            triangles = triangles,
            sewSizeZ = sewSizeZ
        };

        // The last row has no row beyond it, so it is left out. This keeps index + sewSizeZ + 1
        // inside the vertex array.
        JobHandle jobHandleTriangles = trianglesJob.Schedule(sewSizeX * sewSizeZ - sewSizeZ, 100);
        jobHandleTriangles.Complete();
        mesh.triangles = triangles.ToArray();

        // Normals depend on the triangles, so this has to come after they are set.
        mesh.RecalculateNormals();

        // texturing
        GetComponent<MeshRenderer>().material = surfaceGenerator.dsSewingMat;
        GetComponent<MeshRenderer>().material.SetInt("sewChunk", 3);
        GetComponent<MeshRenderer>().material.SetInt("xPosition", (int)position.x);
        GetComponent<MeshRenderer>().material.SetInt("yPosition", (int)position.y);
        GetComponent<MeshRenderer>().material.SetInt("chunkSize", chunkSize);
        GetComponent<MeshRenderer>().material.SetInt("sewSizeX", sewSizeX);
        GetComponent<MeshRenderer>().material.SetInt("sewSizeZ", sewSizeZ);

        // If any corner texture is named "Rocks 1", all four slots get that texture and its scale.
        // The blocks run in order, so when several corners match, the last matching one wins.
        if (this.bottomLeftTexture.name.Equals("Rocks 1"))
        {
            GetComponent<MeshRenderer>().material.SetTexture("bottomLeftTexture", this.bottomLeftTexture);
            GetComponent<MeshRenderer>().material.SetFloat("bottomLeftScale", bottomLeftTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("bottomRightTexture", this.bottomLeftTexture);
            GetComponent<MeshRenderer>().material.SetFloat("bottomRightScale", bottomLeftTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("topLeftTexture", this.bottomLeftTexture);
            GetComponent<MeshRenderer>().material.SetFloat("topLeftScale", bottomLeftTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("topRightTexture", this.bottomLeftTexture);
            GetComponent<MeshRenderer>().material.SetFloat("topRightScale", bottomLeftTextureScale);
        }
        if (this.topLeftTexture.name.Equals("Rocks 1"))
        {
            GetComponent<MeshRenderer>().material.SetTexture("topLeftTexture", this.topLeftTexture);
            GetComponent<MeshRenderer>().material.SetFloat("topLeftScale", topLeftTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("bottomRightTexture", this.topLeftTexture);
            GetComponent<MeshRenderer>().material.SetFloat("bottomRightScale", topLeftTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("bottomLeftTexture", this.topLeftTexture);
            GetComponent<MeshRenderer>().material.SetFloat("bottomLeftScale", topLeftTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("topRightTexture", this.topLeftTexture);
            GetComponent<MeshRenderer>().material.SetFloat("topRightScale", topLeftTextureScale);
        }
        if (this.bottomRightTexture.name.Equals("Rocks 1"))
        {
            GetComponent<MeshRenderer>().material.SetTexture("bottomRightTexture", this.bottomRightTexture);
            GetComponent<MeshRenderer>().material.SetFloat("bottomRightScale", bottomRightTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("topLeftTexture", this.bottomRightTexture);
            GetComponent<MeshRenderer>().material.SetFloat("topLeftScale", bottomRightTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("bottomLeftTexture", this.bottomRightTexture);
            GetComponent<MeshRenderer>().material.SetFloat("bottomLeftScale", bottomRightTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("topRightTexture", this.bottomRightTexture);
            GetComponent<MeshRenderer>().material.SetFloat("topRightScale", bottomRightTextureScale);
        }
        if (this.topRightTexture.name.Equals("Rocks 1"))
        {
            GetComponent<MeshRenderer>().material.SetTexture("topRightTexture", this.topRightTexture);
            GetComponent<MeshRenderer>().material.SetFloat("topRightScale", topRightTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("bottomRightTexture", this.topRightTexture);
            GetComponent<MeshRenderer>().material.SetFloat("bottomRightScale", topRightTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("bottomLeftTexture", this.topRightTexture);
            GetComponent<MeshRenderer>().material.SetFloat("bottomLeftScale", topRightTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("topLeftTexture", this.topRightTexture);
            GetComponent<MeshRenderer>().material.SetFloat("topLeftScale", topRightTextureScale);
        }


        // Only when no corner matches does each slot keep its own texture and scale.
        if (!this.bottomLeftTexture.name.Equals("Rocks 1") && !this.bottomRightTexture.name.Equals("Rocks 1") && !this.topLeftTexture.name.Equals("Rocks 1") && !this.topRightTexture.name.Equals("Rocks 1"))
        {
            GetComponent<MeshRenderer>().material.SetTexture("bottomLeftTexture", this.bottomLeftTexture);
            GetComponent<MeshRenderer>().material.SetFloat("bottomLeftScale", bottomLeftTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("bottomRightTexture", this.bottomRightTexture);
            GetComponent<MeshRenderer>().material.SetFloat("bottomRightScale", bottomRightTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("topLeftTexture", this.topLeftTexture);
            GetComponent<MeshRenderer>().material.SetFloat("topLeftScale", topLeftTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("topRightTexture", this.topRightTexture);
            GetComponent<MeshRenderer>().material.SetFloat("topRightScale", topRightTextureScale);
        }


        // TempJob allocations have to be freed, and Generate allocates them anew on every call.
        vertices.Dispose();
        triangles.Dispose();
        bottomLeftHM.Dispose();
        topLeftHM.Dispose();
        bottomRightHM.Dispose();
        topRightHM.Dispose();
    }

    // -- Storing data to generate
    public void SetData(int chunkSize, Vector2 position, int sewSizeX, int sewSizeZ, float[] bottomLeft, float[] topLeft, float[] bottomRight, float[] topRight, Texture bottomLeftTexture, Texture topLeftTexture, Texture bottomRightTexture, Texture topRightTexture, float bottomLeftTextureScale, float topLeftTextureScale, float bottomRightTextureScale, float topRightTextureScale)
    {
        // Arrays and textures are kept by reference, so Generate reads whatever they hold when it
        // runs.
        this.chunkSize = chunkSize;
        this.position = position;
        this.sewSizeX = sewSizeX;
        this.sewSizeZ = sewSizeZ;
        this.bottomLeft = bottomLeft;
        this.topLeft = topLeft;
        this.bottomRight = bottomRight;
        this.topRight = topRight;

        this.bottomLeftTexture = bottomLeftTexture;
        this.topLeftTexture = topLeftTexture;
        this.bottomRightTexture = bottomRightTexture;
        this.topRightTexture = topRightTexture;

        this.bottomLeftTextureScale = bottomLeftTextureScale;
        this.topLeftTextureScale = topLeftTextureScale;
        this.bottomRightTextureScale = bottomRightTextureScale;
        this.topRightTextureScale = topRightTextureScale;

    }
}
