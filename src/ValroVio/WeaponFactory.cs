using UnityEngine;

namespace ValroVio
{
	/*
	 * Builds a list of managed weapons */
	public class WeaponFactory : MonoBehaviour
	{
		public enum Type
		{
			Basic = 0,
			PowerShot = 1,
			Bazooka = 2,
			Automatic = 3,
			
			Count,
		};
		
		// list of weapon objects built with given equipment
		public Weapon[] weapons = new Weapon[(int)Type.Count];
		
		// singleton for easier management
		public static WeaponFactory factory = null;
		public static WeaponFactory Singleton { get { return factory; } set { factory = value; } }
		
		public void Awake()
		{
			// The last WeaponFactory to wake becomes the singleton.
			factory = this; // no need to set this in the scene!
			
			// weapons start disabled and should be enabled only when used
			for (int i = 0; i < weapons.Length; ++i)
			{
				// Every slot must be filled in the inspector, or Awake throws on a null entry.
				weapons[i].gameObject.SetActive(false);
			}
		}
		public Weapon CreateWeapon(Type t)
		{
			// Returns the shared scene instance and does not create a copy.
			return weapons[(int)t];
		}
		
		void OnDestroy()
		{
			factory = null;
		}
	}
}
