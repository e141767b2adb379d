/*
 * Moves a Unity camera to follow a player target, with its behaviour driven by game events. Awake
 * subscribes handlers to static EventManager events, and OnDestroy unsubscribes the same set. Most
 * handlers only store a camera profile: follow speeds, zoomLevel, a fixed offset, whether height
 * is locked, and panUp. LateUpdate then runs every frame with an unscaled delta and reads those
 * fields in one of three modes: cinematic, side view, or back view. Screen shake is applied on top
 * of whichever mode runs, and a null target pauses following entirely.
 */
using UnityEngine;

namespace ValroVio{
public class RunnerCamera : MonoBehaviour
{	
	[Tooltip("Target's rigidbody")]
	public Rigidbody rb;
	[Tooltip("Target's side view camera transform")]
	public Transform targetSide;
	[Tooltip("Target's back view camera transform")]
	public Transform targetBack;
	[Tooltip("Target's front view camera transform")]
	public Transform targetFront;
	[Tooltip("Target's cinematic view camera transform")]
	public Transform targetCinematic;

	[Tooltip("Adjust to target height (after wide zoom) with given speed.")]
	public float panUpSpeed = 0.5f;
	[Tooltip("Begin panning camera up when within this distance of zoom target.")]
	public float panUpZoomThreshold = 10.0f;
	[Tooltip("Target trailing linear speed when target is dashing.")]
	public float dashPosSpeed = 0.5f;
	[Tooltip("Standard target trailing rotational speed.")]
	public float rotSpeed = 1.0f;
	[Tooltip("Fix camera height to current wall height (or move vertically with target)?")]
	public bool lockHeight = true;
	[Tooltip("Height of base frame to keep player in before zooming out")]
	public float zoomBaseHeight = 7.0f;
	[Tooltip("Distance for wide zoom out")]
	public float zoomWideDistance = 20.0f;
	[Tooltip("Distance for vehicle zoom out")]
	public float zoomVehicleDistance = 30.0f;
	[Tooltip("Distance for jetpack zoom out")]
	public float zoomJetpackDistance = 30.0f;
	[Tooltip("Distance for glider zoom out")]
	public float zoomGliderDistance = 30.0f;
	[Tooltip("Distance for water zoom out")]
	public float zoomWaterDistance = 30.0f;
	[Tooltip("Distance for cannon zoom out")]
	public float zoomCannonDistance = 30.0f;
	[Tooltip("Distance for rope zoom out")]
	public float zoomRopeDistance = 30.0f;
	[Tooltip("Distance for climbing zoom out")]
	public float zoomClimbingDistance = 30.0f;
	[Tooltip("Distance in front of vehicle")]
	public float vehicleForwardDistance = 15.0f;
	[Tooltip("Distance in front of vehicle")]
	public float flyingForwardDistance = 7.5f;
	[Tooltip("Distance below glider")]
	public float gliderDownDistance = 7.0f;
	[Tooltip("Delay before transitioning back to normal view")]
	public float zoomWideResetDelay = 2.0f;
	[Tooltip("transition speed when adjusting zoom")]
	public float zoomSpeed = 2.0f; // zoom transition speed

	public float cinematicSpeed = 3.0f;

	public float posSpeed = 1.0f; // target trailing linear speed
	public PathRecorder pathRecorder;

	/// <summary>
	/// When false, the side view stops easing fixedHeight toward the target's height while near the
	/// wide zoom distance.
	/// </summary>
	bool panUp = true;
	/// <summary>
	/// Rate at which the side view eases the camera's y part toward the target; each handler sets
	/// its own value.
	/// </summary>
	float verticalSpeed = 1.0f;
	/// <summary>
	/// Assigned in Awake and used for every position and rotation write.
	/// </summary>
	public Transform cachedTransform;

	/// <summary>
	/// Zoom distance the side view is heading for; currentZoom eases toward it at zoomSpeed per
	/// second.
	/// </summary>
	float targetDistance;
	float currentZoom;
	/// <summary>
	/// Base zoom from the active profile; CustomZoomLevel turns it into targetDistance.
	/// </summary>
	float zoomLevel;

	/// <summary>
	/// The view transform being followed; while null, UpdateView returns at once and the camera
	/// holds still.
	/// </summary>
	Transform target;

	float curPosSpeed;

	/// <summary>
	/// Amount subtracted from shakeIntensity on every shaken frame, not per second.
	/// </summary>
	float shakeDecay;
	float shakeIntensity;
	/// <summary>
	/// Temporary zoom scale in [-1, 1] that CustomZoomLevel eases back toward zero.
	/// </summary>
	float zoomIntensity;

	float timeSinceDash;
	/// <summary>
	/// World height the side view holds while lockHeight is true.
	/// </summary>
	float fixedHeight;

