/*
 * Builds the mesh strip that fills the z gap between a bottom and a top neighbouring chunk.
 * SetData hands over two height patches of chunkSize * sewSizeZ samples, plus each side's texture
 * and scale. Generate copies the patches into native arrays, and VerticesJob blends the two
 * heights across the gap and places the vertices. TrianglesJob then stitches rows of sewSizeZ
 * vertices, and Generate fills in this renderer's instance of vsSewingMat. Every native array
 * lives only for the duration of Generate.
 */
using Unity.Collections;
using UnityEngine;
using Unity.Jobs;

public class VSMeshGenerator : MonoBehaviour
{
    #region References
    public SurfaceGenerator surfaceGenerator;
    private int chunkSize;
    private float[] bottomChunkHeightMap;
    private float[] topChunkHeightMap;
    #endregion

    #region Algoritmo
    private NativeArray<Vector3> vertices;
    private NativeArray<int> triangles;
    private NativeArray<float> bottomHM;
    private NativeArray<float> topHM;
    private Texture bottomTexture;
    private Texture topTexture;
    private float bottomTextureScale;
    private float topTextureScale;
    #endregion

    #region Propiedades del mapa de alturas Algoritmo
    // Row, Column (position)
    public Vector2 position;
    private int sewSizeX;
    private int sewSizeZ;
    #endregion

