/*
 * Builds terrain mesh data in parallel, one chunk per job index: each chunk writes
 * chunkSize×chunkSize height-mapped vertices, offset by its grid position, and two triangles per
 * grid cell into its own block of the shared arrays.
 */
using UnityEngine;
using Unity.Jobs;
using Unity.Collections;
using UnityEngine.Rendering;

public struct TerrainMeshGeneratorJob : IJobParallelFor
{
    [ReadOnly] public int chunkSize;
    [ReadOnly] public int sewSizeX;
    [ReadOnly] public int sewSizeZ;

    [ReadOnly] public NativeArray<Vector2> positions;
    [ReadOnly] public NativeArray<float> heightMaps;
    /// <summary>
    /// Each index writes a whole block rather than one element, so the parallel-for restriction is
    /// lifted; the blocks of different chunks don't overlap.
    /// </summary>
    [NativeDisableParallelForRestriction] public NativeArray<Vector3> vertices;
    [NativeDisableParallelForRestriction] public NativeArray<int> triangles;

    public void Execute(int index)
    {
        //2차원 배열로 position 순서를 매기고 동적할당도 못하니 메쉬를 chunkSize x chunkSize로 만들어놓고
        //포지션을 이용해서 위치를 이동하는 식으로 처리
        //버텍스, 트라이앵글 값을 채워줌
        for (int i = 0; i < chunkSize; i++)
        {
            for (int j = 0; j < chunkSize; j++)
            {
                // Chunks step by chunkSize-1 plus the sew size, so with zero sew neighbouring
                // chunks share an edge row of vertices.
                vertices[chunkSize * chunkSize * index + i* chunkSize + j] = new Vector3(
                    i + (sewSizeX + chunkSize-1) * positions[index].x - (chunkSize / 2 - 1),
                    heightMaps[chunkSize * chunkSize * index + i * chunkSize + j],
                    j + (sewSizeZ + chunkSize-1) * positions[index].y - (chunkSize / 2 - 1));
            }
        }

        //버텍스와 비슷한 방식으로 채우기
        for (int i = 0, j = 0; i < chunkSize * chunkSize - chunkSize - 1; i++)
        {
            // This skips the last column. With chunkSize 4, i jumps 3→4 and 7→8, giving quads at
            // 0,1,2,4,5,6,8,9,10.
            if ((i+1)%chunkSize == 0)
            {
                i++;
            }
            // Triangle indices are local to the chunk and are not offset by its vertex block.
            triangles[(chunkSize - 1)*(chunkSize - 1) * 6 * index + j+0] = i;
            triangles[(chunkSize - 1) * (chunkSize - 1) * 6 * index + j+1] = i + 1;
            triangles[(chunkSize - 1) * (chunkSize - 1) * 6 * index + j+2] = i + chunkSize;
            triangles[(chunkSize - 1) * (chunkSize - 1) * 6 * index + j+3] = i + chunkSize;
            triangles[(chunkSize - 1) * (chunkSize - 1) * 6 * index + j+4] = i + 1;
            triangles[(chunkSize - 1) * (chunkSize - 1) * 6 * index + j+5] = i + chunkSize + 1;
            j += 6;
        }
    }
}
