// Stand-in for Curvy's SplinePathMeshBuilder: builds no mesh; Refresh does nothing.
using UnityEngine;

public class SplinePathMeshBuilder : MonoBehaviour
{
	public void Refresh()
	{
	}
}
