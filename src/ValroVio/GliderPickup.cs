/*
 * Raises the glider-activated event, then collects with the multiplier forced off whatever the
 * caller passed.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(Collider))]
	public class GliderPickup : AbilityPickup
	{
		public float duration = 10f;
		public override void Collect(bool useMultiplier)
		{
			EventManager.TriggerActivatedGlider(this);
			base.Collect(false);
		}
	}
}
