/*
 * The 3D version of the cave grid. It does a seeded fill of a width-by-height-by-depth volume,
 * smooths over 26 neighbours, and adds a solid frame borderSize thick. The bordered map goes to a
 * MeshGenerator3D, which is added to this object if none is assigned. This component then destroys
 * itself, and its OnDestroy also destroys meshGen.
 */
using UnityEngine;

public class CaveMapGenerator3D : CaveMapGenerator {

	public int width = 10;
	public int height = 10;
	public int depth = 10;
	public int borderSize = 3;

	public CaveMeshGenerator meshGen;

	private int[,,] map;

	public override void GenerateMap() {
		map = new int[width, height, depth];

		RandomFillMap ();

		for (int i = 0; i < smoothing; i++) {
			SmoothMap ();
		}

		int[,,] borderedMap = new int[width + borderSize * 2, height + borderSize * 2, depth + borderSize * 2];

		for (int i = 0; i < width + borderSize * 2; i++) {
			for (int j = 0; j < height + borderSize * 2; j++) {
				for (int k = 0; k < depth + borderSize * 2; k++) {
					if (i >= borderSize && i < width + borderSize && j >= borderSize && j < height + borderSize && k >= borderSize && k < depth + borderSize) {
						borderedMap [i, j, k] = map [i - borderSize, j - borderSize, k - borderSize];
					} else {
						borderedMap [i, j, k] = 1;
					}
				}
			}
		}

		map = borderedMap;

		// Unity's object test also treats a destroyed component as missing.
		if (!meshGen) {
			meshGen = gameObject.AddComponent (typeof(MeshGenerator3D)) as MeshGenerator3D;
		}
		((MeshGenerator3D)meshGen).SetMap (map);
		((MeshGenerator3D)meshGen).GenerateMesh ();

		// Destroy takes effect at the end of the frame, after the mesh above has been built.
		Destroy (this);
	}

	public override void RandomFillMap() {

		System.Random psuedoRandom = new System.Random (seed.GetHashCode ());

		for (int i = 0; i < width; i++) {
			for (int j = 0; j < height; j++) {
				for (int k = 0; k < depth; k++) {
					map [i, j, k] = (psuedoRandom.Next (0, 100) < randomFillPercent) ? 1 : 0;
				}
			}
		}
	}

	public override void SmoothMap () {
		int[,,] newMap = new int[width, height, depth];

		for (int i = 0; i < width; i++) {
			for (int j = 0; j < height; j++) {
				for (int k = 0; k < depth; k++) {
					int neighbourWallCount = NeighbourWallCount (i, j, k);

					// Of 26 neighbours, a wall survives with at least 13 walls and a floor becomes
					// a wall with at least 14.
					if (map [i, j, k] == 1 && neighbourWallCount >= 13 || map [i, j, k] == 0 && neighbourWallCount >= 14) {
						newMap [i, j, k] = 1;
					} else {
						newMap [i, j, k] = 0;
					}
				}
			}
		}

		map = newMap;
	}

	private int NeighbourWallCount(int x, int y, int z) {
		int wallCount = 0;

		for (int i = x - 1; i <= x + 1; i++) {
			for (int j = y - 1; j <= y + 1; j++) {
				for (int k = z - 1; k <= z + 1; k++) {
					if (i >= 0 && i < width && j >= 0 && j < height && k >= 0 && k < depth) {
						if (i != x || j != y || k != z) {
							wallCount += map [i, j, k];
						}
					} else {
						// Out-of-range cells count as walls. A corner cell therefore starts with
						// 19 wall neighbours from outside the volume alone, since only 7 of its
						// neighbours are in range.
						wallCount++;
					}
				}
			}
		}

		return wallCount;
	}

	public void SetDimensions(int w, int h, int d) {
		this.width = w;
		this.height = h;
		this.depth = d;
	}

	private void OnDestroy() {
		Destroy (meshGen);
	}
}
