namespace CALDEZO
{
    /// <summary>
    /// This class is used to convert between the codes and the names
    /// for the currency you use.
    /// </summary>
    public class PlayFabCurrency
    {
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