	Wall curWall;
	/// <summary>
	/// Target position from the previous locked-height frame; Vector3.zero means there is no
	/// previous sample.
	/// </summary>
	Vector3 lastTargetPos;
	bool inWideZoom;
	/// <summary>
	/// Added to the followed point after a death, so the camera drifts ahead of the player.
	/// </summary>
	Vector3 targetDeathOffset;

	/// <summary>
	/// fixedOffset is the offset being blended toward, lastFixedOffset is the one blended from; see
	/// TweenedFixedOffset.
	/// </summary>
	Vector3 fixedOffset;
	Vector3 lastFixedOffset;
	/// <summary>
	/// Seconds since the last profile change; it drives the offset blend.
	/// </summary>
	float lastCameraEvent;

	bool tilting;
	/// <summary>
	/// Blend from 0 to 1 for an extra 15-degree yaw applied in the side view.
	/// </summary>
	float tilt;

	/// <summary>
	/// Non-null while riding a vehicle; it changes how CustomZoomLevel computes zoom.
	/// </summary>
	Vehicle vehicle;
	

	void Awake()
	{
		// The remaining methods read cachedTransform, so it must be set before any other code here
		// runs.
		cachedTransform = transform;

		target = targetSide;
		
		// Both speeds start equal, so posSpeed does not ease toward an uninitialised value on the
		// first frame.
		newPosSpeed = posSpeed;
		curPosSpeed = posSpeed;
		
		// Every subscription added here needs a matching removal in OnDestroy, because the events
		// are static and would keep this destroyed component referenced.
		EventManager.OnPreGame += OnPreGame;
		EventManager.OnGameStart += OnGameStart;
		EventManager.OnLevelSpawn += OnLevelSpawn;
		EventManager.OnLevelWasContinued += OnLevelWasContinued;
		
		EventManager.OnSwitchCamera += OnSwitchCamera;
		EventManager.OnBallSmashEnded += OnBallSmashEnded;
		
		EventManager.OnDashStarted += OnDashStarted;
		
		EventManager.OnNewWall += OnNewWall;
		EventManager.OnPlayerKilled += OnPlayerKilled;
		
		EventManager.OnBounce += OnBounce;
		
		EventManager.OnLaunchPad += OnLaunchPad;
		EventManager.OnActivatedJetpack += OnActivatedJetpack;
		EventManager.OnActivatedGlider += OnActivatedGlider;
		EventManager.OnEnteredCannon += OnEnteredCannon;
		EventManager.OnExitedCannon += OnExitedCannon;
		EventManager.OnEnteredPortal += OnEnteredPortal;
		EventManager.OnEnteredVehicle += OnEnteredVehicle;
		EventManager.OnExitedVehicle += OnExitedVehicle;
		EventManager.OnEnteredPlatformTransition += OnEnteredPlatformTransition;
		EventManager.OnEnteredWater += OnEnteredWater;
		EventManager.OnExitedWater += OnExitedWater;
		EventManager.OnEnteredClimbingPath += OnEnteredClimbingPath;
		EventManager.OnEnteredRope += OnEnteredRope;
		EventManager.OnExitedRope += OnExitedRope;

		EventManager.OnShake += OnShake;

		EventManager.OnEnteredCinematic += OnEnteredCinematic;
		EventManager.OnWarpShipKilled += OnWarpShipKilled;

		EventManager.OnFormationMove += OnFormationMove;

		// An optional scene object named CameraStart sets the initial pose; without one, the
		// camera keeps its placed transform.
		GameObject go = GameObject.Find("CameraStart");
		if(go != null)
		{
			cachedTransform.position = go.transform.position;
			cachedTransform.rotation = go.transform.rotation;
		}
	}

	void OnFormationMove()
	{
		// Pushes CustomZoomLevel to twice its base (1 + 1), after which it decays back.
		zoomIntensity = 1.0f;
	}

	void OnWarpShipKilled (WarpShip ship, GameEnt attacker)
	{
		// Drops the custom zoom to zero (1 + -1), after which it decays back.
		zoomIntensity = -1.0f;
	}

	void Start()
	{
		// Seeds the real-time clock, so the first LateUpdate gets a small delta rather than the
		// full time since startup.
		lastUpdate = Time.realtimeSinceStartup;
	}

