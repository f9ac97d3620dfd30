namespace BreachUI
{
    /// <summary>
    /// Which way DelayedEvent shows its progress: elapsed time upward, or remaining time downward.
    /// </summary>
    public enum CountDirection
    {
        Ascending,
        Decending
    }
}
