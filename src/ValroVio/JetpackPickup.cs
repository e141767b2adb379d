/*
 * Raises the jetpack-activated event, then collects with the multiplier forced off. The pickup
 * also carries showCountdown and duration.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(Collider))]
	public class JetpackPickup : AbilityPickup
	{
		public bool showCountdown = true;
		public float duration = 10f;
		public override void Collect(bool useMultiplier)
		{
			EventManager.TriggerActivatedJetpack(this);
			base.Collect(false);
		}
	}
}
