/// <summary>
/// Currency a purchase is paid in, coins or gems; Coins is 0.
/// </summary>
public enum BuyUnit
{
    Coins,
    Gems
}
