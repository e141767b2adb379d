// Stand-in for UnityEngine.GL (low-level drawing): accepts the calls and draws nothing.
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

		public static void Color(Color c)
		{
		}

		public static void Vertex3(float x, float y, float z)
		{
		}
	}
}
