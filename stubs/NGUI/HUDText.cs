// Stand-in for NGUI's HUDText: keeps the texts it is given; shows nothing.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	public class Entry
	{
		public string text;
		public Color color;
		public float stay;
	}

	public readonly List<Entry> entries = new List<Entry>();

	public void Add(object obj, Color c, float stayDuration = 0f)
	{
		entries.Add(new Entry { text = obj == null ? "" : obj.ToString(), color = c, stay = stayDuration });
	}
}
