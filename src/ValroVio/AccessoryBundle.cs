/*
 * Holds one bundle's data: its accessories, stat bonus, store ids, material and equipped flag.
 */
using System;
using UnityEngine;

namespace ValroVio {
	public class AccessoryBundle : MonoBehaviour
	{
		public float bonus;
		
		public Powerup.PowerupType bonusType;
		
		public Material material;
		
		public Accessory[] accessories;
		
		public string id, storeId, displayName; //needs to be unique per bundle!
		
		public bool equipped;
	}
}
