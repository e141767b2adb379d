// Stand-in for NGUI's UIWidget: keeps colour, alpha, size and depth; draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	public int width = 100;
	public int height = 100;
	public int depth;

	Color mColor = Color.white;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			mColor = c;
		}
	}

	public bool isVisible
	{
		get { return enabled && gameObject.activeInHierarchy && mColor.a > 0.001f; }
	}

	public void MarkAsChanged()
	{
	}
}
