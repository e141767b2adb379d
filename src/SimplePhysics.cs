/*
 * Moves its object with its own projectile simulation instead of a Rigidbody. Awake records the
 * starting local pose, velocity and lifetime. BeginSimulation, which runs on enable unless
 * startOnEnable is off, restores those values and builds a launch velocity. Update then applies
 * gravity, spins the object and counts down its lifetime.
 */
using UnityEngine;

public class SimplePhysics : MonoBehaviour {
	
	#region Inspector Variables	
	
	public Vector3 velocity = Vector3.zero;						
	public Vector3 velocityRandRange = Vector3.zero;
	public float startSpeed = 5.0f;		
	public float lift = 10.0f;				
	public float mass = 5.0f;			
	public Vector3 gravity = new Vector3(0, -9.8f, 0);   
	public Vector3 rotationAxis;							
	public float minHeight = Mathf.NegativeInfinity;
	public float rotationSpeed = 400.0f;
	public float lifetime = 2.0f; 
	
	public bool startOnEnable = true;
	public bool hide;   
	public bool disableAnimator;
	
	#endregion
	
	#region Private Variables
	
	private Transform cachedTransform;
	private bool started;
	private float startLifetime;
	private Vector3 startUp;
	private Vector3 startLocalPos;
	private Quaternion startLocalRot;
	private Vector3 startVelocity;
	
	#endregion
		
	#region Unity Functions
	
	void Awake()
	{
		cachedTransform = transform;
		startLifetime = lifetime;
		startUp = cachedTransform.localRotation * cachedTransform.up;
		startLocalPos = cachedTransform.localPosition;
		startLocalRot = cachedTransform.localRotation;
		startVelocity = velocity;
		
		// An unset (zero) rotationAxis falls back to the up vector recorded here, so the spin axis
		// is fixed at Awake.
		if(rotationAxis == Vector3.zero)
			rotationAxis = startUp;
	}
	
	void OnEnable()
	{
		if(!startOnEnable) return;
		
		BeginSimulation();
	}	
		
	#endregion
	
	#region Public Functions			
	
	public void BeginSimulation()
	{
		if(disableAnimator)
		{
			Animator anim = GetComponent<Animator>();			
			if(anim != null) anim.enabled = false;
		}
		
		lifetime = startLifetime;
		
		cachedTransform.localPosition = startLocalPos;
		cachedTransform.localRotation = startLocalRot;
		
		// Launch velocity is the stored base velocity, plus lift straight up, plus startSpeed
		// outward along the starting local position. For example, startLocalPos (3,0,4) normalizes
		// to (0.6,0,0.8), so startSpeed 5 adds (3,0,4). A zero start position normalizes to zero
		// and adds nothing.
		velocity = startVelocity + Vector3.up * lift + startSpeed * startLocalPos.normalized;
		
		if(velocityRandRange != Vector3.zero)
			velocity += new Vector3(Random.Range(-velocityRandRange.x, velocityRandRange.x),
				Random.Range(-velocityRandRange.y, velocityRandRange.y),
				Random.Range(-velocityRandRange.z, velocityRandRange.z));
		
		started = true;
	}
	
	#endregion

	#region Private Functions
	
	void Update()
	{
		if(!started) return;
		
		velocity += Time.deltaTime * mass * gravity;		
		cachedTransform.position += Time.deltaTime * velocity;			
		
		// The floor is measured from the start height. With the default minHeight of negative
		// infinity this comparison never holds, so no clamp happens.
		if(cachedTransform.localPosition.y - startLocalPos.y <= minHeight)
		{			
			Vector3 pos = cachedTransform.localPosition;
			pos.y = startLocalPos.y + minHeight;
			cachedTransform.localPosition = pos;
		}
		
		cachedTransform.rotation *= Quaternion.AngleAxis(rotationSpeed * Time.deltaTime, rotationAxis);
		
		lifetime -= Time.deltaTime;
		
		// Expiry hides the object only when hide is set; otherwise lifetime keeps going negative
		// and the motion continues.
		if(lifetime < 0 && hide)
		{
			gameObject.SetActive(false);
		}
	}	
	
	#endregion
}
