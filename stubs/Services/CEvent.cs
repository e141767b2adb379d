// Stand-in for Union Assets' CEvent (the event argument the game's UnionAssets.FLE delegates name): carries nothing.
namespace UnionAssets.FLE
{
	public class CEvent
	{
	}
}
