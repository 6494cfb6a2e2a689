/*
 * Turns a 2D wall map into a height-field mesh with a collider. SetMap must run first, because it
 * stores the map and creates the empty lists. GenerateMesh then lays one vertex per cell, joins
 * neighbouring cells into quads and splits each quad into two triangles. It loads the result into
 * the MeshFilter's mesh and the MeshCollider.
 */
using UnityEngine;
using System.Collections.Generic;

public class CaveMeshGenerator2D : CaveMeshGenerator {

	[Range(-10, 10)]
	public float wallHeight = 3;
	[Range(0.5f, 2)]
	public float mapResolution = 5;

	public float noiseScale = 3;
	public float noiseVerticalScale = 3.26f;

	public int xOffset = -108;
	public int zOffset = 104;

	public bool drawVertices = false;
	public bool drawSquares = false;
	public bool drawLines = false;
	public bool useNoise = false;

	private int[,] map;
	private int width, height;

	private List<Square> squares;
	private List<Vertex> vertices;

	/// <summary>
	/// Vertices are laid out column by column, so cell (i, j) gets index i * height + j, the same
	/// position it takes in vs.
	/// </summary>
	private void BuildVertices() {

		for (int i = 0, index = 0; i < width; i++) {
			for (int j = 0; j < height; j++) {

				bool isWall = map [i, j] == 1;

				// width / 2 is integer division. Cells are spaced mapResolution apart, starting
				// from there.
				float x = -width / 2 + i * mapResolution;
				float z = -height / 2 + j * mapResolution;
				float y = 0;

				if (useNoise) {
					// Scales the coordinates against the map's extent before sampling Perlin noise
					// at the fixed offsets. The noise height applies to floors and walls alike,
					// and walls are additionally raised by wallHeight.
					float noiseX = Normalize01(x * noiseScale, -width / 2, - width / 2 + width - 1);
					float noiseZ = Normalize01(z * noiseScale, -height / 2, -height / 2 + height - 1);
					y = Mathf.PerlinNoise (noiseX + xOffset, noiseZ + zOffset);
				}
				Vector3 vertex;

				if (isWall) {
					vertex = new Vector3(x, y * noiseVerticalScale + wallHeight, z);
				} else {
					vertex = new Vector3 (x, y * noiseVerticalScale, z);
				}

				Vertex vert = new Vertex (vertex, isWall, index);

				vertices.Add (vert);
				vs.Add (vertex);
				index++;
			}
		}
	}

	private void BuildSquares() {

		// Each quad takes cell i, the next cell in its column, and the matching two cells in the
		// next column.
		for (int i = 0; i < (width - 1) * height - 1; i++) {

			// Skips the last cell of each column, because its i + 1 would wrap into the next
			// column. For example, with height 4, i = 3 is bumped to 4.
			if ((i + 1) % height == 0 && i != 0) {
				i++;
			}
				
			Square sq = new Square();

			sq.AddVertex (vertices [i]);
			sq.AddVertex (vertices [i + 1]);

			sq.AddVertex (vertices [i + height]);
			sq.AddVertex (vertices [i + height  + 1]);

			squares.Add (sq);
		}
	}

	private void BuildTriangles() {

		for (int i = 0; i < squares.Count; i++) {

				// The quad's four corners are wound as triangles (0,1,2) and (2,1,3).
				triangles.Add (squares [i].vertices [0].index);
				triangles.Add (squares [i].vertices [1].index);
				triangles.Add (squares [i].vertices [2].index);

				triangles.Add (squares [i].vertices [2].index);
				triangles.Add (squares [i].vertices [1].index);
				triangles.Add (squares [i].vertices [3].index);
		}
	}

	public void GenerateMesh() {

		BuildVertices ();
		BuildSquares ();
	
		BuildTriangles ();

		mesh = GetComponent<MeshFilter> ().mesh;
		mesh.Clear ();
		// 32-bit indices allow more than 65535 vertices. For example, a 300 by 300 map has 90000.
		mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
		mesh.vertices = vs.ToArray ();
		mesh.triangles = triangles.ToArray ();
		mesh.RecalculateNormals ();


		meshCollider = GetComponent<MeshCollider>();
		meshCollider.sharedMesh = mesh;
	}

	/// <summary>
	/// The lists are recreated here, so GenerateMesh needs a fresh SetMap before each run.
	/// </summary>
	public void SetMap(int[,] map) {
		this.map = map;
		width = map.GetLength (0);
		height = map.GetLength (1);


		vs = new List<Vector3>();
		vertices = new List<Vertex> ();
		squares = new List<Square> ();
		triangles = new List<int> ();

		Debug.Log (map.GetHashCode ());
	}

	float Normalize01(float n, float min, float max) {
		return (n - min) / (max - min);
	}

	struct Vertex {
		public Vector3 pos;
		public bool isWall;
		public int index;

		public Vertex(Vector3 pos, bool isWall, int index) {
			this.pos = pos;
			this.isWall = isWall;
			this.index = index;
		}
	}

	struct Square {
		public List<Vertex> vertices;

		/// <summary>
		/// The list is created on first use. Each Square is built in a local, then stored, and the
		/// stored copy holds the same list.
		/// </summary>
		public void AddVertex(Vertex vertex) {
			if (vertices == null) {
				vertices = new List<Vertex> ();
			}
			vertices.Add(vertex);
		}

	}
}
