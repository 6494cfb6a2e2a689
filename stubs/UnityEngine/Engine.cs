// The engine's part that has no public Unity name: the scene's objects, the frame loop
// (Start, Update, LateUpdate, then the frame's Destroys with OnDestroy) and the input
// and inspector values that a scene feeds it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
	public static class Engine
	{
		public const float DeltaTime = 1f / 60;

		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<Component> components = new List<Component>();
		private static readonly List<UnityEngine.Object> toDestroy = new List<UnityEngine.Object>();
		private static readonly Dictionary<(System.Type, string), MethodInfo> messages = new Dictionary<(System.Type, string), MethodInfo>();

		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static readonly HashSet<int> mouseButtonsPressed = new HashSet<int>();
		internal static float mouseX, mouseY;
		private static readonly HashSet<KeyCode> pressNext = new HashSet<KeyCode>();
		private static readonly HashSet<int> mousePressNext = new HashSet<int>();

		private static readonly Dictionary<string, object> typed = new Dictionary<string, object>();
		internal static readonly HashSet<string> clicked = new HashSet<string>();

		internal static IEnumerable<Component> Components => components;

		public static IReadOnlyList<GameObject> Objects => objects;

		// An empty scene at time 0 with no input.
		public static void Reset()
		{
			objects.Clear();
			components.Clear();
			toDestroy.Clear();
			held.Clear();
			pressed.Clear();
			pressNext.Clear();
			mouseButtonsPressed.Clear();
			mousePressNext.Clear();
			mouseX = mouseY = 0;
			typed.Clear();
			clicked.Clear();
			Time.time = 0;
		}

		// Keys held down from the next frame on, until Hold is called again.
		public static void Hold(params KeyCode[] keys)
		{
			held.Clear();
			held.UnionWith(keys);
		}

		// A key that goes down in the next frame.
		public static void Press(KeyCode key) => pressNext.Add(key);

		// A mouse button that goes down in the next frame.
		public static void PressMouse(int button) => mousePressNext.Add(button);

		// The mouse axes ("Mouse X", "Mouse Y") from the next frame on.
		public static void MoveMouse(float x, float y)
		{
			mouseX = x;
			mouseY = y;
		}

		// Types a value into the inspector field with that label.
		public static void Type(string label, object value) => typed[label] = value;

		// Presses the inspector button with that label.
		public static void Click(string label) => clicked.Add(label);

		internal static T Field<T>(string label, T value)
		{
			if (typed.Remove(label, out object entered))
			{
				return entered is T same ? same : (T)Convert.ChangeType(entered, typeof(T));
			}
			return value;
		}

		internal static void Add(GameObject gameObject) => objects.Add(gameObject);

		internal static void Add(Component component) => components.Add(component);

		internal static void Destroy(UnityEngine.Object obj)
		{
			if (obj)
			{
				toDestroy.Add(obj);
			}
		}

		public static void Run(int frames, Action<int> eachFrame = null)
		{
			for (int frame = 0; frame < frames; frame++)
			{
				Frame();
				eachFrame?.Invoke(frame);
			}
		}

		private static void Frame()
		{
			pressed.Clear();
			pressed.UnionWith(pressNext);
			pressNext.Clear();
			mouseButtonsPressed.Clear();
			mouseButtonsPressed.UnionWith(mousePressNext);
			mousePressNext.Clear();

			for (int i = 0; i < components.Count; i++)
			{
				if (components[i] is MonoBehaviour behaviour && !behaviour.started && Live(behaviour))
				{
					behaviour.started = true;
					Send(behaviour, "Start");
				}
			}
			foreach (string message in new[] { "Update", "LateUpdate" })
			{
				foreach (Component component in components.ToArray())
				{
					if (component is MonoBehaviour behaviour && behaviour.started && Live(behaviour))
					{
						Send(behaviour, message);
					}
				}
			}
			for (int i = 0; i < toDestroy.Count; i++)
			{
				if (toDestroy[i] is Component component && !component.destroyed)
				{
					component.owner.components.Remove(component);
					components.Remove(component);
					Send(component, "OnDestroy");
					component.destroyed = true;
				}
				else if (!(toDestroy[i] is Component))
				{
					toDestroy[i].destroyed = true;
				}
			}
			toDestroy.Clear();
			Time.time += DeltaTime;
		}

		private static bool Live(Component component) => !component.destroyed && component.gameObject.activeInHierarchy;

		// Calls a message method by name, private ones and those of base classes too.
		private static void Send(Component component, string name)
		{
			System.Type type = component.GetType();
			if (!messages.TryGetValue((type, name), out MethodInfo method))
			{
				for (System.Type t = type; method == null && t != typeof(Component); t = t.BaseType)
				{
					method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
				}
				messages[(type, name)] = method;
			}
			method?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}
}
