// Stand-in for UnityEngine.AnimatorStateInfo: the hash of an Animator's current state ("Base Layer.<state>").
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		int hash;

		internal AnimatorStateInfo(int nameHash)
		{
			hash = nameHash;
		}

		public int nameHash
		{
			get { return hash; }
		}
	}
}
