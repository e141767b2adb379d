/*
 * Four screen corners where a counter label can be anchored.
 */
namespace CodeStage.AdvancedFPSCounter.Label
{
    public enum LabelAnchor : byte
    {
        UpperLeft = 0,
        UpperRight = 1,
        LowerLeft = 2,
        LowerRight = 3
    }
}
