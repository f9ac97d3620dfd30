/// <summary>
/// How RewardedAdManager sizes the reward of a watched ad.
/// </summary>
public enum RewardMode
{
    MultiplyWinnings,
    RandomRange,
    JawsModePrize,
    BoatModePrize
}
