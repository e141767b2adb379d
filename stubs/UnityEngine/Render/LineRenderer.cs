// Stand-in for UnityEngine.LineRenderer: keeps its vertex positions and widths; draws nothing.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		float startWidth = 1f;
		float endWidth = 1f;

		public void SetVertexCount(int count)
		{
			Vector3[] resized = new Vector3[count];
			for (int i = 0; i < count && i < positions.Length; i++)
			{
				resized[i] = positions[i];
			}
			positions = resized;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= 0 && index < positions.Length)
			{
				positions[index] = position;
			}
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}
	}
}
