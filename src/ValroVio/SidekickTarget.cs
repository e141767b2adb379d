/*
 * Keeps a static registry of SidekickTargets, added in Awake and removed in OnDestroy, and finds
 * the nearest usable one. A target is usable while it is active in the hierarchy and its action is
 * not completed. Game start clears actionCompleted.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ValroVio
{
	public class SidekickTarget : MonoBehaviour
	{
		public enum Action
		{
			Collect = 0,
			Attack,
			Platform,
			EndOfLevel
		}

		public Transform		cachedTransform;
		public Rigidbody		cachedRigidbody;
		
		public float			targetDistance = 20.0f;
		public bool				actionCompleted;
		public bool				isTargetGrounded;
		public Action			type;
		
		void Awake ()
		{
			EventManager.OnGameStart += OnGameStart;
			
			cachedTransform = transform;
			cachedRigidbody = rigidbody;
			targets.Add(this);
		}
		
		void OnDestroy ()
		{
			targets.Remove(this);
			
			EventManager.OnGameStart -= OnGameStart;
		}
		
		void OnGameStart ()
		{
			actionCompleted = false;
		}
	
		static List<SidekickTarget> targets = new List<SidekickTarget>();
		
		public static SidekickTarget FindNearest (Vector3 pos, Transform ignore, float minDistance = 0.0f, float maxDistance = Mathf.Infinity)
		{
			float nearest = maxDistance;
			SidekickTarget nearestTarget = null;
			int num = targets.Count;
			for (int i = 0; i < num; ++i) {
				SidekickTarget target = targets[i];
				if (target != null && target.gameObject.activeInHierarchy && !target.actionCompleted) {
					// Only horizontal distance counts. A target qualifies if it is not the ignored
					// transform, is closer than maxDistance, is at least minDistance away and lies
					// within its own targetDistance. For example, with targetDistance 20, a target
					// 15 units away qualifies and one 25 units away does not.
					float distance = Mathf.Abs(target.cachedTransform.position.x - pos.x);
					if (distance >= 0.0f && target.cachedTransform != ignore && distance < nearest && distance >= minDistance && distance <= target.targetDistance) {
						nearest = distance;
						nearestTarget = target;
					}
				}
			}
			
			return nearestTarget;
		}
	}
}
