/*
 * Smoothly follows a target transform each LateUpdate, blending in an optional tilt, a brief
 * pull-back when the player loses health and a decaying random shake. Game events steer it:
 * pre-game restores the original target and clears the effects. A won level drops the target and
 * tweens the camera toward the level-end point while it turns to face the end marker. Shake
 * requests merge into any shake already running.
 */
using UnityEngine;

namespace ValroVio
{
	public class GameFollowCamera : MonoBehaviour
	{
		public float speed = 1;
		public float startSpeed = 0.5f;
		public float startDuration = 1f;
		public Transform target;
		public bool startAtTarget;
		public float pulloutDistance = 15f;

		/// <summary>
		/// Runs from 0 to 1 over a second during a pullout; a value of 1 or more means no pullout.
		/// </summary>
		private float lastPullout = 1f;
		
		private float currentSpeed;
		private float t;
		private float shakeDecay;
		private float shakeIntensity;

		private TiltTransform tiltEffect;
		private Transform defaultTarget;
		private bool isLevelEnd;

		public Transform cachedTransform;

		private void Awake()
		{
			cachedTransform = transform;
			EventManager.OnShake += OnShake;
			EventManager.OnPreGame += OnPreGame;
			EventManager.OnLevelWon += OnLevelWon;
			EventManager.OnPlayerHealthChanged += OnPlayerHealthChanged;
			tiltEffect = GetComponent<TiltTransform>();
			
			defaultTarget = target;
		}

		private void OnDestroy()
		{
			EventManager.OnShake -= OnShake;
			EventManager.OnPreGame -= OnPreGame;
			EventManager.OnLevelWon -= OnLevelWon;
			EventManager.OnPlayerHealthChanged -= OnPlayerHealthChanged;
		}
		
		private void Start() 
		{
			if (target != null && startAtTarget)
			{
				cachedTransform.position = target.position;
				cachedTransform.rotation = target.rotation;
			}
			currentSpeed = speed;
		}
		
		private void LateUpdate() 
		{
			if (target == null || !target.gameObject.activeInHierarchy)
			{
				if (isLevelEnd)
				{
					LevelContinued endMarker = LevelManager.Singleton.LevelEnd;
					if (endMarker != null && endMarker.tweenTarget != null)
					{
						Vector3 dir = (endMarker.transform.position - transform.position).normalized;
						Quaternion lookRot = Quaternion.LookRotation(dir, cachedTransform.up);
						cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, lookRot, Time.deltaTime);
					}
				}
				return;
			}
			
			if (!startAtTarget)
			{
				t += Time.deltaTime;
				// Without startAtTarget the follow speed ramps from startSpeed to speed over
				// startDuration, so the camera eases in from wherever it begins.
				currentSpeed = Mathf.Lerp(startSpeed, speed, t/startDuration);
			}

			Quaternion tilt = Quaternion.identity;
			if (tiltEffect != null)
			{
				tilt = tiltEffect.CurrentTilt;
			}

			float pullout = 0f;
			if (lastPullout < 1f)
			{
				lastPullout += Time.deltaTime;
				// The sine curve peaks halfway: with pulloutDistance 15 the camera is pulled 15
				// units back along the target's forward at 0.5 s and returns to 0 at 1 s.
				pullout = pulloutDistance * Mathf.Sin(lastPullout * Mathf.PI);
			}

			// Lerping by deltaTime*currentSpeed each frame closes that fraction of the remaining
			// gap, giving an exponential ease rather than a fixed speed.
			Vector3 pos = Vector3.Lerp(cachedTransform.position, target.position - pullout*target.forward, Time.deltaTime*currentSpeed);
			Quaternion rot = Quaternion.Slerp(cachedTransform.rotation, target.rotation*tilt, Time.deltaTime*currentSpeed);
			
			if (shakeIntensity > 0)
			{
				cachedTransform.position = pos + Random.insideUnitSphere * shakeIntensity;
				cachedTransform.rotation = new Quaternion(
					rot.x + Random.Range(-shakeIntensity, shakeIntensity)*.2f,
					rot.y + Random.Range(-shakeIntensity, shakeIntensity)*.2f,
					rot.z + Random.Range(-shakeIntensity, shakeIntensity)*.2f,
					rot.w + Random.Range(-shakeIntensity, shakeIntensity)*.2f);
				// Decay is subtracted per frame, not per second, so the shake lasts a set number
				// of frames.
				shakeIntensity -= shakeDecay;
			}
			else
			{
				cachedTransform.position = pos;
				cachedTransform.rotation = rot;
			}
		}
		
		private void OnPreGame()
		{
			target = defaultTarget;
			shakeIntensity = 0f;
			shakeDecay = 0f;
			lastPullout = 1f;
			isLevelEnd = false;
		}
		
		private void OnLevelWon(LevelContinued levelEnd)
		{
			if (levelEnd != null)
			{
				// Clearing target makes LateUpdate stop following, so it does not fight the
				// position tween.
				target = null;
				Transform curTarget = levelEnd.tweenTarget;
				if (curTarget != null)
				{
					TweenPosition tweenPos = TweenPosition.Begin(gameObject, 2f, curTarget.position, true);
					tweenPos.method = UITweener.Method.EaseInOut;
					tweenPos.ignoreTimeScale = false;
					isLevelEnd = true;
				}
			}
		}
		
		private void OnPlayerHealthChanged(int health, int startHealth)
		{
			// Any health change that leaves health below its starting value restarts the pullout.
			if (health < startHealth)
			{
				lastPullout = 0f;
			}
		}
		
		private void OnShake(float intensity, float decay)
		{
			shakeIntensity = Mathf.Max(intensity, shakeIntensity);
			// Overlapping shakes keep the stronger intensity and the slower (smaller) decay; a
			// shakeDecay of zero is treated as no shake running.
			shakeDecay = (shakeDecay > 0 ? Mathf.Min(decay, shakeDecay) : decay);
		}
	}
}
