// Stand-in for Master Audio's PlaylistController: a scene object whose AudioSource (legacy audio shortcut) the game sets the pitch of.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class PlaylistController : MonoBehaviour
	{
	}
}
