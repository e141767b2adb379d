/*
 * Builds a cannon-hopping level at start: a first cannon at the origin, then cannons at random
 * steps to the right until a limit near maxLength, each possibly given a ping-pong slide or swing.
 * Each new cannon also decides whether the previous one gets motion. A row of stars is laid from
 * the previous cannon toward the new one, with the total capped at the level manager's star count.
 * An end marker closes the run at maxLength.
 */
using UnityEngine;

namespace ValroVio
{
	public class CannonFireGenerator : MonoBehaviour
	{
		public Transform endPrefab;
		public Transform starPrefab;
		public Transform cannonPrefab;
		public float maxLength = 200f;
		public float maxVerticalOffset = 10f;
		public float minHorizontalOffset = 5f;
		public float maxHorizontalOffset = 10f;
		public float movingProbability = 0.25f;
		public float rotatingProbability = 0.25f;
		public float speed = 1f;

		private void Start () 
		{
			Create();
		}
		
		private void Create()
		{
			// The up axis is +x, so every cannon fires rightward until a rotation tween changes
			// it.
			Quaternion q = Quaternion.LookRotation(Vector3.back, Vector3.right);
			Transform lastCannon = Spawn(cannonPrefab, 0f, 0f, q);
			float rightMost = maxLength - maxHorizontalOffset - 10f;
			// With the defaults, rightMost is 200-10-10 = 180 and the mean step is 7.5, giving 24
			// cannons to split the stars; starsPerCannon uses integer division, so fewer stars
			// than cannons places none.
			int cannonCount = (int)(rightMost/((minHorizontalOffset+maxHorizontalOffset)/2f));
			int starsPerCannon = LevelManager.Singleton.StarsPerMinigame/cannonCount;
			int nStars = 0;
			float x = 0f;
			while (x < rightMost)
			{
				x += Random.Range(minHorizontalOffset, maxHorizontalOffset);
				float y = Random.Range(-maxVerticalOffset, maxVerticalOffset);
				Transform curCannon = Spawn(cannonPrefab, x, y, q);
				
				if (Random.Range(0f, 1f) < movingProbability)
				{
					AddTranslation(curCannon);
				}
				if (Random.Range(0f, 1f) < rotatingProbability)
				{
					AddRotation(curCannon);
				}
				
				// If the new cannon sits farther from y = 0 than the previous one, the predecessor
				// is given a swing; otherwise it slides, unless it already has a tween.
				if (Mathf.Abs(lastCannon.position.y) < Mathf.Abs(curCannon.position.y))
				{
					if (lastCannon.GetComponent<TweenRotation>() == null)
					{
						AddRotation(lastCannon);
					}
				}
				else
				{
					if (lastCannon.GetComponent<TweenPosition>() == null &&
						lastCannon.GetComponent<TweenRotation>() == null)
					{
						AddTranslation(lastCannon);
					}
				}

				float starSpacing = 2f;
				Vector3 dir = (curCannon.position - lastCannon.position).normalized;
				Vector3 starStart = lastCannon.position + 15f*dir;
				// A sliding predecessor has no fixed aim, so its stars run straight along +x from
				// y = 0.
				if (lastCannon.GetComponent<TweenPosition>() != null)
				{
					dir = Vector3.right;
					starStart = lastCannon.position.x*Vector3.right + 15f*dir;
				}
				for (int i = 0; i < starsPerCannon; i++)
				{
					if (nStars < LevelManager.Singleton.StarsPerMinigame)
					{
						Spawn(starPrefab, starStart.x, starStart.y, Quaternion.identity);
						starStart += starSpacing*dir;
						nStars++;
					}
				}

				lastCannon = curCannon;
			}
			
			Instantiate(endPrefab, Vector3.right*maxLength, Quaternion.LookRotation(Vector3.right, Vector3.up));
		}
		
		private Transform Spawn(Transform prefab, float x, float y, Quaternion q)
		{
			Vector3 pos = x*Vector3.right + y*Vector3.up;
			return Instantiate(prefab, pos, q) as Transform;
		}

		private void AddRotation(Transform cannon)
		{
			// Swings the barrel between -120 and -60 degrees about z, which is up to 30 degrees
			// below and above the +x firing line.
			cannon.rotation = Quaternion.Euler(0f, 0f, -120f);
			TweenRotation tweenRot = TweenRotation.Begin(cannon.gameObject, 1f, Quaternion.Euler(0f, 0f, -60f));
			tweenRot.method = UITweener.Method.Linear;
			tweenRot.style = UITweener.Style.PingPong;
			tweenRot.ignoreTimeScale = false;
		}
		
		private void AddTranslation(Transform cannon)
		{
			// Ping-pongs the cannon to its mirror image across y = 0 and back.
			Vector3 endPos = new Vector3(cannon.position.x, -cannon.position.y, 0f);
			TweenPosition tweenPos = TweenPosition.Begin(cannon.gameObject, 1f, endPos);
			tweenPos.method = UITweener.Method.EaseInOut;
			tweenPos.style = UITweener.Style.PingPong;
			tweenPos.ignoreTimeScale = false;
		}
	}
}