	void OnDestroy()
	{
		EventManager.OnPreGame -= OnPreGame;
		EventManager.OnGameStart -= OnGameStart;
		EventManager.OnLevelSpawn -= OnLevelSpawn;
		EventManager.OnLevelWasContinued -= OnLevelWasContinued;
		
		EventManager.OnSwitchCamera -= OnSwitchCamera;
		EventManager.OnBallSmashEnded -= OnBallSmashEnded;
		
		EventManager.OnDashStarted -= OnDashStarted;
		
		EventManager.OnNewWall -= OnNewWall;
		EventManager.OnPlayerKilled -= OnPlayerKilled;
		
		EventManager.OnBounce -= OnBounce;
		
		EventManager.OnLaunchPad -= OnLaunchPad;
		EventManager.OnActivatedJetpack -= OnActivatedJetpack;
		EventManager.OnActivatedGlider -= OnActivatedGlider;
		EventManager.OnEnteredCannon -= OnEnteredCannon;
		EventManager.OnExitedCannon -= OnExitedCannon;
		EventManager.OnEnteredPortal -= OnEnteredPortal;
		EventManager.OnEnteredVehicle -= OnEnteredVehicle;
		EventManager.OnExitedVehicle -= OnExitedVehicle;
		EventManager.OnEnteredPlatformTransition -= OnEnteredPlatformTransition;
		EventManager.OnEnteredWater -= OnEnteredWater;
		EventManager.OnExitedWater -= OnExitedWater;
		EventManager.OnEnteredClimbingPath -= OnEnteredClimbingPath;
		EventManager.OnEnteredRope -= OnEnteredRope;
		EventManager.OnExitedRope -= OnExitedRope;
		
		EventManager.OnShake -= OnShake;

		EventManager.OnEnteredCinematic -= OnEnteredCinematic;
		EventManager.OnWarpShipKilled -= OnWarpShipKilled;

		EventManager.OnFormationMove -= OnFormationMove;
	}
	
	float lastUpdate;
	
	/// <summary>
	/// Running in LateUpdate places the camera after the target has moved this frame.
	/// </summary>
	void LateUpdate()
	{
		// Measured with realtimeSinceStartup, so follow, zoom and shake ignore Time.timeScale.
		float deltaTime = Time.realtimeSinceStartup - lastUpdate;
		lastUpdate = Time.realtimeSinceStartup;
		
		UpdateView(deltaTime);
	}

	void UpdateView(float deltaTime) // update the camera's position based on rb velocity and wall height
	{
		if(target == null)
		{
			return;
		}

		// adjust speed lerp values
		timeSinceDash += deltaTime;
		lastCameraEvent += deltaTime;

		// posSpeed eases toward the speed set by the last handler instead of jumping to it.
		posSpeed = Mathf.Lerp(posSpeed, newPosSpeed, deltaTime);

		// Cinematic mode runs only while a GameManager exists and reports the Cinematic state; any
		// other state picks side or back view from the current target.
		if((GameManager.Singleton == null) || (GameManager.Singleton.State != GameManager.GameState.Cinematic))
		{
			if(target == targetSide)
			{
				UpdateSideView(deltaTime);
			}
			else
			{
				UpdateBackView(deltaTime);
			}
		}
		else
		{
			UpdateCinematic(deltaTime);
		}
	}

	void OnEnteredCinematic(float duration)
	{
		// Records the starting pose, so UpdateCinematic can move out to targetCinematic and back
		// to this pose.
		startCinematicPos = cachedTransform.position;
		startCinematicRot = cachedTransform.rotation;
		cinematicDuration = duration;
		cinematicTimeElapsed = 0.0f;
	}

	void UpdateCinematic(float deltaTime)
	{
		float middleTime = 0.5f * cinematicDuration;

		// Fires a single shake on the frame that crosses the halfway time.
		if((cinematicTimeElapsed < middleTime) && ((cinematicTimeElapsed + deltaTime) >= middleTime))
		{
			Shake(0.2f, 0.01f);
		}

		cinematicTimeElapsed += deltaTime;

		if(targetCinematic != null)
		{
			if(cinematicTimeElapsed <= middleTime)
			{
				// lerp towards cinematic target
				float zoomInPercent = cinematicSpeed * (cinematicTimeElapsed * cinematicTimeElapsed) / middleTime;
				cachedTransform.position = Vector3.Lerp(startCinematicPos, targetCinematic.position, zoomInPercent);
				cachedTransform.rotation = Quaternion.Lerp(startCinematicRot, targetCinematic.rotation, zoomInPercent);
			}
			else
			{
				// jerk backwards into position
				// lerp back from cinematic target to original position
				float jerkPercent = cinematicSpeed * (cinematicTimeElapsed - middleTime) * (cinematicTimeElapsed - middleTime) / (cinematicDuration - middleTime);
				cachedTransform.position = Vector3.Lerp(targetCinematic.position, startCinematicPos, jerkPercent);
				cachedTransform.rotation = Quaternion.Lerp(targetCinematic.rotation, startCinematicRot, jerkPercent);
			}
		}

		if(shakeIntensity > 0.0f)
		{
			// Shake is applied on the pose just written, so the cinematic motion keeps its path
			// underneath.
			UpdateShakeAt(cachedTransform.position, cachedTransform.rotation);
		}
	}

