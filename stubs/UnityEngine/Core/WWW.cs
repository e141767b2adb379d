// Stand-in for UnityEngine.WWW: reads file:// addresses from disk (there is no network); a PNG's size goes into the texture it is loaded into.
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW : YieldInstruction
	{
		public readonly string url;
		public readonly byte[] bytes;
		public readonly string error;

		public WWW(string url)
		{
			this.url = url;
			try
			{
				bytes = File.ReadAllBytes(new Uri(url).LocalPath);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public void LoadImageIntoTexture(Texture2D texture)
		{
			if (bytes != null && bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
			{
				texture.width = ReadInt(16);
				texture.height = ReadInt(20);
			}
		}

		int ReadInt(int at)
		{
			return bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];
		}
	}
}
