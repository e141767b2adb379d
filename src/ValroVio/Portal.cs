using UnityEngine;

namespace ValroVio
{
	/// <summary>
	/// Holds the exit settings for portal travel; the teleport itself is driven elsewhere.
	/// </summary>
	[RequireComponent (typeof(Collider))]
	public class Portal : MonoBehaviour
	{
		[Tooltip("destination for player after he enters the portal")]
		public Transform exit;							// destination for player after he enters the portal
		
		public AudioClip entrySound;					// sound played when player enters the portal
		public AudioClip exitSound;						// sound played when player exits the portal

		public Vector3 exitDirection = Vector3.right;	// direction to face player after exiting the portal
		
		/// <summary>
		/// Caps upward launch speed on exit.
		/// </summary>
		public float ySpeedMax = 50.0f;					// max vertical player speed when exiting the portal
	}
}