	void UpdateSideView(float deltaTime)
	{
		// Used when there is no rigidbody or it is kinematic; velocity multiplies the x follow
		// rate, so faster targets are tracked more tightly.
		float velocity = 15.0f;

		if(rb != null)
		{
			if(rb.isKinematic == false)
			{
				velocity = rb.velocity.magnitude;
			}
		}

		AdjustZoomTarget(deltaTime);
		
		// Dash catch-up: the follow speed moves from dashPosSpeed to posSpeed as 0.25·t², reaching
		// posSpeed 2 s after the dash. For example, at t=1 with 0.5 and 1.0 the result is 0.625.
		curPosSpeed = Mathf.Lerp(dashPosSpeed, posSpeed, 0.25f * timeSinceDash * timeSinceDash);
		currentZoom = Mathf.Lerp(currentZoom, targetDistance, deltaTime * zoomSpeed);
		
		Vector3 currentPos;
		currentPos.x = cachedTransform.position.x;
		// y starts from zero on each frame, so horizontalMovement.y acts as an offset added to
		// verticalMovement's height rather than a position of its own.
		currentPos.y = 0.0f;
		currentPos.z = cachedTransform.position.z;
		
		Vector3 newPos = Vector3.zero;

		// Cached here because profile handlers copy tweenedOffset into lastFixedOffset, which
		// starts their blend from the offset currently shown.
		tweenedOffset = TweenedFixedOffset;

		if(lockHeight)
		{
			// Climbs with the wall: while a previous sample exists, fixedHeight grows by the
			// distance moved this frame times a sine taken from the wall's rotation z component.
			if((lastTargetPos != Vector3.zero) && (curWall != null))
			{
				if(!curWall.alwaysMoveRight)
				{
					float distance = Vector3.Distance(target.position, lastTargetPos);
					float dy = distance * Mathf.Sin(1.7453293f * curWall.cachedTransform.rotation.z);
					
					fixedHeight += dy;
				}
			}
			
			if((Mathf.Abs(currentZoom - zoomWideDistance) < panUpZoomThreshold) && panUp)
			{
				// Near the wide zoom, the locked height drifts toward the target. For example,
				// with a gap of 10, deltaTime 0.02 and panUpSpeed 0.5, it moves up by 0.1.
				fixedHeight += Mathf.Lerp(0.0f, target.position.y - fixedHeight, deltaTime * panUpSpeed);
			}
			
			Vector3 worldTargetPos = targetDeathOffset;
			
			worldTargetPos.x += target.position.x;
			worldTargetPos.z += target.position.z;
			
			Vector3 horizontalMovement = Vector3.zero;
			
			horizontalMovement.x = Mathf.Lerp(currentPos.x, worldTargetPos.x + tweenedOffset.x, deltaTime * curPosSpeed * velocity);
			horizontalMovement.y = Mathf.Lerp(currentPos.y, worldTargetPos.y + tweenedOffset.y, verticalSpeed * deltaTime);
			// The camera sits currentZoom units behind the target along -z, so a negative zoom
			// places it in front.
			horizontalMovement.z = Mathf.Lerp(currentPos.z, worldTargetPos.z + tweenedOffset.z - currentZoom, 2 * deltaTime);
			
			Vector3 fixedTargetPos = Vector3.up * fixedHeight;
			
			// Height follows fixedHeight rather than the target's y, at a rate scaled by target
			// velocity.
			Vector3 verticalMovement = Vector3.Lerp(Vector3.up * cachedTransform.position.y, fixedTargetPos, 0.25f * deltaTime * velocity);
			
			newPos = horizontalMovement + verticalMovement;
			
			lastTargetPos = target.position;
		}
		else
		{
			Vector3 worldTargetPos = target.position + targetDeathOffset + tweenedOffset;
			
			newPos.x = Mathf.Lerp(cachedTransform.position.x, worldTargetPos.x, deltaTime * curPosSpeed * velocity);
			newPos.y = Mathf.Lerp(cachedTransform.position.y, worldTargetPos.y, verticalSpeed * deltaTime);
			newPos.z = Mathf.Lerp(cachedTransform.position.z, worldTargetPos.z - currentZoom, deltaTime);
			
			// Clearing the sample keeps the slope code from adding one large jump when lockHeight
			// is turned back on.
			lastTargetPos = Vector3.zero;
		}
		
		// newRot is used only while shaking; otherwise rotation eases to identity and the tilt yaw
		// is added after.
		Quaternion newRot = Quaternion.Slerp(cachedTransform.rotation, target.rotation, deltaTime * rotSpeed);
		
		// shake camera while shaking is going on!
		if(shakeIntensity > 0.0f)
		{
			UpdateShakeAt(newPos, newRot);
		}
		else
		{
			cachedTransform.position = newPos;
			cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, Quaternion.identity, deltaTime * rotSpeed);
			
			// update player tilting
			if(tilting)
			{
				// Tilt ramps at 5 per second, so a full 15-degree turn in or out takes 0.2 s.
				tilt = Mathf.Clamp(tilt + 5.0f * deltaTime, 0.0f, 1.0f);
			}
			else
			{
				tilt = Mathf.Clamp(tilt - 5.0f * deltaTime, 0.0f, 1.0f);
			}

			cachedTransform.Rotate(Vector3.up * (15.0f * tilt));
		}
	}

