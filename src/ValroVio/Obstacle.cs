/*
 * A GameEnt that, after the base setup, marks itself as an obstacle that damages on impact.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(Collider))]
	public class Obstacle : GameEnt
	{
		protected override void Awake()
		{
			base.Awake();
			this.damageOnImpact = true;
			this.entType = EntType.Obstacle;
		}
	}
}
