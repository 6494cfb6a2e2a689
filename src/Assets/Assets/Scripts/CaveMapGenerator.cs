/*
 * A base for cave generators. Start runs GenerateMap, which subclasses build from a seeded random
 * fill followed by a set number of smoothing passes.
 */
using UnityEngine;

public abstract class CaveMapGenerator : MonoBehaviour {

	public string seed = "seed";

	[Range(0, 100)]
	public int randomFillPercent;
	public int smoothing;

	public abstract void GenerateMap();

	public abstract void RandomFillMap();

	public abstract void SmoothMap();

	void Start() {
		GenerateMap ();
	}

	public void SetRandomFillPercentage(int randomFillPercentage) {
		this.randomFillPercent = randomFillPercentage;
	}
}