	void UpdateBackView(float deltaTime)
	{
		// The back view lerps straight onto the target transform's pose at posSpeed, with no zoom
		// or offset.
		Vector3 newPos = Vector3.Lerp(cachedTransform.position, target.position, deltaTime * posSpeed);
		Quaternion newRot = Quaternion.Slerp(cachedTransform.rotation, target.rotation, deltaTime * rotSpeed);
		
		if(shakeIntensity > 0.0f)
		{
			UpdateShakeAt(newPos, newRot);
		}
		else
		{
			cachedTransform.position = newPos;
			cachedTransform.rotation = newRot;
		}
	}

	private void UpdateShakeAt(Vector3 pos, Quaternion rot)
	{
		// Adds random jitter of up to shakeIntensity to the position, and jitter of up to
		// 0.2×intensity to each quaternion component.
		cachedTransform.position = pos + (Random.insideUnitSphere * shakeIntensity);
		cachedTransform.rotation = new Quaternion(rot.x + Random.Range(-shakeIntensity, shakeIntensity) * .2f, 
		                                          rot.y + Random.Range(-shakeIntensity, shakeIntensity) * .2f, 
		                                          rot.z + Random.Range(-shakeIntensity, shakeIntensity) * .2f, 
		                                          rot.w + Random.Range(-shakeIntensity, shakeIntensity) * .2f);
		
		// Decay is counted per call, so Shake(0.2, 0.01) lasts about 20 rendered frames whatever
		// the frame rate.
		shakeIntensity -= shakeDecay;
	}

	void AdjustZoomTarget(float deltaTime) // this function adjusts the zoom level of the camera
	{
		if(lockHeight)
		{
			// Vertical gap from the locked height, shifted by 2 and halved. For example, y=20 with
			// fixedHeight 4 gives 9, which exceeds the default 7 and selects wide zoom.
			float distanceFromModeHeight = ((rb != null ? rb.transform : target).position.y - fixedHeight + 2.0f) / 2.0f;
			
			if((distanceFromModeHeight > zoomBaseHeight) || (distanceFromModeHeight < -zoomBaseHeight))
			{
				targetDistance = zoomWideDistance + CustomZoomLevel;
				inWideZoom = true;
				// Each out-of-band frame queues another ResetZoom. After the target returns to the
				// band, wide zoom holds until a queued call clears inWideZoom.
				Invoke("ResetZoom", zoomWideResetDelay);
			}
			else if(!inWideZoom)
			{
				targetDistance = CustomZoomLevel;
			}
		}
		else
		{
			targetDistance = CustomZoomLevel;
		}
	}
	
	private float CustomZoomLevel
	{
		get
		{
			if(vehicle == null)
			{	
				// update zoom intensity when not in a vehicle
				zoomIntensity -= Mathf.Sign(zoomIntensity) * 0.01f;	// gradually return to normal zoom
				
				// Off a vehicle, zoom is half of zoomLevel scaled by 1+intensity. For example,
				// zoomLevel 30 gives 15 at intensity 0, 30 at 1, and 0 at -1.
				return 0.5f * zoomLevel * (1 + Mathf.Clamp(zoomIntensity, -1, 1));
			}
			
			// if vehicle, and vehicle is finite, zoom in towards the end/start
			float maxDistance = vehicle.MaxDistance;
			
			// A vehicle with no positive length always gets the full zoomLevel.
			if(maxDistance <= 0) return zoomLevel;
			
			float nearestEnd = Mathf.Min(maxDistance - vehicle.Distance, vehicle.Distance); // nearest distance to either end
			// Within 20 units of either end the zoom drops to 0, and elsewhere it is the full
			// zoomLevel; with weight limited to 0 or 1 this is a step, not a blend.
			float weight = nearestEnd < 20 ? 0 : 1;
			return Mathf.Lerp(0, zoomLevel, weight);
		}
	}

