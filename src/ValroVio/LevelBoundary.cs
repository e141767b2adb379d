/*
 * An empty marker component that requires a Collider on its object.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent (typeof(Collider))]
	public class LevelBoundary : MonoBehaviour
	{
	}
}
