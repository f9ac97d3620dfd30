using PlayFab.ServerModels;
using PlayFab;

public static class PlayFabInventoryGenerator {

    public static void GenerateInventory(GetCatalogItemsResult result)
    {
     
    }

    public static void ServerCallError(PlayFabError error)
    {
        UnityEngine.Debug.LogError(error.GenerateErrorReport());
    }
}
