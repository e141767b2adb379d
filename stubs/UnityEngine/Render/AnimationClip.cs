// Stand-in for UnityEngine.AnimationClip and AnimationEvent: a clip is only its list of events, each a function name and its argument.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

		public void AddEvent(AnimationEvent evt)
		{
			events.Add(evt);
		}
	}

	public class AnimationEvent
	{
		public string functionName;
		public int intParameter;
		public Object objectReferenceParameter;
	}
}
