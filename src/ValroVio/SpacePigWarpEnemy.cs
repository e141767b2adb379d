/*
 * Keeps a hyperspace enemy ahead of the player's ship at the same offset. When the ship closes to
 * within retreatDistance, the enemy speeds away with a laugh, shrinks as the gap grows, and is
 * disabled once far enough away or outside the level.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace ValroVio
{
	[RequireComponent(typeof(HyperspaceMovement))]
	public class SpacePigWarpEnemy : MonoBehaviour {
		
		public AudioClip laughClip;
		public float retreatSpeed, retreatDistance, disableDistance;
		
		private HyperspaceMovement movement;
		private bool isRetreating;
		private Vector3 startScale;
		
		void Awake ()
		{
			movement = GetComponent<HyperspaceMovement>();
			startScale = transform.localScale;
		}
		
		void Update ()
		{
			if(HyperspaceShip.Singleton == null || HyperspaceShip.Singleton.movement == null) return;
			
			float shipDistance = HyperspaceShip.Singleton.movement.Distance;
			float distance = movement.Distance;
			float diffDistance = distance - shipDistance;		
			
			if(isRetreating)
			{				
				// Shrink progress is (gap - retreatDistance)/disableDistance, clamped by Lerp. For
				// example, retreatDistance 10, disableDistance 40 and a gap of 30 give progress
				// 0.5, half way to 0.01 scale.
				transform.localScale = Vector3.Lerp(startScale, 0.01f * Vector3.one, (diffDistance - retreatDistance) / disableDistance);
				
				if(diffDistance > disableDistance || movement.IsOutsideLevel())
				{					
					gameObject.SetActive(false);
				}
			}
			else if(diffDistance < retreatDistance)
			{			
				movement.speed = retreatSpeed;
				movement.ContinueMoving();
				isRetreating = true;	
				
				if(laughClip != null)
				{			
					MasterAudio.PlaySound3DFollowTransformAndForget(laughClip.name, this.transform);
				}
			}	
			
			movement.Offset = HyperspaceShip.Singleton.movement.Offset;
		}
	}
}
