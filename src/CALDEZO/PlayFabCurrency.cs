namespace CALDEZO
{
    /// <summary>
    /// This class is used to convert between the codes and the names
    /// for the currency you use.
    /// </summary>
    public class PlayFabCurrency
    {
        /// <summary>
        /// Enum names here must match the currency code keys returned by PlayFab, since the wallet
        /// parses them by name.
        /// </summary>
        public enum CurrencyCode
        {
            Empty,
            CO
        }

        public enum CurrencyName
        {
            Empty,
            Coins
        }

        public static CurrencyName GetCurrencyName(CurrencyCode cc)
        {
            switch (cc)
            {
                case CurrencyCode.CO: return CurrencyName.Coins;
                default: return CurrencyName.Empty;
            }
        }
    }
}
