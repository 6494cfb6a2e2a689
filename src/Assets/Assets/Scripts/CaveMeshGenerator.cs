/*
 * Shared state for cave mesh builders: the vertex and index lists, the built mesh and its
 * collider.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class CaveMeshGenerator : MonoBehaviour {
	protected List<int> triangles;
	protected List<Vector3> vs;
	protected Mesh mesh;

	protected MeshCollider meshCollider;
}
