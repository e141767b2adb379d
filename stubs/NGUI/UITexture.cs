// Stand-in for NGUI's UITexture: keeps its texture; draws nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
