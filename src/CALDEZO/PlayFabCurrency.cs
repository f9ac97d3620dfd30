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
            Empty
        }

        public enum CurrencyName
        {
            Empty
        }

        /// <summary>
        /// Every code currently maps to the same name.
        /// </summary>
        public static CurrencyName GetCurrencyName(CurrencyCode cc)
        {
            return CurrencyName.Empty;
        }
    }
}
