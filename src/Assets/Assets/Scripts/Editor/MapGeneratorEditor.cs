/*
 * A custom inspector for CaveMapGenerator2D. It draws fields for the generator's settings and
 * references, plus a button that runs GenerateMap from the editor.
 */
using UnityEngine;

using UnityEditor;

[CustomEditor (typeof (CaveMapGenerator2D))]
public class MapGeneratorEditor : Editor {

	public override void OnInspectorGUI() {



		CaveMapGenerator2D mapGen = (CaveMapGenerator2D)target;
		// Recorded before the fields are written, so the edits below can be undone as one step.
		Undo.RecordObject (mapGen, "Edit Cave Map Generator");

		mapGen.width = EditorGUILayout.IntField ("Width", mapGen.width);
		mapGen.height = EditorGUILayout.IntField ("Height", mapGen.height);
		mapGen.useRandomDimensions = EditorGUILayout.Toggle ("Use random dimentions", mapGen.useRandomDimensions);
		mapGen.borderSize = EditorGUILayout.IntField ("Border Size", mapGen.borderSize);
		mapGen.seed = EditorGUILayout.TextField ("Seed", mapGen.seed);
		// The slider returns a float, which is truncated to an int from 0 to 100.
		mapGen.randomFillPercent = (int) EditorGUILayout.Slider("Random fill percentage", mapGen.randomFillPercent, 0, 100);
		mapGen.smoothing = EditorGUILayout.IntField ("Smoothing", mapGen.smoothing);
		mapGen.renderMesh = EditorGUILayout.Toggle ("Render mesh", mapGen.renderMesh);
		mapGen.renderPlane = EditorGUILayout.Toggle("Render plane", mapGen.renderPlane);

		mapGen.textureRenderer = (Renderer)EditorGUILayout.ObjectField ("Texture Renderer", mapGen.textureRenderer, typeof(Renderer), true);
		// Only a CaveMeshGenerator2D is accepted here, matching the cast GenerateMap makes when
		// renderMesh is on.
		mapGen.meshGen = (CaveMeshGenerator2D)EditorGUILayout.ObjectField ("Texture Renderer", mapGen.meshGen, typeof(CaveMeshGenerator2D), true);

		if (GUILayout.Button ("Generate Map")) {
			mapGen.GenerateMap ();
		}
	}
}
