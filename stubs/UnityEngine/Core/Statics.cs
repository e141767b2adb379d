// Stand-ins for Unity's static services: Time (advanced by the engine's fixed step), Screen, Debug, Application (scene loads through the engine's table), Resources, QualitySettings and the attributes the game uses.
using System;

namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;
		static float fixedStep = 0.02f;
		static float frameDelta;
		internal static bool inFixedStep;

		/// <summary>
		/// Time.time only grows in BeginFrame, so inside a fixed step it still gives frame time,
		/// unlike Unity, where Time.time read in FixedUpdate returns Time.fixedTime.
		/// </summary>
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float unscaledDeltaTime { get; private set; }

		public static float deltaTime
		{
			get { return inFixedStep ? fixedStep : frameDelta; }
		}

		public static float timeScale
		{
			get { return scale; }
			set { scale = Math.Max(0f, value); }
		}

		public static float fixedDeltaTime
		{
			get { return fixedStep; }
			set { fixedStep = value; }
		}

		internal static void BeginFrame(float realStep)
		{
			frameCount++;
			unscaledDeltaTime = realStep;
			frameDelta = realStep * scale;
			time += frameDelta;
			realtimeSinceStartup += realStep;
		}

		internal static void Reset()
		{
			scale = 1f;
			fixedStep = 0.02f;
			frameDelta = 0;
			time = realtimeSinceStartup = unscaledDeltaTime = 0;
			frameCount = 0;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed, writable sizes, while Unity's Screen.width and Screen.height are
		/// read-only and report the real window.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Debug
	{
		static void Write(string line)
		{
			Engine.Log.Add(line);
			if (Engine.Echo)
			{
				Console.WriteLine(line);
			}
		}

		public static void Log(object message)
		{
			Write(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			Write("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Write("Error: " + message);
		}

		public static void LogException(Exception e)
		{
			Write("Exception: " + e);
		}

		/// <summary>
		/// This draws nothing, while Unity draws the ray in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f)
		{
		}

	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public static class Application
	{
		public static string persistentDataPath = ".";
		public static string loadedLevelName { get; internal set; }
		public static int targetFrameRate = -1;
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.BelowNormal;

		public static void LoadLevel(string name)
		{
			Engine.QueueLoad(name, false, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.QueueLoad(name, true, false);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return Engine.QueueLoad(name, false, true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return Engine.QueueLoad(name, true, true);
		}

		/// <summary>
		/// This only logs the URL, while Unity opens it.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		public static bool HasProLicense()
		{
			return false;
		}

		/// <summary>
		/// This only logs the file name, while Unity writes a PNG screenshot to that file.
		/// </summary>
		public static void CaptureScreenshot(string filename)
		{
			Debug.Log("CaptureScreenshot: " + filename);
		}
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			Object found;
			return Engine.Resources.TryGetValue(path, out found) ? found : null;
		}

		public static Object Load(string path, Type type)
		{
			Object found = Load(path);
			return found != null && type.IsInstanceOfType(found) ? found : null;
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount;
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class TooltipAttribute : Attribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
			m_Type2 = requiredComponent3;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class ContextMenuItemAttribute : Attribute
	{
		public readonly string name;
		public readonly string function;

		public ContextMenuItemAttribute(string name, string function)
		{
			this.name = name;
			this.function = function;
		}
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class ContextMenu : Attribute
	{
		public readonly string menuItem;

		public ContextMenu(string itemName)
		{
			menuItem = itemName;
		}
	}
}
