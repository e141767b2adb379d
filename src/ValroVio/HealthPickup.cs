/*
 * Shows a "+1" emote at the current player, or with a null transform when there is none. It then
 * raises the health event and collects with no multiplier.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(Collider))]
	public class HealthPickup : Collection
	{
		public override void Collect(bool useMultiplier)
		{
			GameEnt player = GameManager.Singleton != null ? GameManager.Singleton.CurrentPlayer : null;
			Transform trans = player != null ? player.cachedTransform : null;
			ShowEmote("+1", trans);
			EventManager.TriggerHealthPickup(this);
			base.Collect(false);
		}
	}
}
