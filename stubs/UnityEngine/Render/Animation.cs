// Stand-in for UnityEngine.Animation (legacy): remembers the clip last played or cross-faded to and sends that clip's events to its object, in order, as it starts (no timeline); moves nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		string playing;
		Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

		public void AddClip(AnimationClip clip, string newName)
		{
			clips[newName] = clip;
		}

		public void Play(string animation)
		{
			Begin(animation);
		}

		public void CrossFade(string animation, float fadeLength = 0.3f)
		{
			Begin(animation);
		}

		public bool IsPlaying(string animation)
		{
			return playing == animation;
		}

		void Begin(string animation)
		{
			playing = animation;
			AnimationClip clip;
			if (clips.TryGetValue(animation, out clip))
			{
				foreach (AnimationEvent e in clip.events)
				{
					gameObject.SendMessage(e.functionName, e.objectReferenceParameter != null ? (object)e.objectReferenceParameter : e.intParameter);
				}
			}
		}
	}
}
