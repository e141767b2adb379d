// Stand-in for Master Audio's AudioEventGroup: the type named by the game's ICustomEventReceiver; holds nothing.
namespace DarkTonic.MasterAudio
{
	public class AudioEventGroup
	{
	}
}
