/*
 * Writes CALDEZO.PlayFabInventory from a server catalog result. The file declares the enums
 * BundleId, ContainerId, ItemClass and ItemId, which Inventory parses ids into. Item ids are split
 * by the type Catalog.CatalogItem assigns each entry, and item classes are gathered separately.
 */
using PlayFab.ServerModels;
using PlayFab;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALDEZO;

public static class PlayFabInventoryGenerator {

    // Where CALDEZO.PlayFabInventory lives.
    public static string FilePath => Path.Combine(UnityEngine.Application.dataPath, "CALDEZO", "PlayFabInventory.cs");

    public static void GenerateInventory(GetCatalogItemsResult result)
    {
        // Sorted by the kinds Catalog gives, which Inventory sorts the player's items by.
        var ids = result.Catalog.ToLookup(item => new Catalog.CatalogItem(item).type, item => item.ItemId);
        // Blank classes are dropped and repeats removed, since each class may appear only once as
        // an enum member.
        var classes = result.Catalog.Select(item => item.ItemClass).Where(c => !string.IsNullOrEmpty(c)).Distinct();

        var source = "namespace CALDEZO\n{\n    public class PlayFabInventory\n    {\n" + string.Join("\n",
            EnumSource("BundleId", ids[Catalog.ItemType.Bundle]),
            EnumSource("ContainerId", ids[Catalog.ItemType.Container]),
            EnumSource("ItemClass", classes),
            EnumSource("ItemId", ids[Catalog.ItemType.Item])) + "    }\n}\n";

        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, source);
    }

    // Empty first, then each PlayFab id as its enum name (PlayFabExt.ToEnumName).
    public static string EnumSource(string name, IEnumerable<string> ids)
    {
        // Two ids give three members, Empty plus one per id; Empty comes first, so it takes value
        // 0 and is each enum's default.
        return "        public enum " + name + "\n        {\n            Empty"
            + string.Concat(ids.Select(id => ",\n            " + id.ToEnumName())) + "\n        }\n";
    }

    public static void ServerCallError(PlayFabError error)
    {
        UnityEngine.Debug.LogError(error.GenerateErrorReport());
    }
}
