/*
 * Plays a list of tweens in a loop: each NextTween activates the next tween's object, rewinds it
 * and plays it forward.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ValroVio
{
	public class TweenChain : MonoBehaviour 
	{
		public List<UITweener> tweens = new List<UITweener>();
		private int tweenIndex = -1;
		public void Start() 
		{
			NextTween();
		}
		public void NextTween() 
		{
			// With three tweens the index runs 0, 1, 2, 0; an empty list makes the modulo throw.
			this.tweenIndex = (this.tweenIndex + 1) % this.tweens.Count;
			UITweener tween = this.tweens[this.tweenIndex];
			tween.gameObject.SetActive(true);
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}
}
