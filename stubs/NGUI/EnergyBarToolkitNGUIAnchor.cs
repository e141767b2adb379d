// Stand-in for EnergyBar Toolkit's NGUI anchor: holds the bar it places.
using UnityEngine;

public class EnergyBarToolkitNGUIAnchor : MonoBehaviour
{
	public EnergyBar energyBar;
}
