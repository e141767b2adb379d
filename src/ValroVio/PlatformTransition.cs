/*
 * Carries the player along this object's spline after the player enters its trigger. Entry hides
 * the player, makes its rigidbody kinematic and swaps startTarget for activeTarget. Update then
 * advances a 0-to-1 spline parameter, moving activeTarget and the player along the curve. At the
 * end it places the player at the spline's end point with zero velocity. Game start resets both
 * targets and the progress.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent (typeof(Collider), typeof(CurvySpline))]
	public class PlatformTransition : MonoBehaviour
	{
		public GameObject startTarget;
		public GameObject activeTarget;

		public float duration = 1.0f;

		CurvySpline spline;
		bool started;
		float tf;
		
		void Start ()
		{
			spline = GetComponent<CurvySpline>();
			
			EventManager.OnGameStart += OnGameStart;
		}
			
		void OnDestroy ()
		{
			EventManager.OnGameStart -= OnGameStart;
		}
		
		void Update ()
		{
			if (!started) {
				return;
			}
			
			if (tf >= 1.0f) {
				if (activeTarget != null) {
					activeTarget.SetActive(false);
				}
				
				if (Player.Singleton != null) {
					Player.Singleton.ShowPlayer(true);
					Player.Singleton.cachedTransform.position = spline.Interpolate(1.0f);
					Player.Singleton.cachedRigidbody.isKinematic = false;
					Player.Singleton.cachedRigidbody.velocity = Vector3.zero;
				}
				
				EventManager.TriggerExitedPlatformTransition();
				started = false;
				return;
			}
			
			// With duration 1.0 at 60 frames per second, tf grows by about 0.0167 a frame, so the
			// ride lasts about a second. The last step can push tf past 1, and the check above
			// ends the ride on the next frame.
			tf += Time.deltaTime / duration;
			if (activeTarget != null) {
				activeTarget.transform.position = spline.Interpolate(tf);
				
				Player.Singleton.cachedTransform.position = activeTarget.transform.position;
			}
		}
		
		void OnGameStart ()
		{
			if (startTarget != null) {
				startTarget.SetActive(true);
			}
			
			if (activeTarget != null) {
				activeTarget.SetActive(false);
			}
			
			started = false;
			tf = 0.0f;
		}
		
		void OnTriggerEnter (Collider otherCollider)
		{
			if (started) {
				return;
			}
			
			Player player = (Player)otherCollider.GetComponent(typeof(Player));
			if (player != null) {
				
				if (startTarget != null) {
					startTarget.SetActive(false);
				}
				
				if (activeTarget != null) {
					activeTarget.SetActive(true);
					activeTarget.transform.position = spline.Interpolate(0.0f);
				}
				
				player.cachedRigidbody.isKinematic = true;
				player.ShowPlayer(false);
				
				started = true;
				
				EventManager.TriggerEnteredPlatformTransition();
			}
		}
	}
}
