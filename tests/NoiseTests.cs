using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Noise.GenerateNoiseMap and Noise.GenerateBiomeMap.
public class NoiseTests
{
	[Fact]
	public void NoiseMapIsColumnMajorAndSumsOctavesThenAddsHeightOffset()
	{
		int width = 3, height = 5, octaves = 3;
		float scale = 7.3f, verticalScale = 10, offsetX = 4.5f, offsetY = -2.25f, persistance = 0.5f, lacunarity = 2, heightOffset = 40;

		float[] map = Noise.GenerateNoiseMap(width, height, scale, verticalScale, offsetX, offsetY, octaves, persistance, lacunarity, heightOffset);

		Assert.Equal(width * height, map.Length);
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				float expected = heightOffset;
				float amplitude = verticalScale, frequency = 1;
				for (int octave = 0; octave < octaves; octave++)
				{
					expected += (Mathf.PerlinNoise((x + 100000 + offsetX) / scale * frequency, (y + 100000 + offsetY) / scale * frequency) * 2 - 1) * amplitude;
					amplitude *= persistance;
					frequency *= lacunarity;
				}
				Assert.Equal(expected, map[x * height + y], 3);
			}
		}
	}

	[Fact]
	public void NoiseMapWithScaleZeroStaysFinite()
	{
		float[] map = Noise.GenerateNoiseMap(4, 4, 0, 1, 0.3f, 0.7f, 2, 0.5f, 2, 0);

		Assert.All(map, value => Assert.True(float.IsFinite(value)));
	}

	[Fact]
	public void BiomeMapHoldsVaryingValuesWithinZeroAndOne()
	{
		float[,] biomeMap = Noise.GenerateBiomeMap(40, 30, 6.5f);
		float[] values = biomeMap.Cast<float>().ToArray();

		Assert.Equal(40, biomeMap.GetLength(0));
		Assert.Equal(30, biomeMap.GetLength(1));
		Assert.All(values, value => Assert.InRange(value, 0f, 1f));
		Assert.True(values.Max() - values.Min() > 0.3f);
		Assert.Equal(Mathf.PerlinNoise(17 / 6.5f, 9 / 6.5f), biomeMap[17, 9]);
	}
}
