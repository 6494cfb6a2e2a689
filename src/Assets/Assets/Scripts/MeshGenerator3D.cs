/*
 * Turns a 3D wall map into a mesh of unit cubes with a collider. SetMap stores the map and creates
 * empty lists. GenerateMesh then places a grid point per cell and builds a cube of eight fresh
 * vertices and twelve triangles around each wall point. It then loads the mesh and collider and
 * removes this component, leaving the mesh in place.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MeshGenerator3D : CaveMeshGenerator {
	private int width;
	private int height;
	private int depth;

	private int[,,] map;

	private List<Vertex> vertices;
	private List<Cube> cubes;

	public void GenerateMesh() {
		BuildVertices ();
		BuildCubes ();

		mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
		mesh.vertices = vs.ToArray();
		mesh.triangles = triangles.ToArray ();
		mesh.RecalculateNormals ();

		meshCollider = GetComponent<MeshCollider>();
		meshCollider.sharedMesh = mesh;

		// The component is removed at the end of the frame, but the mesh stays on the MeshFilter
		// and the collider.
		Destroy (this);
	}

	private void BuildVertices() {
		for (int i = 0, index = 0; i < width; i++) {
			for (int j = 0; j < height; j++) {
				for (int k = 0; k < depth; k++) {
					bool isWall = map[i, j, k] == 1;
					// Cells are one unit apart, centred by integer halving of each dimension.
					Vector3 position = new Vector3(-width / 2 + i, -height / 2 + j, -depth / 2 + k);

					Vertex vert = new Vertex (position, isWall, index);

					vertices.Add (vert);
					index++;
				}
			}
		}
	}

	private void BuildCubes() {
		// Every wall cell gets a full cube, including faces between neighbouring walls.
		for (int i = 0; i < vertices.Count; i++) {
			if (vertices [i].isWall) {
				Cube cube = new Cube (vertices[i].pos);
				cubes.Add (cube);
			}
		}

		for (int j = 0; j < cubes.Count; j++) {
			// The corner number is k * 4 + l * 2 + m. So corner 0 is (-x,-y,-z), corner 3 is
			// (-x,+y,+z) and corner 7 is (+x,+y,+z).
			for (int k = 0, index = 0; k < 2; k++) {
				for (int l = 0; l < 2; l++) {
					for (int m = 0; m < 2; m++) {
						// The index is vs.Count, so each corner's index matches where its position
						// is added to vs. Cubes do not share vertices.
						Vertex v = new Vertex(cubes[j].pos + new Vector3(-0.5f + k ,-0.5f + l, -0.5f + m), true, vs.Count);
						// cubes[j] returns a copy of the struct, but the copy holds the same list,
						// so the added corner reaches the stored cube.
						cubes[j].AddVertex(v);
						vs.Add (v.pos);
						index++;
					}
				}
			}

			// Two triangles per face, in this order: the -z face, then -x, +x, +z, +y and -y.
			triangles.Add (cubes [j].vertices [0].index);
			triangles.Add (cubes [j].vertices [2].index);
			triangles.Add (cubes [j].vertices [4].index);

			triangles.Add (cubes [j].vertices [4].index);
			triangles.Add (cubes [j].vertices [2].index);
			triangles.Add (cubes [j].vertices [6].index);

			triangles.Add (cubes [j].vertices [1].index);
			triangles.Add (cubes [j].vertices [3].index);
			triangles.Add (cubes [j].vertices [0].index);

			triangles.Add (cubes [j].vertices [0].index);
			triangles.Add (cubes [j].vertices [3].index);
			triangles.Add (cubes [j].vertices [2].index);

			triangles.Add (cubes [j].vertices [4].index);
			triangles.Add (cubes [j].vertices [6].index);
			triangles.Add (cubes [j].vertices [5].index);

			triangles.Add (cubes [j].vertices [5].index);
			triangles.Add (cubes [j].vertices [6].index);
			triangles.Add (cubes [j].vertices [7].index);

			triangles.Add (cubes [j].vertices [5].index);
			triangles.Add (cubes [j].vertices [7].index);
			triangles.Add (cubes [j].vertices [1].index);

			triangles.Add (cubes [j].vertices [1].index);
			triangles.Add (cubes [j].vertices [7].index);
			triangles.Add (cubes [j].vertices [3].index);

			triangles.Add (cubes [j].vertices [2].index);
			triangles.Add (cubes [j].vertices [3].index);
			triangles.Add (cubes [j].vertices [6].index);

			triangles.Add (cubes [j].vertices [6].index);
			triangles.Add (cubes [j].vertices [3].index);
			triangles.Add (cubes [j].vertices [7].index);

			triangles.Add (cubes [j].vertices [1].index);
			triangles.Add (cubes [j].vertices [0].index);
			triangles.Add (cubes [j].vertices [5].index);

			triangles.Add (cubes [j].vertices [5].index);
			triangles.Add (cubes [j].vertices [0].index);
			triangles.Add (cubes [j].vertices [4].index);
		}
	}

	public void SetMap(int[,,] map) {
		this.map = map;

		width = map.GetLength (0);
		height = map.GetLength (1);
		depth = map.GetLength (2);

		vs = new List<Vector3>();
		vertices = new List<Vertex> ();
		cubes = new List<Cube> ();
		triangles = new List<int> ();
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

	/// <summary>
	/// BuildCubes adds corners in a fixed order, and the triangle code depends on their list
	/// positions 0 to 7.
	/// </summary>
	struct Cube {
		public List<Vertex> vertices;
		public Vector3 pos;

		public Cube(Vector3 pos) {
			this.pos = pos;
			this.vertices = new List<Vertex> ();
		}

		public void AddVertex(Vertex v) {
			vertices.Add (v);
		}
	}
}
