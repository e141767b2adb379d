using UnityEngine;

namespace ValroVio
{
	/// <summary>
	/// Movement script for entities moving around / along a generic curve / path / spline.
	/// The formula for position is the exact same as the hyperspace stage, where
	/// it is specified in terms of arc length along the spline, a radius around the spline
	/// and finally the rotation around the tangent of the spline at that point.
	/// </summary>
	public class EntMovement : MonoBehaviour
	{
		public delegate void MoveEvent();
        public event MoveEvent OnMoveEvent;

        public void TriggerMoveEvent()
        {
            if (OnMoveEvent != null) OnMoveEvent();
        }

		public float speed = 0.01f;					//!< Speed at which the ent moves (distance per second)
		public float moveRange = 40f;				//!< Within this distance away from the target, it will start moving
		public float followRange = 15f;				//!< The ideal range to maintain when following the target
		public float followDuration = 3.0f;			//!< The maximum duration to follow
		public float chargeRange = 15f;				//!< Range at which to initiate a charge

		public EntMovement target;					//!< The target to follow
		public float torque;						//!< Torque to apply around spline tangent
		public bool faceForward;					//!< Whether to face it backwards or not
		public bool comeFromBehind;					//!< Flip the direction from which the ship comes
		public bool followTarget;					//!< Whether to follow the target
		public bool chargeTarget;					//!< Whether to charge towards the target

		public float startDistance;					//!< Starting distance away from player
		public float startOffset;					//!< Starting rotation around spline
		public float startDepth;					//!< Starting offset from the spline

		protected float distance;
		protected float offset;
		protected float depth;

		protected bool isMoving;
		protected bool inFormation;
		protected bool isFollowing;
		protected float followTime;

		protected Formation formation;              //!< Formation that this ent belongs to

		protected Transform cachedTransform;

		protected virtual void Awake()
		{
			cachedTransform = transform;

			distance = startDistance;
			offset = startOffset;
			depth = startDepth;
		}

		protected virtual void OnEnable()
		{
			// A zero move range makes the ent move from the start without waiting for a target to
			// come near, despite the wording of the comment beside it.
			isMoving = moveRange == 0f; // If the move range has been set to zero, it never activates
		}

		protected virtual void OnDisable()
		{
			if(formation != null)
			{
				formation.RemoveEnt(this);
			}
		}

		/// <summary>
		/// Converts distance, offset, depth to 3-axis position.
		/// </summary>
		/// <param name='distance'>arc length along the path</param>
		/// <param name='offset'>rotation around the spline in degrees</param>
		/// <param name='depth'>how far off the spline to offset</param>
		public virtual Vector3 CoordinatesToPosition(float distance, float offset, float depth)
		{
			return new Vector3(distance, offset, depth);
		}

		public bool IsMoving { get { return isMoving; } }
		public bool IsFollowing { get { return isFollowing; } set { isFollowing = value; }}
		public bool InFormation { get { return formation != null; }}

		/// <summary>
		/// Joining a formation zeroes speed, so the ent stops advancing on its own.
		/// </summary>
		public void SetFormation(Formation f)
		{
			formation = f;
			speed = 0f;
		}

		/// <summary>
		/// Stores the current coordinates as the start values, so that Reset later returns here
		/// rather than to the inspector values.
		/// </summary>
		public void Initialize()
		{
			startDistance = distance;
			startOffset = offset;
			startDepth = depth;

			UpdatePosition();
		}

		public float Distance
		{
			get { return distance; }
			set { distance = value; }
		}

		public float Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public float Depth
		{
			get { return depth; }
			set { depth = value; }
		}

		public virtual bool IsOutsideLevel()
		{
			return false;
		}

		public virtual void Reset()
		{
			distance = startDistance;
			offset = startOffset;
			depth = startDepth;

			isFollowing = false;
			formation = null;
			followTime = 0f;

			UpdatePosition();
		}

		/// <summary>
		/// Runs in LateUpdate so that a target's Distance already holds this frame's value when it
		/// is compared.
		/// </summary>
		private void LateUpdate()
		{
			// The inFormation field is never set in this class, so this check only takes effect if
			// a subclass assigns it; SetFormation and InFormation use the formation field instead.
			if(inFormation)
			{
				return; // Don't do updates if we are part of a formation
			}
			
			isFollowing = false;

			if(target != null)
			{
				float distanceFromTarget = distance - target.Distance;

				// Following happens only while the ent is between followRange - 5 and followRange
				// ahead of the target, for at most followDuration seconds in total. For example,
				// with followRange 15, following covers a lead of 10 to 15.
				if(followTarget &&
				   followTime < followDuration &&
				   distanceFromTarget <= followRange &&
				   distanceFromTarget >= followRange - 5.0f)
				{
					followTime += Time.deltaTime;

					// Catch up to the target's ideal range
					distance = Mathf.Lerp(distance, target.Distance + followRange, 10.0f * Time.deltaTime);

					isFollowing = true;
				}

				if(!isFollowing)
				{
					if(chargeTarget && distanceFromTarget < chargeRange)
					{
						distance = Mathf.Lerp(distance, target.Distance, Time.deltaTime);
						ApproachTargetOffset();
					}
					else if(distanceFromTarget < (comeFromBehind ? -moveRange : moveRange))
					{
						ContinueMoving();
					}
				}
			}
			
			if(isMoving)
			{
				// A following ent's distance is driven by the lerp above, so speed is not added on
				// top of it.
				if(!isFollowing)
				{
					distance += speed * Time.deltaTime;
				}

				UpdateTorque();
			}
			
			UpdatePosition();
		}

		public void StopMoving()
		{
			isMoving = false;
		}

		/// <summary>
		/// The move event fires only on the change from stopped to moving, never on repeated calls.
		/// </summary>
		public void ContinueMoving()
		{
			if(!isMoving)
            {
                TriggerMoveEvent();
            }

			isMoving = true;
		}

		protected virtual void UpdateTorque()
		{
			offset += Time.deltaTime * torque;
		}

		/// <summary>
		/// The base version is a plain difference. HyperspaceMovement overrides it with a wrapped
		/// angle difference.
		/// </summary>
		public virtual float OffsetFrom(float other)
		{
			return offset - other;
		}

		public float OffsetFrom(EntMovement other)
		{
			if(other == null)
			{
				return 0f;
			}

			return OffsetFrom(other.Offset);
		}

		public virtual void ApproachTargetOffset()
		{
			// Lerp the offset toward the target

			offset = Mathf.Lerp(offset, target.Offset, Time.deltaTime);
		}

		public float OffsetFromTarget() { return OffsetFrom(target); }

		/// <summary>
		/// Gets the distance away from the other ent.
		/// </summary>
		public float DisplacementFromTarget() { return DisplacementFrom(target); }

		public virtual float DisplacementFrom(EntMovement other)
		{
			if(other == null)
			{
				return 0f;
			}
			else
			{
				return distance - other.Distance;
			}
		}
		
		protected virtual void UpdatePosition()
		{
		}

		/// <summary>
		/// Lets the position be previewed outside play mode, where Awake may not have cached the
		/// transform. Depth is left as it is.
		/// </summary>
		public void EditorUpdatePosition()
		{
			cachedTransform = transform;

			distance = startDistance;
			offset = startOffset;
			UpdatePosition();
		}
	}
}