	Vector3 TweenedFixedOffset
	{
		get
		{
			// Blends from the previous offset to the new one over 2 s after a profile change; at 1
			// s it is halfway.
			float p = Mathf.Clamp01(0.5f * lastCameraEvent);
			return Vector3.Lerp(lastFixedOffset, fixedOffset, p);
		}
	}

	float TargetHeight
	{
		get
		{
			return (target != null) ? target.position.y : 0.0f;
		}
	}

	Vector3 GetPlayerFacingOffset(float distance)
	{
		// Without a player instance, no offset is applied.
		if(Player.Singleton == null) return Vector3.zero;

		return Player.Singleton.FacingDirection * distance;
	}

	void ResetZoom()
	{
		inWideZoom = false;
	}

	void OnPreGame()
	{
		SetTarget(targetSide);

		if(pathRecorder != null)
		{
			float returnTime = 2.75f; // seconds
			
			// If ReturnToCheckpoint returns false, the camera instead tweens to the side target
			// over the same 2.75 s, with ease-in-out and scaled time.
			if(!pathRecorder.ReturnToCheckpoint(returnTime))
			{
				if(target != null)
				{
					cachedTransform.rotation = target.rotation;
					
					TweenPosition tp = TweenPosition.Begin(gameObject, returnTime, target.position, true);
					tp.method = UITweener.Method.EaseInOut;
					tp.ignoreTimeScale = false;
					
					TweenRotation tr = TweenRotation.Begin(gameObject, returnTime, target.rotation);
					tr.method = UITweener.Method.EaseInOut;
					tr.ignoreTimeScale = false;
				}
			}

			// Clearing the target stops LateUpdate following, so the tweens or path playback own
			// the camera until SetTarget runs again, for example in OnGameStart.
			target = null;
		}
	}
	
	void OnGameStart()
	{
		SetTarget(targetSide);
	}
	
	private void OnLevelSpawn()
	{

	}
	
	void OnSwitchCamera(CameraSwitch.Type type, float distance)
	{
		switch(type) 
		{
		case CameraSwitch.Type.Side:
			SetTarget(targetSide);
			break;
		case CameraSwitch.Type.Back:
			SetTarget(targetBack);
			break;
		case CameraSwitch.Type.Front:
			SetTarget(targetFront);
			break;
		default:
			break;
		}

		targetDistance = distance;
		// Set after SetTarget, which resets zoomLevel to 0, so this order is needed for the
		// distance to take effect.
		zoomLevel = distance;
	}

	public void Shake(float intensity = 0.2f, float decay = 0.01f)
	{
		// Overlapping shakes keep the stronger intensity. shakeDecay is never cleared, so once set
		// a later call can only lower it.
		shakeIntensity = Mathf.Max(intensity, shakeIntensity);
		shakeDecay = (shakeDecay > 0) ? Mathf.Min(decay, shakeDecay) : decay;
	}

	void OnShake(float intensity, float decay)
	{
		Shake(intensity, decay);
	}

	void OnBallSmashEnded()
	{	
		zoomIntensity = -1.0f;
	}

	void OnPlayerKilled()
	{
		// The camera drifts 5 units along the player's facing and follows at 0.1, slowly passing
		// the death point.
		targetDeathOffset = GetPlayerFacingOffset(5.0f);
		
		posSpeed = 0.1f;
		newPosSpeed = 0.1f;

		tilting = false;
		panUp = true;
	}

	void OnLevelWasContinued(LevelContinued levelContinued)
	{
		// level continued
		if(LevelManager.Singleton != null)
		{
			// move camera back from the level end position
			Vector3 targetPos = LevelManager.Singleton.LevelEndPosition + new Vector3(0.0f, 0.0f, -15.0f);
			
			TweenPosition tp = TweenPosition.Begin(gameObject, 1.0f, targetPos, true);
			tp.method = UITweener.Method.EaseInOut;
			tp.ignoreTimeScale = false;
			
			target = null;
		}
	}

	void OnDashStarted()
	{
		// UpdateSideView recomputes curPosSpeed each frame; resetting timeSinceDash is what starts
		// the catch-up curve.
		curPosSpeed = dashPosSpeed;
		timeSinceDash = 0.0f;

		tilting = false;
	}

	void OnLaunchPad(LauncherPad pad)
	{
		if(pad.destroyedPrefab != null)
		{
			Shake(0.1f, 0.005f);
		}
	}

	/// <summary>
	/// Records the wall in every case, but resets the profile only while running.
	/// </summary>
	void OnNewWall(Wall w, bool running)
	{
		curWall = w;
		
		if(running)
		{
			newPosSpeed = 1.0f;
			verticalSpeed = 1.0f;
			zoomLevel = 0.0f;
			zoomIntensity = 0.0f;
			lockHeight = true;
			// The height lock restarts at the target's current height.
			fixedHeight = TargetHeight;

			lastFixedOffset = tweenedOffset;
			fixedOffset = Vector3.zero;

			tilting = false;
			panUp = true;
			lastCameraEvent = 0.0f;
		}
	}

