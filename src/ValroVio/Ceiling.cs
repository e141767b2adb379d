/*
 * Behaviour whose Start and Update are empty, so it adds no logic of its own.
 */
using UnityEngine;

namespace ValroVio
{

	public class Ceiling : MonoBehaviour 
	{
		void Start () 
		{
		
		}
		
		void Update () 
		{
		
		}
	}

}
