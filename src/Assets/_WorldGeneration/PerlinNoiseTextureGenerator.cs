/*
 * Renders a grayscale Perlin noise texture onto the shared material of textureRenderer. It
 * rebuilds the texture whenever scale changes at runtime, keeping the last value it used in
 * currentScale.
 */
using UnityEngine;

public class PerlinNoiseTextureGenerator : MonoBehaviour
{
    public int width;
    public int height;
    public Renderer textureRenderer;
    public float scale;
    private float currentScale;
    private Texture2D texture;

    // Start is called before the first frame update
    void Start()
    {
        currentScale = scale;
        GenerateTexture();   
    }

    private void Update()
    {
        if(currentScale != scale)
        {
            GenerateTexture();
            currentScale = scale;
        }
    }

    private void GenerateTexture()
    {
        // Frees the previous texture before replacing it; on the first call texture is still null.
        Destroy(texture);
        texture = new Texture2D(width, height);
        Color[] pixels = new Color[width * height];

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                float sample = Mathf.PerlinNoise(x / scale, y / scale);
                // Pixels are stored by y first, as SetPixels expects. The reverse below then flips
                // both axes, turning the image 180 degrees.
                pixels[y * width + x] = new Color(sample, sample, sample);
            }
        }

        System.Array.Reverse(pixels);
        texture.SetPixels(pixels);
        texture.filterMode = FilterMode.Point;
        texture.Apply();

        textureRenderer.sharedMaterial.mainTexture = texture;
        // Stretches the renderer to one unit per pixel.
        textureRenderer.transform.localScale = new Vector3(width, 1, height);
    }
}
