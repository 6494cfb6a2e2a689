// Stands in for Unity's inspector API (UnityEditor.Editor, CustomEditor, Undo, EditorGUILayout and GUILayout.Button).
// A field hands back the value it is given unless StandIn.Engine.Type put a value into the field with that label;
// a button is true once after StandIn.Engine.Click pressed its label.
using System;
using System.Linq;
using StandIn;

namespace UnityEditor
{
	[AttributeUsage(AttributeTargets.Class)]
	public class CustomEditor : Attribute
	{
		public readonly Type inspectedType;

		public CustomEditor(Type inspectedType)
		{
			this.inspectedType = inspectedType;
		}
	}

	public class Editor : UnityEngine.Object
	{
		public UnityEngine.Object target { get; private set; }

		public virtual void OnInspectorGUI()
		{
		}

		// The editor whose CustomEditor attribute names the target's type, as the inspector picks it.
		public static Editor CreateEditor(UnityEngine.Object targetObject)
		{
			Type editorType = AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(assembly => assembly.GetTypes())
				.First(type => typeof(Editor).IsAssignableFrom(type) && type.GetCustomAttributes(typeof(CustomEditor), false)
					.Cast<CustomEditor>().Any(attribute => attribute.inspectedType == targetObject.GetType()));
			Editor editor = (Editor)Activator.CreateInstance(editorType);
			editor.target = targetObject;
			return editor;
		}
	}

	// The stand-in keeps no undo history and saves no scene: recording an object changes nothing here.
	public static class Undo
	{
		public static void RecordObject(UnityEngine.Object objectToUndo, string name)
		{
		}
	}

	public static class EditorGUILayout
	{
		public static int IntField(string label, int value) => Engine.Field(label, value);

		public static bool Toggle(string label, bool value) => Engine.Field(label, value);

		public static string TextField(string label, string text) => Engine.Field(label, text);

		public static float Slider(string label, float value, float leftValue, float rightValue) => Math.Clamp(Engine.Field(label, value), leftValue, rightValue);

		public static UnityEngine.Object ObjectField(string label, UnityEngine.Object obj, Type objType, bool allowSceneObjects) => Engine.Field(label, obj);
	}
}

namespace UnityEngine
{
	public static class GUILayout
	{
		public static bool Button(string text) => Engine.clicked.Remove(text);
	}
}
