/*
 * Holds a zone reference set in the inspector, and has no behavior.
 */
using UnityEngine;

namespace ValroVio
{
	public class ZoneStart : MonoBehaviour
	{
		public HyperspaceGenerator.Zone zone = null;
	}
}
