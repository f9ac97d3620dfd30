using PlayFab.AdminModels;
using PlayFab;

public static class PlayFabCurrencyGenerator {

    public static void GenerateCurrencies(ListVirtualCurrencyTypesResult result)
    {
    }

    public static void ServerCallError(PlayFabError error)
    {
        UnityEngine.Debug.LogError(error.GenerateErrorReport());
    }
}
