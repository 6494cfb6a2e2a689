/*
 * Produces Perlin-based height and biome values. GenerateNoiseMap sums several octaves of
 * Mathf.PerlinNoise into a flat height array, and GenerateBiomeMap takes one raw sample per cell
 * into a 2D array. NoiseParallelJob repeats the octave sum for one array index per Execute call so
 * it can run through the Unity job system. The static methods and the job share no state, and the
 * job reproduces the same coordinates only while its literal 100000 matches offsetRectifier.
 */
using UnityEngine;
using Unity.Jobs;
using Unity.Collections;

public static class Noise
{
    private static int offsetRectifier = 100000;

    public static float[] GenerateNoiseMap(int width, int height, float scale, float verticalScale, float offsetX, float offsetY, int octaves, float persistance, float lacunarity, float heightOffset)
	{
		// A zero scale would make the coordinate division divide by zero, so it is swapped for a
		// tiny value.
		if(scale == 0)
        {
            scale = 0.0001f;
        }

		// Laid out by x first: cell (x, y) sits at x * height + y, so with height 4 cell (2, 1) is
		// index 9.
		float[] heightMap = new float[width * height];
		for(int x = 0; x < width; x++)
        {
			for(int y = 0; y < height; y++)
            {
				float frequency = 1;
				float amplitude = verticalScale;
				float perlinValue = 0;

				// Each octave adds finer, weaker detail. With verticalScale 10, persistance 0.5,
				// lacunarity 2 and 3 octaves, the amplitudes are 10, 5 and 2.5, so the sum stays
				// within ±17.5 before heightOffset is added.
				for(int i = 0; i < octaves; i++)
                {
					float xCoord = ((x+offsetRectifier) + offsetX) / scale * frequency;
					float yCoord = ((y+offsetRectifier) + offsetY) / scale * frequency;
					
					// Stretches the 0..1 Perlin output to -1..1 so octaves can cancel as well as
					// add.
					float noiseVal = Mathf.PerlinNoise(xCoord, yCoord) * 2 - 1;
					perlinValue += noiseVal * amplitude;

					amplitude *= persistance;
					frequency *= lacunarity;
                }
					
				heightMap[x * height + y] = perlinValue + heightOffset;
            }
        }

        return heightMap;
	}

	/// <summary>
	/// Unlike GenerateNoiseMap, there is no offset and no zero-scale guard, and samples stay in the
	/// 0..1 range of Mathf.PerlinNoise.
	/// </summary>
	public static float[,] GenerateBiomeMap(int width, int height, float scale)
	{
		float[,] biomeMap = new float[width, height];
		for(int x = 0; x < width; x++)
        {
			for(int y = 0; y < height; y++)
            {
				float xCoord = x / scale;
				float yCoord = y / scale;
				float sample = Mathf.PerlinNoise(xCoord, yCoord);
				biomeMap[x, y] = sample;
			}
        }

		return biomeMap;
	}

}



public struct NoiseParallelJob : IJobParallelFor
{
	[ReadOnly]
	public int dim;
    [ReadOnly]
    public int octaves;
    [ReadOnly]
    public float scale;
    [ReadOnly]
    public float verticalScale;
    [ReadOnly]
    public float offsetX;
    [ReadOnly]
    public float offsetY;
    [ReadOnly]
    public float persistance;
    [ReadOnly]
    public float lacunarity;

    public NativeArray<float> hm;

    public void Execute(int index)
    {
        if (scale == 0)
        {
            scale = 0.0001f;
        }

        float frequency = 1;
        float amplitude = verticalScale;
        float perlinValue = 0;

        for (int i = 0; i < octaves; i++)
        {
            // index / dim gives x and index % dim gives y, which matches the x * height + y layout
            // of GenerateNoiseMap for a square dim by dim map. heightOffset is not applied here.
            float xCoord = ((index / dim + 100000) + offsetX) / scale * frequency;
            float yCoord = ((index % dim + 100000) + offsetY) / scale * frequency;

            float noiseVal = Mathf.PerlinNoise(xCoord, yCoord) * 2 - 1;
            perlinValue += noiseVal * amplitude;

            amplitude *= persistance;
            frequency *= lacunarity;
        }

        hm[index] = perlinValue;
    }
}
