// Stand-in for NGUI's UIPlaySound: plays nothing.
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
	public void Play()
	{
	}
}
