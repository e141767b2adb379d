// Stand-in for UnityEngine.GL (low-level drawing): draws nothing, but keeps the colour of this frame's last drawing (clear when nothing drew), which the host shows.
namespace UnityEngine
{
	public static class GL
	{
		public const int TRIANGLE_STRIP = 5;
		public const int QUADS = 7;

		public static void PushMatrix()
		{
		}

		public static void PopMatrix()
		{
		}

		public static void LoadOrtho()
		{
		}

		public static void LoadIdentity()
		{
		}

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static Color LastColor { get; private set; }

		internal static void BeginFrame()
		{
			LastColor = default(Color);
		}

		public static void Color(Color c)
		{
			LastColor = c;
		}

		public static void Vertex3(float x, float y, float z)
		{
		}
	}
}
