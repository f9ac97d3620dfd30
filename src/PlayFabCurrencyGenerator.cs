/*
 * Writes a C# source file declaring CALDEZO.PlayFabCurrency from the title's virtual currencies.
 * It contains a CurrencyCode enum, a CurrencyName enum and a GetCurrencyName switch with one case
 * per currency, mapping its code member to its display-name member. Both enums are built by
 * PlayFabInventoryGenerator.EnumSource, so each starts with Empty.
 */
using PlayFab.AdminModels;
using PlayFab;
using System.IO;
using System.Linq;
using CALDEZO;

public static class PlayFabCurrencyGenerator {

    // Where CALDEZO.PlayFabCurrency lives.
    public static string FilePath => Path.Combine(UnityEngine.Application.dataPath, "CALDEZO", "PlayFabCurrency.cs");

    public static void GenerateCurrencies(ListVirtualCurrencyTypesResult result)
    {
        var currencies = result.VirtualCurrencies;

        var source = "namespace CALDEZO\n{\n    /// <summary>\n    /// This class is used to convert between the codes and the names\n    /// for the currency you use.\n    /// </summary>\n    public class PlayFabCurrency\n    {\n"
            + PlayFabInventoryGenerator.EnumSource("CurrencyCode", currencies.Select(c => c.CurrencyCode)) + "\n"
            + PlayFabInventoryGenerator.EnumSource("CurrencyName", currencies.Select(c => c.DisplayName).Distinct()) + "\n"
            + "        public static CurrencyName GetCurrencyName(CurrencyCode cc)\n        {\n            switch (cc)\n            {\n"
            + string.Concat(currencies.Select(c => "                case CurrencyCode." + c.CurrencyCode.ToEnumName() + ": return CurrencyName." + c.DisplayName.ToEnumName() + ";\n"))
            + "                default: return CurrencyName.Empty;\n            }\n        }\n    }\n}\n";

        // WriteAllText needs the folder to exist; an existing file at the path is overwritten.
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, source);
    }

    public static void ServerCallError(PlayFabError error)
    {
        // Matches PlayFab's error callback signature and only logs the report.
        UnityEngine.Debug.LogError(error.GenerateErrorReport());
    }
}
