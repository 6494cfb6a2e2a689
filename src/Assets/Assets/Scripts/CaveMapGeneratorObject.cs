/*
 * Sets up and drives a cave generator at runtime. Start adds a 2D or 3D generator to this object
 * and copies the size, fill, smoothing and seed into it. The added component's own Start then
 * builds the first map. A right click re-applies these settings and calls GenerateMap again.
 */
using System;
using UnityEngine;

public class CaveMapGeneratorObject : MonoBehaviour {

	public CaveMapGenerator mapGen;

	public string seed = "seed";

	public bool useRandomSeed = false;
	public bool useRandomDimensions = false;
	public int dimensions = 100;
	[Range(0, 100)]
	public int randomFillPercentage = 50;
	public int smoothing = 0;

	public bool use3D = false;

	void Start() {
		if (useRandomSeed) {
			// A time-based string, so the seed changes from run to run.
			seed = Time.realtimeSinceStartup.ToString();
		}

		if (!use3D) {
			mapGen = gameObject.AddComponent (typeof(CaveMapGenerator2D)) as CaveMapGenerator2D;
			if (useRandomDimensions) {
				(mapGen as CaveMapGenerator2D).SetDimensions (UnityEngine.Random.Range (100, 300), UnityEngine.Random.Range (100, 300));
			} else {
				(mapGen as CaveMapGenerator2D).SetDimensions (dimensions, dimensions);
			}
		} else {
			mapGen = gameObject.AddComponent (typeof(CaveMapGenerator3D)) as CaveMapGenerator3D;
			if (useRandomDimensions) {
				(mapGen as CaveMapGenerator3D).SetDimensions (UnityEngine.Random.Range (100, 300), UnityEngine.Random.Range (100, 300), UnityEngine.Random.Range (100, 300));
			} else {
				(mapGen as CaveMapGenerator3D).SetDimensions (dimensions, dimensions, dimensions);
			}
		}
		mapGen.randomFillPercent = randomFillPercentage;
		mapGen.smoothing = smoothing;
		if (useRandomSeed) {
			// A fresh time string is read here rather than reusing the seed field set above.
			mapGen.seed = Time.realtimeSinceStartup.ToString();
		} else {
			mapGen.seed = seed;
		}
	}

	void Update() {
		if (Input.GetMouseButtonDown(1)) {
			if (!use3D) {
				if (useRandomDimensions) {
					(mapGen as CaveMapGenerator2D).SetDimensions (UnityEngine.Random.Range (100, 300), UnityEngine.Random.Range (100, 300));
				} else {
					(mapGen as CaveMapGenerator2D).SetDimensions (dimensions, dimensions);
				}
			} else {
				// The 3D generator destroys itself after building, so a new one is added when the
				// old one is gone.
				if (!mapGen) {
					mapGen = gameObject.AddComponent (typeof(CaveMapGenerator3D)) as CaveMapGenerator3D;
				}
				if (useRandomDimensions) {
					(mapGen as CaveMapGenerator3D).SetDimensions (UnityEngine.Random.Range (100, 300), UnityEngine.Random.Range (100, 300), UnityEngine.Random.Range (100, 300));
				} else {
					(mapGen as CaveMapGenerator3D).SetDimensions (dimensions, dimensions, dimensions);
				}
			}
			mapGen.randomFillPercent = randomFillPercentage;
			mapGen.smoothing = smoothing;
			if (useRandomSeed) {
				mapGen.seed = Time.time.ToString();
			} else {
				mapGen.seed = seed;
			}
			mapGen.GenerateMap ();
		}
	}
}
