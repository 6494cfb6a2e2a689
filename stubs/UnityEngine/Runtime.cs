// Stands in for Unity's Time, Input, KeyCode, Cursor, Debug and the Range attribute.
// Time and Input read what StandIn.Engine sets for the current frame.
using System;
using System.Diagnostics;
using StandIn;

namespace UnityEngine
{
	public static class Time
	{
		private static readonly Stopwatch clock = Stopwatch.StartNew();

		public static float deltaTime => Engine.DeltaTime;

		public static float time { get; internal set; }

		public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
	}

	public enum KeyCode
	{
		A = 97,
		D = 100,
		S = 115,
		W = 119,
		Space = 32,
		LeftShift = 304,
		LeftControl = 306,
		Mouse0 = 323
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) => Engine.held.Contains(key) || Engine.pressed.Contains(key);

		public static bool GetKeyDown(KeyCode key) => Engine.pressed.Contains(key);

		public static bool GetMouseButtonDown(int button) => Engine.mouseButtonsPressed.Contains(button);

		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Mouse X": return Engine.mouseX;
				case "Mouse Y": return Engine.mouseY;
				default: throw new ArgumentException("Input Axis " + axisName + " is not set up.");
			}
		}
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);

		public static void LogError(object message) => Console.Error.WriteLine(message);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		// The inspector's slider bounds; nothing here draws a slider.
		public RangeAttribute(float min, float max)
		{
		}
	}
}