	void OnBounce(Transform t, bool running)
	{
		if((t != null) && running)
		{
			newPosSpeed = 1.0f;
			verticalSpeed = 1.0f;
			zoomLevel = 0.0f;
			zoomIntensity = 0.0f;
			lockHeight = true;
			// Locks height to the bounced-on transform's y rather than the target's.
			fixedHeight = t.position.y;

			lastFixedOffset = tweenedOffset;
			fixedOffset = Vector3.zero;

			tilting = false;
			panUp = true;
			lastCameraEvent = 0.0f;
		}
	}

	void OnActivatedJetpack(JetpackPickup pickup)
	{
		newPosSpeed = 2.0f;
		verticalSpeed = 3.0f;
		zoomLevel = zoomJetpackDistance;
		zoomIntensity = 0.0f;
		lockHeight = false;

		lastFixedOffset = tweenedOffset;
		// Each airborne profile unlocks height and blends the camera forward along the player's
		// facing.
		fixedOffset = GetPlayerFacingOffset(flyingForwardDistance);

		tilting = false;
		panUp = true;
		lastCameraEvent = 0.0f;
	}

	void OnActivatedGlider(GliderPickup pickup)
	{
		newPosSpeed = 2.0f;
		verticalSpeed = 5.0f;
		zoomLevel = zoomGliderDistance;
		zoomIntensity = 0.0f;
		lockHeight = false;

		lastFixedOffset = tweenedOffset;
		// The glider offset also drops the camera below the player.
		fixedOffset = (gliderDownDistance * Vector3.down) + GetPlayerFacingOffset(flyingForwardDistance);

		tilting = false;
		panUp = true;
		lastCameraEvent = 0.0f;
	}

	void OnEnteredCannon(Cannon c)
	{
		newPosSpeed = 1.0f;
		verticalSpeed = 2.0f;
		zoomLevel = zoomCannonDistance;
		zoomIntensity = 0.0f;
		lockHeight = false;

		lastFixedOffset = tweenedOffset;
		fixedOffset = GetPlayerFacingOffset(flyingForwardDistance);
		
		tilting = false;
		panUp = true;
		lastCameraEvent = 0.0f;
	}

	void OnEnteredPortal(Portal p)
	{
		newPosSpeed = 1.0f;
		verticalSpeed = 2.0f;
		zoomLevel = zoomCannonDistance;
		zoomIntensity = 0.0f;
		lockHeight = false;
		
		lastFixedOffset = tweenedOffset;
		fixedOffset = Vector3.zero;
		
		tilting = false;
		panUp = true;
		lastCameraEvent = 0.0f;
	}

	void OnExitedCannon(Cannon c)
	{
		newPosSpeed = 2.0f;
		verticalSpeed = 5.0f;
		zoomLevel = 0.0f;
		// Starts the custom zoom at its lowest; it then eases back through CustomZoomLevel.
		zoomIntensity = -1.0f;

		lastFixedOffset = tweenedOffset;
		fixedOffset = Vector3.zero;
		
		tilting = false;
		panUp = true;

		lastCameraEvent = 0.0f;
	}

	void OnEnteredPlatformTransition()
	{
		lastCameraEvent = 0.0f;

		newPosSpeed = 1.0f;
		verticalSpeed = 10.0f;
		// A negative zoom moves the camera in front of the target. For example, the halved value
		// -7.5 becomes a z offset of +7.5.
		zoomLevel = -15.0f;
		zoomIntensity = 0.0f;
		lockHeight = false;

		lastFixedOffset = tweenedOffset;
		fixedOffset = Vector3.zero;

		tilting = false;
		panUp = true;
	}

	void OnEnteredVehicle(Vehicle v)
	{
		vehicle = v;
		lastCameraEvent = 0.0f;

		if(v.turnBehavior == Vehicle.TurnBehavior.SwitchLanes)
		{
			// Lane-switching vehicles use the back view, whose lerp reads posSpeed directly, so
			// posSpeed easing toward 100 tightens the follow.
			target = targetBack;
			newPosSpeed = 100.0f;
		}
		else
		{
			newPosSpeed = 10.0f;
			verticalSpeed = 10.0f;
			zoomLevel = zoomVehicleDistance;
			zoomIntensity = 0.0f;
			lockHeight = false;

			lastFixedOffset = tweenedOffset;
			fixedOffset = GetPlayerFacingOffset(vehicleForwardDistance);

			tilting = false;
			panUp = true;
		}
	}

