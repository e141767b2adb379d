// Stand-in for Master Audio's EventSounds: a component the game only finds and enables or disables.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class EventSounds : MonoBehaviour
	{
	}
}
