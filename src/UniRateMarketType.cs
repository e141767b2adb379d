/// <summary>
/// App stores a rating prompt can send the user to.
/// </summary>
public enum UniRateMarketType
{
    GooglePlay,
    AmazonAppstore
}
