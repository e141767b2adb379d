using UnityEngine;
using System.Collections.Generic;
namespace ValroVio {
public class PatternGenerator : MonoBehaviour {
	
	/// <summary>
	/// Characters in pattern are looked up in prefabLookup; gaps set the spacing between pieces.
	/// </summary>
	public string pattern = string.Empty; // to say what pattern will be assembled from the kit
	public float gapWidth = 1; // makes space between generated pieces
	public float gapHeight = 1;

    public Dictionary<char, GameObject> prefabLookup = new Dictionary<char, GameObject>();

}
}
