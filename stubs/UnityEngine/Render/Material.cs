// Stand-in for UnityEngine.Material: keeps its shader and texture offsets; renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Shader shader;
		internal Renderer instanceOwner;
		Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();

		/// <summary>
		/// contents is ignored here; Unity builds the material's shader from that text.
		/// </summary>
		public Material(string contents)
		{
			shader = new Shader();
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			textureOffsets = new Dictionary<string, Vector2>(source.textureOffsets);
		}

		public bool SetPass(int pass)
		{
			return true;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			textureOffsets[propertyName] = offset;
		}
	}
}