	void OnExitedVehicle(Vehicle v, bool isDestroyed)
	{
		// Exiting a destroyed vehicle leaves the vehicle profile in place.
		if(isDestroyed) return;

		target = targetSide;
		vehicle = null;
	
		verticalSpeed = 1.0f;
		newPosSpeed = 1.0f;
		zoomLevel = 0.0f;
		zoomIntensity = 0.0f;
		lockHeight = false;
		fixedHeight = TargetHeight;

		lastFixedOffset = tweenedOffset;
		fixedOffset = Vector3.zero;

		lastTargetPos = Vector3.zero;
		// Sets the zoom target at once instead of waiting for the next AdjustZoomTarget.
		targetDistance = zoomLevel;
		tilting = false;
		panUp = true;
		lastCameraEvent = 0.0f;
	}

	void OnEnteredWater(WaterVolume w)
	{
		newPosSpeed = 1.0f;
		verticalSpeed = 5.0f;
		zoomLevel = zoomWaterDistance;
		zoomIntensity = 0.0f;
		lockHeight = false;

		lastFixedOffset = tweenedOffset;
		fixedOffset = Vector3.zero;

		tilting = false;
		panUp = true;
		lastCameraEvent = 0.0f;
	}

	void OnExitedWater(WaterVolume w)
	{
		newPosSpeed = 1.0f;
		verticalSpeed = 1.0f;
		zoomLevel = 0.0f;
		zoomIntensity = 0.0f;
		lockHeight = true;
		fixedHeight = TargetHeight;

		lastFixedOffset = tweenedOffset;
		fixedOffset = Vector3.zero;

		panUp = true;
		lastCameraEvent = 0.0f;
	}

	void OnEnteredClimbingPath(ClimbPath path)
	{
		newPosSpeed = 1.0f;
		verticalSpeed = 2.0f;
		zoomLevel = zoomClimbingDistance;
		zoomIntensity = 0.0f;
		lockHeight = false;

		lastFixedOffset = tweenedOffset;
		fixedOffset = Vector3.zero;

		tilting = false;
		panUp = true;
		lastCameraEvent = 0.0f;
	}

	void OnEnteredRope(Rope rope)
	{
		// A zero speed makes posSpeed ease toward 0, so x-tracking fades out while on the rope.
		newPosSpeed = 0.0f;
		verticalSpeed = 1.0f;
		zoomLevel = zoomRopeDistance;
		lockHeight = true;
		fixedHeight = TargetHeight;

		lastFixedOffset = tweenedOffset;
		fixedOffset = GetPlayerFacingOffset(5.0f);

		tilting = false;
		// Stops the pan-up adjustment, so the locked height stays at the grab height.
		panUp = false;
		lastCameraEvent = 0.0f;
	}

	void OnExitedRope(Rope rope)
	{
		newPosSpeed = 0.1f;
		verticalSpeed = 1.0f;
		zoomLevel = 0.0f;
		zoomIntensity = 0.0f;

		// fixedOffset is left as is, so the rope's facing offset and lockHeight stay in effect
		// after exiting.
		lastFixedOffset = tweenedOffset;

		tilting = false;
		lastCameraEvent = 0.0f;
	}

	void SetTarget(Transform t)
	{
		// A null transform is ignored and the whole profile stays unchanged.
		if(t != null)
		{
			// Cancels any queued ResetZoom, so it cannot clear wide-zoom state after this reset.
			CancelInvoke("ResetZoom");
			
			target = t;

			fixedHeight = 0.0f;
			lastFixedOffset = Vector3.zero;
			fixedOffset = Vector3.zero;

			lockHeight = false;
			inWideZoom = false;
			zoomLevel = 0;
			zoomIntensity = 0.0f;
			targetDeathOffset = Vector3.zero;
			targetDistance = zoomLevel;
			// The zoom is set directly as well as its target, so the camera does not ease from the
			// old zoom.
			currentZoom = zoomLevel;

			zoomIntensity = 0.0f;
			posSpeed = 1.0f;
			verticalSpeed = 1.0f;
			curPosSpeed = 1.0f;
			newPosSpeed = 1.0f;
			tilting = false;
			vehicle = null;
			lastCameraEvent = 0.0f;

			panUp = true;
		}
	}

	// tweens
	Vector3 tweenedOffset;
	/// <summary>
	/// The speed posSpeed eases toward each frame; the handlers write this value, not posSpeed.
	/// </summary>
	float newPosSpeed;

	// cinematic
	Vector3 startCinematicPos;
	Quaternion startCinematicRot;
	/// <summary>
	/// Time since OnEnteredCinematic, compared against half of cinematicDuration.
	/// </summary>
	float cinematicTimeElapsed;
	float cinematicDuration;
}}
