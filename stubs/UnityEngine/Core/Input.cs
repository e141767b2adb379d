// Stand-in for UnityEngine.Input: the device. The host sets the mouse buttons, mouse position, acceleration and named buttons each frame; the game reads them.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly bool[] mouse = new bool[3];
		static readonly bool[] mouseBefore = new bool[3];
		static readonly HashSet<string> buttons = new HashSet<string>();
		static readonly HashSet<string> buttonsBefore = new HashSet<string>();

		public static Vector3 mousePosition;
		public static Vector3 acceleration;

		/// <summary>The host's part: presses or releases a mouse button (a touch is button 0).</summary>
		public static void SetMouseButton(int button, bool down)
		{
			mouse[button] = down;
		}

		/// <summary>The host's part: presses or releases a named virtual button.</summary>
		public static void SetButton(string name, bool down)
		{
			if (down)
			{
				buttons.Add(name);
			}
			else
			{
				buttons.Remove(name);
			}
		}

		public static bool GetMouseButton(int button)
		{
			return mouse[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return mouse[button] && !mouseBefore[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return !mouse[button] && mouseBefore[button];
		}

		public static bool GetButtonDown(string name)
		{
			return buttons.Contains(name) && !buttonsBefore.Contains(name);
		}

		internal static void EndFrame()
		{
			mouse.CopyTo(mouseBefore, 0);
			buttonsBefore.Clear();
			buttonsBefore.UnionWith(buttons);
		}

		internal static void Reset()
		{
			for (int i = 0; i < mouse.Length; i++)
			{
				mouse[i] = mouseBefore[i] = false;
			}
			buttons.Clear();
			buttonsBefore.Clear();
			mousePosition = Vector3.zero;
			acceleration = Vector3.zero;
		}
	}
}
