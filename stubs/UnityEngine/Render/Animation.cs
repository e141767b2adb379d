// Stand-in for UnityEngine.Animation (legacy): remembers the clip last played or cross-faded to; moves nothing.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		string playing;

		public void Play(string animation)
		{
			playing = animation;
		}

		public void CrossFade(string animation, float fadeLength = 0.3f)
		{
			playing = animation;
		}

		public bool IsPlaying(string animation)
		{
			return playing == animation;
		}
	}
}
