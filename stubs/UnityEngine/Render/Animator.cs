// Stand-in for UnityEngine.Animator: keeps its current state (set by Play/CrossFade by name or hash), bools and triggers; moves nothing.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		static Dictionary<int, string> hashedNames = new Dictionary<int, string>();

		int stateHash;
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		HashSet<string> triggers = new HashSet<string>();

		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				hash = (hash ^ b) * 16777619;
			}
			int result = (int)hash;
			hashedNames[result] = name;
			return result;
		}

		static int FullPathHash(int hash)
		{
			string name;
			if (hashedNames.TryGetValue(hash, out name) && name.IndexOf('.') < 0)
			{
				return StringToHash("Base Layer." + name);
			}
			return hash;
		}

		public void Play(string stateName)
		{
			stateHash = FullPathHash(StringToHash(stateName));
		}

		public void CrossFade(string stateName, float transitionDuration)
		{
			stateHash = FullPathHash(StringToHash(stateName));
		}

		public void CrossFade(int stateNameHash, float transitionDuration)
		{
			stateHash = FullPathHash(stateNameHash);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			// layerIndex is ignored: every layer reports the one state last set, while Unity keeps
			// a current state for each layer.
			return new AnimatorStateInfo(stateHash);
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public void SetTrigger(string name)
		{
			triggers.Add(name);
		}

		public void ResetTrigger(string name)
		{
			triggers.Remove(name);
		}
	}
}
