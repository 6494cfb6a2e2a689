/*
 * Builds a plane with its own material and a biome-map or Perlin-noise texture generator that
 * draws on it. For scales 20 and 35 it sets the scale, runs five frames and prints the texture
 * found on the plane's material: colour counts for the biome map, the range of the red channel for
 * the noise.
 */
using System;
using System.Linq;
using StandIn;
using UnityEngine;

// The texture scenes: a biome map and a Perlin noise texture drawn on a plane, redrawn when the scale changes.
public static class TextureScenes
{
	public static MeshRenderer Plane()
	{
		MeshRenderer plane = new GameObject("Plane").AddComponent<MeshRenderer>();
		plane.sharedMaterial = new Material("Plane");
		return plane;
	}

	public static BiomeDemoTexture BiomeTexture()
	{
		// Resets the engine here, so the builder alone gives an empty scene holding just this
		// generator and its plane.
		Engine.Reset();
		BiomeDemoTexture generator = new GameObject("Biome Map").AddComponent<BiomeDemoTexture>();
		generator.textureRenderer = Plane();
		generator.width = 256;
		generator.height = 128;
		generator.scale = 20;
		generator.hillsThreshold = 0.4f;
		generator.mountainsThreshold = 0.6f;
		return generator;
	}

	public static PerlinNoiseTextureGenerator NoiseTexture()
	{
		Engine.Reset();
		PerlinNoiseTextureGenerator generator = new GameObject("Noise Texture").AddComponent<PerlinNoiseTextureGenerator>();
		generator.textureRenderer = Plane();
		generator.width = 256;
		generator.height = 128;
		generator.scale = 20;
		return generator;
	}

	/// <summary>
	/// Reads pixels row by row: index i maps to x = i % width and y = i / width, so with width 256
	/// index 300 is pixel (44, 1).
	/// </summary>
	public static Color[] Pixels(Texture2D texture) =>
		Enumerable.Range(0, texture.width * texture.height).Select(i => texture.GetPixel(i % texture.width, i / texture.width)).ToArray();

	public static void RunBiomeTexture()
	{
		BiomeDemoTexture generator = BiomeTexture();
		foreach (float scale in new[] { 20f, 35f })
		{
			generator.scale = scale;
			Engine.Run(5);
			Texture2D texture = (Texture2D)generator.textureRenderer.sharedMaterial.mainTexture;
			Color[] pixels = Pixels(texture);
			// Equals compares all four channels exactly, so a pixel counts only if it matches that
			// colour field for field.
			Console.WriteLine($"Biome map, scale {scale}: {texture.width} x {texture.height}, {pixels.Count(p => p.Equals(Color.yellow))} yellow, {pixels.Count(p => p.Equals(Color.red))} red, {pixels.Count(p => p.Equals(Color.green))} green; plane scale {generator.textureRenderer.transform.localScale}");
		}
	}

	public static void RunNoiseTexture()
	{
		PerlinNoiseTextureGenerator generator = NoiseTexture();
		foreach (float scale in new[] { 20f, 35f })
		{
			generator.scale = scale;
			Engine.Run(5);
			Texture2D texture = (Texture2D)generator.textureRenderer.sharedMaterial.mainTexture;
			Color[] pixels = Pixels(texture);
			Console.WriteLine($"Noise texture, scale {scale}: {texture.width} x {texture.height}, grey {pixels.Min(p => p.r):F3}..{pixels.Max(p => p.r):F3}, filter {texture.filterMode}; plane scale {generator.textureRenderer.transform.localScale}");
		}
	}
}
