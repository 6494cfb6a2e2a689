/*
 * Builds a 2D cave grid where 1 is wall and 0 is floor. It does a seeded random fill, runs the
 * smoothing passes, then adds a wall frame borderSize thick. When renderMesh is set, the result
 * goes to the assigned mesh generator, which must be a CaveMeshGenerator2D.
 */
using System;
using UnityEngine;

public class CaveMapGenerator2D : CaveMapGenerator {

	public int width = 100;
	public int height = 100;
	public int borderSize = 1;

	public Renderer textureRenderer;

	public bool useRandomDimensions;
	public bool renderMesh, renderPlane;

	private int[,] map;

	public CaveMeshGenerator meshGen;

	public override void GenerateMap() {
		map = new int[width + borderSize * 2, height + borderSize * 2];

		RandomFillMap ();

		for (int i = 0; i < smoothing; i++) {
			SmoothMap ();
		}

		// Cells outside the inner width-by-height region are walls, so the cave is closed. For
		// example, width 100 with borderSize 1 gives 102 columns, with columns 0 and 101 solid.
		int[,] borderedMap = new int[width + borderSize * 2, height + borderSize * 2];

		for (int i = 0; i < width + borderSize * 2; i++) {
			for (int j = 0; j < height + borderSize * 2; j++) {
				if (i >= borderSize && i < width + borderSize && j >= borderSize && j < height + borderSize) {
					borderedMap [i, j] = map [i - borderSize, j - borderSize];
				} else {
					borderedMap [i, j] = 1;
				}
			}
		}

		map = borderedMap;

		Debug.Log ("map" + map.GetHashCode ());

		if (renderMesh) {
			((CaveMeshGenerator2D)meshGen).SetMap (map);
			((CaveMeshGenerator2D)meshGen).GenerateMesh ();
		}
	}

	public override void RandomFillMap() {

		System.Random psuedoRandom = new System.Random (seed.GetHashCode ());

		for (int i = 0; i < width; i++) {
			for (int j = 0; j < height; j++) {
				// Next(0, 100) yields 0 to 99, so randomFillPercent 0 makes no walls and 100 makes
				// every cell a wall.
				map [i, j] = (psuedoRandom.Next (0, 100) < randomFillPercent) ? 1 : 0;
			}
		}
	}

	public override void SmoothMap () {
		// Writing into a fresh array means every cell is judged on the previous pass, not on cells
		// already changed in this one.
		int[,] newMap = new int[width, height];

		for (int i = 0; i < width; i++) {
			for (int j = 0; j < height; j++) {
				int neighbourWallCount = NeighbourWallCount (i, j);

				// A wall survives if at least 4 of its 8 neighbours are walls. A floor becomes a
				// wall if at least 5 are.
				if (map [i, j] == 1 && neighbourWallCount >= 4 || map [i, j] == 0 && neighbourWallCount >= 5) {
					newMap [i, j] = 1;
				} else {
					newMap [i, j] = 0;
				}
			}
		}

		map = newMap;
	}

	private int NeighbourWallCount(int x, int y) {
		int wallCount = 0;

		for (int i = x - 1; i <= x + 1; i++) {
			for (int j = y - 1; j <= y + 1; j++) {
				if (i >= 0 && i < width && j >= 0 && j < height) {
					if (i != x || j != y) {
						wallCount += map [i, j];
					}
				} else {
					// Cells past the edge count as walls, which pushes walls toward the map's
					// edges.
					wallCount++;
				}
			}
		}

		return wallCount;
	}

	public void SetDimensions(int w, int h) {
		this.width = w;
		this.height = h;
	}
}
