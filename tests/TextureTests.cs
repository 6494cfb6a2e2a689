/*
 * Checks that two scenes draw a 256 by 128 texture whose pixels match Noise.GenerateBiomeMap
 * colours or mirrored Mathf.PerlinNoise greys, size their renderer to 256 by 1 by 128, and swap in
 * a new texture after the scale field changes. Each test builds its scene with TextureScenes,
 * advances frames with Engine.Run and reads the texture back from the renderer's shared material.
 */
using StandIn;
using UnityEngine;
using Xunit;

// The biome map texture and the Perlin noise texture, on a texture that is not square.
public class TextureTests
{
	private static Texture2D Drawn(Renderer plane) => (Texture2D)plane.sharedMaterial.mainTexture;

	private static void AssertBiomeColours(Texture2D texture, float scale)
	{
		float[,] biomes = Noise.GenerateBiomeMap(256, 128, scale);
		for (int x = 0; x < 256; x++)
		{
			for (int y = 0; y < 128; y++)
			{
				// Values under 0.4 must be yellow, under 0.6 red, else green; a value of 0.5 fails
				// the first test and passes the second, so it must be red.
				Assert.Equal(biomes[x, y] < 0.4f ? Color.yellow : biomes[x, y] < 0.6f ? Color.red : Color.green, texture.GetPixel(x, y));
			}
		}
	}

	[Fact]
	public void BiomeTextureColoursEachPixelByItsBiomeAndRedrawsOnceWhenTheScaleChanges()
	{
		BiomeDemoTexture generator = TextureScenes.BiomeTexture();
		Engine.Run(2);
		Texture2D texture = Drawn(generator.textureRenderer);

		Assert.Equal((256, 128), (texture.width, texture.height));
		AssertBiomeColours(texture, 20);
		Assert.Equal(new Vector3(256, 1, 128), generator.textureRenderer.transform.localScale);

		generator.scale = 35;
		Engine.Run(1);
		Texture2D redrawn = Drawn(generator.textureRenderer);
		Assert.NotSame(texture, redrawn);
		// Three more frames at an unchanged scale must keep the same texture object, which shows
		// it redrew only once.
		Engine.Run(3);
		Assert.Same(redrawn, Drawn(generator.textureRenderer));
		AssertBiomeColours(redrawn, 35);
	}

	[Fact]
	public void NoiseTextureHoldsTheReversedGreyNoiseWithPointFilterAndRedrawsWhenTheScaleChanges()
	{
		PerlinNoiseTextureGenerator generator = TextureScenes.NoiseTexture();
		Engine.Run(2);
		Texture2D texture = Drawn(generator.textureRenderer);

		Assert.Equal((256, 128, FilterMode.Point), (texture.width, texture.height, texture.filterMode));
		for (int x = 0; x < 256; x++)
		{
			for (int y = 0; y < 128; y++)
			{
				// Coordinates run backwards, so pixel (0, 0) samples the noise at (255/20,
				// 127/20), where 20 is the starting scale.
				float grey = Mathf.PerlinNoise((255 - x) / 20f, (127 - y) / 20f);
				Assert.Equal(new Color(grey, grey, grey), texture.GetPixel(x, y));
			}
		}
		Assert.Equal(new Vector3(256, 1, 128), generator.textureRenderer.transform.localScale);

		generator.scale = 35;
		Engine.Run(1);
		Texture2D redrawn = Drawn(generator.textureRenderer);
		Assert.NotSame(texture, redrawn);
		Assert.Equal(Mathf.PerlinNoise(255 / 35f, 127 / 35f), redrawn.GetPixel(0, 0).r);
	}
}
