// Stand-in for the PlayFab server and admin SDK models (PlayFab.ServerModels, PlayFab.AdminModels) the game names.
using System.Collections.Generic;

namespace PlayFab.ServerModels
{
    public class SetTitleDataRequest { public string Key, Value; }
    public class SetTitleDataResult { }
    public class UpdateUserDataRequest { public string PlayFabId; public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }
    public class GetCatalogItemsRequest { }
    public class GetCatalogItemsResult { public List<CatalogItem> Catalog; }
    public class CatalogItem
    {
        public string ItemId, ItemClass;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public CatalogItemBundleInfo Bundle;
        public CatalogItemContainerInfo Container;
    }
    public class CatalogItemBundleInfo { }
    public class CatalogItemContainerInfo { }
}

namespace PlayFab.AdminModels
{
    public class ListVirtualCurrencyTypesResult { public List<VirtualCurrencyData> VirtualCurrencies; }
    public class VirtualCurrencyData { public string CurrencyCode, DisplayName; }
}
