/*
 * Swings a rope that carries attached cargo and breaks after a set number of swings. Attach makes
 * the cargo kinematic and starts the swing. Update rotates the rope between -maxAngle and maxAngle
 * and eases the cargo toward the rope's end. After maxSwings cycles it detaches the cargo, hides
 * the rope and spawns a pooled break effect. Game start restores the intact, unswung state.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent (typeof(Collider))]
	public class Rope : MonoBehaviour
	{
		public float length = 5.0f;
		public int segments = 5;
		public float swingSpeed = 240.0f;				// maximum swinging speed in degrees/sec
		
		public float maxAngle = 60.0f;					// maximum angle in both directions
		public float curvature = 1.5f;					// magnitude of curve
		public int maxSwings = 1;						// maximum swings before breaking
		
		public bool startSwinging;
		public GameObject destroyedPrefab;
		public GameObject normalState;					// GameObject displayed while rope is intact
		
		LineRenderer lineRenderer;						// reference to LineRenderer component
		
		Transform cachedTransform;						// cached transform
		float lastAttach = 1.0f;						// timer since last detachment
		Transform cargo;								// attached cargo

		float cargoOffset;								// cargo offset from rope
		
		float angle;									// current swing angle
		float dir = 1.0f;								// current direction
		
		bool swinging;									// is rope currently swinging
		int swings;										// number of swings since swing was started
		
		Vector3[] segmentPositions;						// local rope mesh segment base positions
		
		public bool HasCargo {
			get {
				return cargo != null;
			}
		}
		
		void Awake ()
		{
			lineRenderer = GetComponent<LineRenderer>();
			cachedTransform = transform;
			
			EventManager.OnGameStart += OnGameStart;
			
			// Precomputes a bow shape. Point i sits at t = i/(segments-1) down the length, with a
			// sideways offset of curvature*sin(pi*t)/180 that is largest midway. With 5 segments,
			// t runs 0, 0.25, 0.5, 0.75 and 1.
			segmentPositions = new Vector3[segments];
			for (int i = 0; i < segments; i++) {
				float t = i / (segments - 1.0f);
				float sin = Mathf.Sin(Mathf.PI * t);
				
				segmentPositions[i] = new Vector3(curvature * sin / 180.0f, -t * length, 0.0f);
			}
		}

		void Start ()
		{
			if (ObjectPreloader.Singleton != null) {
				ObjectPreloader.Singleton.Preload("effects", destroyedPrefab);
			}
		}
		
		void OnDestroy ()
		{
			EventManager.OnGameStart -= OnGameStart;
		}
		
		void Update ()
		{
			lastAttach += Time.deltaTime;

			if (swinging) {
				angle += dir * swingSpeed * Time.deltaTime;
				
				// The rotation is rebuilt from identity each frame, so the angle is absolute
				// around Z rather than accumulated.
				cachedTransform.rotation = Quaternion.identity;
				cachedTransform.Rotate(Vector3.forward, angle);
				
				if (angle >= maxAngle && dir > 0.0f) {
					dir = -1.0f;
				}
				
				// A swing counts only on returning to -maxAngle, so one swing is a full cycle: 0,
				// then +maxAngle, then -maxAngle.
				if (angle <= -maxAngle && dir < 0.0f) {
					dir = 1.0f;
					++swings;
				}
				
				if (cargo != null) {
					// cargoOffset starts as the cargo's height relative to the rope top and eases
					// toward -length, the rope's end along its up axis.
					cargoOffset = Mathf.Lerp(cargoOffset, -length, 5.0f * Time.deltaTime);
					cargo.position = cargoOffset * cachedTransform.up + cachedTransform.position;
					cargo.rotation = cachedTransform.rotation;
				}
			}
			
			if (swinging && swings >= maxSwings) {
				Detach();
				
				if (lineRenderer != null) {
					lineRenderer.enabled = false;
				}
				
				if (normalState != null) {
					normalState.SetActive(false);
				}
				
				swinging = false;
				
				if (destroyedPrefab) {
					Transform effect = PathologicalGames.PoolManager.Pools["effects"].Spawn(destroyedPrefab, cachedTransform.position - 0.5f * length * cachedTransform.up, cachedTransform.rotation);
					PathologicalGames.PoolManager.Pools["effects"].Despawn(effect, 2.0f);
				}
			}
			
			if (lineRenderer != null) {
				for (int i = 0; i < segments; ++i) {
					Vector3 basePos = segmentPositions[i];
					// The sideways offsets scale with the current angle, so the line is straight
					// at 0 and bends the other way when the angle changes sign.
					lineRenderer.SetPosition(i, new Vector3(basePos.x * angle, basePos.y, basePos.z));
				}
			}
		}

		void OnGameStart ()
		{
			if (lineRenderer != null) {
				lineRenderer.enabled = true;
			}
			
			if (normalState != null) {
				normalState.SetActive(true);
			}
			
			cachedTransform.rotation = Quaternion.identity;
			swinging = startSwinging;
			angle = 0.0f;
			dir = 1.0f;
			lastAttach = 1.0f;
			swings = 0;
		}
		
		public void Activate ()
		{
			angle = 0.0f;
			dir = 1.0f;
			swinging = true;
		}
		
		public void Attach (Transform cargo)
		{
			// Reattaching needs at least one second since Detach reset lastAttach to zero;
			// attaching the same cargo again is ignored.
			if (cargo != this.cargo && lastAttach >= 1.0f) {
				this.cargo = cargo;
				if (cargo != null && cargo.rigidbody != null) {
					cargo.rigidbody.isKinematic = true;
					
					cargoOffset = cargo.position.y - cachedTransform.position.y;
					
					Activate();
					
					EventManager.TriggerEnteredRope(this);
				}
			}
		}
		
		public void Detach ()
		{
			if (cargo != null && cargo.rigidbody != null) {
				cargo.rigidbody.isKinematic = false;
				this.cargo = null;
				
				EventManager.TriggerExitedRope(this);

				lastAttach = 0.0f;
			}
		}
	}
}
