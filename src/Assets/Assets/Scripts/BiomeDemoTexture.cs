/*
 * Colours a width-by-height texture from a noise map using two thresholds and shows it on a
 * renderer scaled to the map's size. Start draws it once. Update redraws whenever scale differs
 * from the value it saw on the previous frame, which is kept in s.
 */
using UnityEngine;

public class BiomeDemoTexture : MonoBehaviour {

	public Renderer textureRenderer;
	public int width, height;
	public float scale;

	[Range (0, 1)]
	public float hillsThreshold;
	[Range (0, 1)]
	public float mountainsThreshold;

	private Texture2D texture;

	/// <summary>
	/// Values below hillsThreshold become yellow, values below mountainsThreshold become red, and
	/// the rest become green. For example, with thresholds 0.3 and 0.7, a value of 0.5 is red. The
	/// map must be at least width by height.
	/// </summary>
	public void DrawNoiseMap(float[,] noiseMap) {
		// Each call allocates a new texture, so the previous one is destroyed first to keep
		// textures from piling up.
		Destroy (texture);
		texture = new Texture2D (width, height);

		Color[] colorMap = new Color[width * height];
		for (int i = 0; i < width; i++) {
			for (int j = 0; j < height; j++) {
				if (noiseMap [i, j] < hillsThreshold) {
					// SetPixels expects rows laid end to end, so cell (i, j) goes to index j *
					// width + i.
					colorMap [j * width + i] = Color.yellow;
				} else if (noiseMap [i, j] < mountainsThreshold) {
					colorMap [j * width + i] = Color.red;
				} else {
					colorMap [j * width + i] = Color.green;
				}
					
			}
		}

		texture.SetPixels (colorMap);
		texture.Apply ();

		textureRenderer.sharedMaterial.mainTexture = texture;
		textureRenderer.transform.localScale = new Vector3 (width, 1, height);
	}

	float s = 0;

	// Use this for initialization
	void Start () {
		DrawNoiseMap(Noise.GenerateBiomeMap(width, height, scale));
	}

	void Update() {

		if (s != scale) {
			
			DrawNoiseMap(Noise.GenerateBiomeMap(width, height, scale));
		}
		s = scale;
	}
}
