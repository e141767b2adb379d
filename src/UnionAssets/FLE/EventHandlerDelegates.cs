/*
 * Two handler delegate types: one taking a CEvent, one taking nothing.
 */
namespace UnionAssets.FLE
{
    public delegate void DataEventHandlerFunction(CEvent e);
    public delegate void EventHandlerFunction();
}
