/*
 * Carries an attached cargo transform along a spline, slowing from the start speed to the end
 * speed and shrinking the model as it goes. Attach makes the cargo kinematic and starts the ride.
 * Update then advances the distance and moves the balloon and cargo. At the spline's end, Detach
 * releases the cargo, a pooled explosion is spawned and the balloon hides. Each game start rewinds
 * it to distance zero and shows it again.
 */
using UnityEngine;
using PathologicalGames;

namespace ValroVio {
	[RequireComponent(typeof(Collider))]
	public class Balloon : MonoBehaviour {
		public CurvySplineBase spline;
		public float startTraverseSpeed = 25;
		public float endTraverseSpeed = 15;
		public Vector3 cargoOffset;
		public Transform model;
		public float minScale;
		public float maxScale = 1.0f;
		public GameObject destroyedPrefab;

		Transform cachedTransform;
		Transform cargo;

		float distance;
		float speed;
		bool started;

		void Awake() {
			EventManager.OnGameStart += OnGameStart;
			cachedTransform = transform;
		}

		void Start() {
			if (ObjectPreloader.Singleton != null) {
				ObjectPreloader.Singleton.Preload("effects", destroyedPrefab);
			}
		}

		void OnDestroy() {
			EventManager.OnGameStart -= OnGameStart;
		}

		void OnGameStart() {
			distance = 0.0f;
			started = false;
			gameObject.SetActive(true);
			UpdatePosition();
		}

		public void Attach(Transform cargo) {
			// Once a ride has started, further Attach calls are ignored until the next game start
			// clears started.
			if (started) return;

			if (cargo != this.cargo) {
				this.cargo = cargo;
				 
				UpdatePosition();

				if (cargo.rigidbody != null) {
					cargo.rigidbody.isKinematic = true;
				}

				speed = startTraverseSpeed;
				started = true;
				EventManager.TriggerEnteredBalloon(this);
			}
		}

		public void Detach() {
			if (cargo != null) {
				if (cargo.rigidbody != null) {
					cargo.rigidbody.isKinematic = false;
					// The cargo leaves moving along +x at the current speed, which near the end is
					// close to endTraverseSpeed.
					cargo.rigidbody.velocity = Vector3.right*speed;
				}
				cargo = null;
				EventManager.TriggerExitedBalloon(this);
			}
		}

		void Update() {
			if (started) {
				distance += Time.deltaTime*speed;
				UpdatePosition();

				float tf = spline.DistanceToTF(distance);
				// tf runs from 0 to 1 along the spline, so speed and scale interpolate linearly;
				// with the defaults 25 and 15, tf 0.5 gives a speed of 20 for the next frame's
				// advance.
				speed = Mathf.Lerp(startTraverseSpeed, endTraverseSpeed, tf);
				if (model != null) model.localScale = Vector3.one*Mathf.Lerp(maxScale, minScale, tf);

				if (tf >= 1.0f) {
					Detach();

					// The explosion goes back to the pool after two seconds; Start preloads the
					// prefab into the effects pool when an ObjectPreloader exists.
					var explosion = PoolManager.Pools["effects"].Spawn(destroyedPrefab, cachedTransform.position, cachedTransform.rotation);
					PoolManager.Pools["effects"].Despawn(explosion, 2.0f);
					gameObject.SetActive(false);
				}
			}
		}

		void UpdatePosition() {
			cachedTransform.position = spline.InterpolateByDistance(distance);
			if (cargo != null) cargo.position = cachedTransform.position + cargoOffset;
		}
	}
}
