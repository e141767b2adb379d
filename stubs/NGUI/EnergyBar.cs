// Stand-in for EnergyBar Toolkit's EnergyBar: keeps its fill as a 0..1 value; draws nothing.
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
	float valueF;

	public float ValueF
	{
		get { return valueF; }
		set { valueF = Mathf.Clamp01(value); }
	}
}