    public void Generate()
    {
        surfaceGenerator = FindObjectOfType<SurfaceGenerator>();
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        // Vertices form chunkSize rows along x, each of sewSizeZ vertices along z.
        vertices = new NativeArray<Vector3>((sewSizeZ) * (chunkSize), Allocator.TempJob);
        triangles = new NativeArray<int>((sewSizeZ) * ((chunkSize) - 1) * 2 * 3, Allocator.TempJob);
        bottomHM = new NativeArray<float>(chunkSize * sewSizeZ, Allocator.TempJob);
        topHM = new NativeArray<float>(chunkSize * sewSizeZ, Allocator.TempJob);

        // Reads chunkSize * sewSizeZ entries from each managed map, so both must hold at least
        // that many or this throws.
        for (int i = 0; i < chunkSize * sewSizeZ; ++i)
        {
            bottomHM[i] = bottomChunkHeightMap[i];
            topHM[i] = topChunkHeightMap[i];
        }

        var verticesHandle = new VerticesJob()
        {
            verticesResult = vertices,
            position = this.position,
            chunkSize = this.chunkSize,
            sewSizeX = this.sewSizeX,
            sewSizeZ = this.sewSizeZ,
            bottomChunkHeightMap = bottomHM,
            topChunkHeightMap = topHM,
        }.Schedule(chunkSize * sewSizeZ, 100);
        verticesHandle.Complete();

        mesh.vertices = vertices.ToArray();

        // The row length passed as chunkSize is sewSizeZ, because the strip's rows run along z.
        var trianglesHandle = new TrianglesJob()
        {
            trianglesResult = triangles,
            chunkSize = sewSizeZ
        }.Schedule(vertices.Length - (sewSizeZ + 1), 100);
        trianglesHandle.Complete();

        mesh.triangles = triangles.ToArray();
        mesh.RecalculateNormals();

        // Reading renderer.material after assigning it gives this renderer its own instance, so
        // the values set below do not change vsSewingMat for other strips.
        GetComponent<MeshRenderer>().material = surfaceGenerator.vsSewingMat;
        GetComponent<MeshRenderer>().material.SetInt("sewChunk", 2);
        GetComponent<MeshRenderer>().material.SetInt("yPosition", (int)position.y);
        GetComponent<MeshRenderer>().material.SetInt("chunkSize", chunkSize);
        GetComponent<MeshRenderer>().material.SetInt("sewSizeZ", sewSizeZ);

        // If either side's texture is named "Rocks 1", that texture and its scale fill both slots,
        // the top one winning when both are; otherwise each slot gets its own side's texture and
        // scale.
        if (bottomTexture.name.Equals("Rocks 1"))
        {
            GetComponent<MeshRenderer>().material.SetTexture("bottomTexture", bottomTexture);
            GetComponent<MeshRenderer>().material.SetFloat("bottomScale", bottomTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("topTexture", bottomTexture);
            GetComponent<MeshRenderer>().material.SetFloat("topScale", bottomTextureScale);
        }
        if (topTexture.name.Equals("Rocks 1"))
        {
            GetComponent<MeshRenderer>().material.SetTexture("topTexture", topTexture);
            GetComponent<MeshRenderer>().material.SetFloat("topScale", topTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("bottomTexture", topTexture);
            GetComponent<MeshRenderer>().material.SetFloat("bottomScale", topTextureScale);
        }
        if (!bottomTexture.name.Equals("Rocks 1") && !topTexture.name.Equals("Rocks 1"))
        {
            GetComponent<MeshRenderer>().material.SetTexture("bottomTexture", bottomTexture);
            GetComponent<MeshRenderer>().material.SetFloat("bottomScale", bottomTextureScale);
            GetComponent<MeshRenderer>().material.SetTexture("topTexture", topTexture);
            GetComponent<MeshRenderer>().material.SetFloat("topScale", topTextureScale);
        }

        bottomHM.Dispose();
        topHM.Dispose();
        vertices.Dispose();
        triangles.Dispose();
    }

    /// <summary>
    /// Must precede Generate; the arrays are kept by reference and copied only when Generate runs.
    /// </summary>
    public void SetData(int chunkSize, Vector2 position, int sewSizeX, int sewSizeZ, float[] bottomChunkHeightMap, float[] topChunkHeightMap, Texture bottomTexture, Texture topTexture, float bottomTextureScale, float topTextureScale)
    {
        this.chunkSize = chunkSize;
        this.position = position;
        this.sewSizeX = sewSizeX;
        this.sewSizeZ = sewSizeZ;
        this.bottomChunkHeightMap = bottomChunkHeightMap;
        this.topChunkHeightMap = topChunkHeightMap;
        this.bottomTexture = bottomTexture;
        this.topTexture = topTexture;
        this.bottomTextureScale = bottomTextureScale;
        this.topTextureScale = topTextureScale;
    }

    #region Jobs
    /// <summary>
    /// i = index / sewSizeZ steps along x and j = index % sewSizeZ along z; the height goes
    /// linearly from the bottom patch at j = 0 to the top patch at j = sewSizeZ - 1.
    /// </summary>
    private struct VerticesJob : IJobParallelFor
    {
        [ReadOnly] public NativeArray<float> bottomChunkHeightMap;
        [ReadOnly] public NativeArray<float> topChunkHeightMap;
        [ReadOnly] public Vector2 position;
        [ReadOnly] public int chunkSize;
        [ReadOnly] public int sewSizeX;
        [ReadOnly] public int sewSizeZ;
        [ReadOnly] public int sewResolutionZ;
        public NativeArray<Vector3> verticesResult;

        public void Execute(int index)
        {
            var i = index / sewSizeZ;
            var j = index % sewSizeZ;

            // Max guards sewSizeZ 1, where w stays 1 and only the bottom patch counts; with
            // sewSizeZ 5, j = 2 gives w = 0.5, the mean of both heights.
            var w = 1 - ((float)j / System.Math.Max(sewSizeZ - 1, 1));
            var h = bottomChunkHeightMap[index] * w + topChunkHeightMap[index] * (1 - w);

            // Depende de si es izquierda/derecha | arriba/abajo | inferior izq... o superior der...
            var x = (position.x * (chunkSize - 1)) - (chunkSize / 2) + i + position.x * (sewSizeX - 1) + 1;
            var z = (position.y * (chunkSize - 1)) + (chunkSize / 2) + j + position.y * (sewSizeZ - 1);
            // For even chunkSize these match TerrainMeshGenerator's vertices: chunkSize 4 and
            // sewSizeZ 3 at position.y 0 give z 2 to 4, the last row of the chunk at position.y 0
            // and the first row of the one at position.y 1.
            verticesResult[index] = new Vector3(x, h, z);
        }
    }

    /// <summary>
    /// Same cell stitching as in TerrainMeshGenerator, with chunkSize as the row length: cell =
    /// index - index / chunkSize, six entries each.
    /// </summary>
    private struct TrianglesJob : IJobParallelFor
    {
        [ReadOnly] public int chunkSize;
        [NativeDisableParallelForRestriction] public NativeArray<int> trianglesResult;

        public void Execute(int index)
        {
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
