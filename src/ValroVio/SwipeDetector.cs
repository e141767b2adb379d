/*
 * Detects single-axis swipes of mouse button 0 inside a configurable screen region and reports
 * them through three delegates. Start turns screenTarget and screenArea into a pixel rectangle. In
 * Update, a press inside it records the start and fires OnSwipeStarted; each held frame inside it
 * cancels on too much off-axis drift or passes that frame's movement to OnSwipeProgress. The
 * release checks duration and on-axis distance before setting lastSwipe and firing
 * OnSwipeCompleted. isVertical picks y or x as the swipe axis.
 */
using UnityEngine;

namespace ValroVio
{
	public class SwipeDetector : MonoBehaviour
	{
		public enum SwipeDirection
		{
			None = 0,
			Up = 1,
			Down = 2,
			Left = 3,
			Right = 4
		}
		public enum ScreenTarget
		{
			Top = 0,
			Bottom = 1,
			Center = 2,
			Left = 3,
			Right = 4,
			All = 5
		}
		public bool isVertical;
		public ScreenTarget screenTarget = ScreenTarget.All;
		public Vector2 screenArea = new Vector2(0.2f, 0.2f);
		/// <summary>
		/// comfortZone and minSwipeDist are pixels of Input.mousePosition; maxSwipeTime is seconds
		/// of Time.time.
		/// </summary>
		public float comfortZone = 70;
		public float minSwipeDist = 14;
		public float maxSwipeTime = 0.5f;
		public delegate void SwipeProgress(Vector3 frameDelta);
		public SwipeProgress OnSwipeProgress;
		public delegate void SwipeStarted();
		public SwipeStarted OnSwipeStarted;
		public delegate void SwipeCompleted(Vector3 delta, float progress);
		public SwipeCompleted OnSwipeCompleted;
		/// <summary>
		/// topLeft holds the region's left and top edges and bottomRight its right and bottom, with
		/// y growing upward as in Input.mousePosition.
		/// </summary>
		private Vector2 topLeft;
		private Vector2 bottomRight;
		private float startTime;
		private Vector3 startPos;
		private Vector3 lastPos;
		public SwipeDirection lastSwipe;
		public float lastSwipeTime;
		private bool couldBeSwipe;
		public bool CouldBeSwipe { get { return this.couldBeSwipe; } }
		void Start() 
		{
			// Padding is half of screenArea times the screen size: on a 1000×800 screen with the
			// default 0.2 it is (100, 80), so Top covers y 720–800 and Center covers x 400–600, y
			// 320–480.
			Vector2 padding = new Vector2(Screen.width * screenArea.x, Screen.height * screenArea.y)/2.0f;
			switch (screenTarget)
			{
				case ScreenTarget.Top:
					topLeft = new Vector2(0, Screen.height);
					bottomRight = new Vector2(Screen.width, Screen.height - padding.y);
				break;
				case ScreenTarget.Bottom:
					topLeft = new Vector2(0, padding.y);
					bottomRight = new Vector2(Screen.width, 0);
				break;
				case ScreenTarget.Center:
					topLeft = new Vector2(Screen.width/2 - padding.x, Screen.height/2 + padding.y);
					bottomRight = new Vector2(Screen.width/2 + padding.x, Screen.height/2 - padding.y);
				break;
				case ScreenTarget.Left:
					topLeft = new Vector2(0, Screen.height);
					bottomRight = new Vector2(padding.x, 0);
				break;
				case ScreenTarget.Right:
					topLeft = new Vector2(Screen.width - padding.x, Screen.height);
					bottomRight = new Vector2(Screen.width, 0);
				break;
				default:
					topLeft = new Vector2(0, Screen.height);
					bottomRight = new Vector2(Screen.width, 0);
				break;
			}
		}
		void Update() 
		{
			if (Input.GetMouseButtonDown(0)) 
			{
				// A press outside the region starts nothing, and couldBeSwipe is still false from
				// the last release, so that release completes no swipe.
				if (InSwipeRange()) 
				{
					this.lastSwipe = SwipeDirection.None;
					this.lastSwipeTime = 0.0f;
					this.lastPos = Input.mousePosition;
					couldBeSwipe = true;
					startPos = Input.mousePosition;
					startTime = Time.time;
					if(OnSwipeStarted != null)
						OnSwipeStarted();
				}
			}
			else if (Input.GetMouseButton(0))
			{
				// Frames outside the region leave lastPos behind, so the next in-range progress
				// delta spans the whole jump.
				if (InSwipeRange()) 
				{
					// Drift is measured from the press point on the other axis; once past
					// comfortZone the gesture cannot complete, though progress callbacks resume on
					// later frames back within the zone.
					if (Mathf.Abs(isVertical ? (Input.mousePosition - startPos).x : (Input.mousePosition - startPos).y) > comfortZone) 
					{
						couldBeSwipe = false;
					}
					else 
					{
						Vector3 delta = Input.mousePosition - lastPos;
						if(OnSwipeProgress != null)
							OnSwipeProgress(delta);
					}
					lastPos = Input.mousePosition;
				}
			}
			else if (Input.GetMouseButtonUp(0)) 
			{
				// The release is handled even outside the region.
				if (couldBeSwipe) 
				{
					float swipeTime = Time.time - startTime;
                    Vector3 delta = Input.mousePosition - startPos;
                    float swipeDistance = Mathf.Abs(isVertical ? delta.y : delta.x);
					// Both limits are strict: with the defaults, a swipe of exactly 0.5 seconds or
					// exactly 14 pixels fails.
					if (swipeTime < maxSwipeTime && swipeDistance > minSwipeDist) 
					{
                        // swipeDistance > minSwipeDist guarantees a nonzero axis delta here, so one
                        // branch always sets lastSwipe.
                        float direction = Mathf.Sign(isVertical ? delta.y : delta.x);
						if (direction > 0.0f) 
						{
							this.lastSwipe = isVertical ? SwipeDirection.Up : SwipeDirection.Right;
						}
						else if (direction < 0.0f) 
						{
							this.lastSwipe = isVertical ? SwipeDirection.Down : SwipeDirection.Left;
						}
						this.lastSwipeTime = Time.time;
						// The second argument equals swipeTime, the gesture's duration in seconds.
						if(OnSwipeCompleted != null)
							OnSwipeCompleted(delta, this.lastSwipeTime - this.startTime);
					}
				}
				// Cleared on every release, so later held frames cannot complete a swipe without a
				// new in-range press.
				couldBeSwipe = false;
			}
		}
		private bool InSwipeRange() 
		{
			Vector3 pointer = Input.mousePosition;
			return pointer.x >= topLeft.x && pointer.y <= topLeft.y && pointer.x <= bottomRight.x && pointer.y >= bottomRight.y;
		}
	}
}
