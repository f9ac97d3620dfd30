// Stand-in for the PlayFab title's servers: one in-memory backend, shared by PlayFabClientAPI and PlayFabServerAPI,
// holding accounts, user data, inventories, wallets, statistics, title data, the catalog, player events and cloud script.
// The host keeps the accounts in a file between its starts (UseFile); tests keep them in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;
using Server = PlayFab.ServerModels;

namespace PlayFab
{
    public static class PlayFabBackend
    {
        public class Player
        {
            public string PlayFabId, DisplayName, PushToken;
            public Dictionary<string, UserDataRecord> Data = new(), ReadOnlyData = new();
            public List<ItemInstance> Inventory = new();
            public Dictionary<string, int> VirtualCurrency = new(), Statistics = new();
        }
        public record PlayerEvent(string PlayFabId, string EventName, Dictionary<string, object> Body);

        // Test switch: the receipt validation service accepts store receipts only while this is set.
        public static bool AllowReceiptValidation;
        public static Dictionary<string, Player> Players;
        /// <summary>
        /// One logged-in player for the whole process: each login replaces it, whereas PlayFab
        /// tells callers apart by the session ticket each call carries.
        /// </summary>
        public static Player Current;
        public static Dictionary<string, string> TitleData;
        public static Dictionary<string, Server.CatalogItem> Catalog;
        public static List<PlayerEvent> Events;
        static Dictionary<string, string> logins;
        static HashSet<string> usedReceipts;
        static string file;
        class Saved { public Dictionary<string, Player> Players; public Dictionary<string, string> Logins; public HashSet<string> Receipts; }

        static PlayFabBackend() { Reset(); EngineDriver.OnReset += Reset; }

        static void Reset()
        {
            AllowReceiptValidation = false;
            Current = null;
            file = null;
            Players = new(); TitleData = new(); Events = new(); logins = new(); usedReceipts = new(); Catalog = new();
            // The title's catalog: the store products the game sells, classed by the kind their id names (boatskin,
            // sharkskin, adremoval) and priced in real-money cents ("RM") by the App Store tier their id ends with
            // (tier N: N dollars less a cent).
            foreach (var id in ("03454_boatskin01_motor_tier01 03454_boatskin02_racing_tier01 03454_boatskin03_sailing_tier01 " +
                "03454_boatskin04_polynesian_tier01 03454_boatskin05_submarine_tier01 03454_boatskin06_brody_tier01 " +
                "03454_boatskin07_hooper_tier01 03454_boatskin08_police_tier01 03454_boatskin09_hunter_tier01 " +
                "03454_boatskin10_river_tier01 03454_adremoval_micro_tier03 03454_sharkskin01_mecha_tier01 " +
                "03454_sharkskin02_scarred_tier01 03454_sharkskin03_hammer_tier01 03454_sharkskin04_goblin_tier01 " +
                "03454_sharkskin05_bull_tier01 03454_sharkskin06_tiger_tier01 03454_sharkskin07_thresher_tier01 " +
                "03454_sharkskin08_whale_tier01 03454_sharkskin09_baskin_tier01 03454_sharkskin10_device_tier01 " +
                "03454_sharkskin11_holo_tier01").Split(' '))
                Catalog[id] = new Server.CatalogItem { ItemId = id, ItemClass = id.Split('_')[1].TrimEnd("0123456789".ToCharArray()), VirtualCurrencyPrices = new() { ["RM"] = uint.Parse(id[^2..]) * 100 - 1 } };
        }

        // Loads the accounts kept in the file, and writes them there after each request from now on.
        public static void UseFile(string path)
        {
            file = path;
            if (!File.Exists(path)) return;
            var saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(path), json);
            (Players, logins, usedReceipts) = (saved.Players, saved.Logins, saved.Receipts);
        }

        internal class Refusal : Exception
        {
            public readonly PlayFabError Error;
            public Refusal(PlayFabErrorCode code, string message) : base(message) => Error = new PlayFabError { Error = code, ErrorMessage = message };
        }
        internal static Refusal Refuse(PlayFabErrorCode code, string message) => new(code, message);

        // Runs a request on the backend now and answers on the next frame, as a web call would.
        internal static void Answer<T>(Func<T> work, Action<T> ok, Action<PlayFabError> fail)
        {
            T result = default;
            PlayFabError error = null;
            try { result = work(); } catch (Refusal r) { error = r.Error; }
            if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(new Saved { Players = Players, Logins = logins, Receipts = usedReceipts }, json));
            EngineDriver.Later(() => { if (error == null) ok?.Invoke(result); else fail?.Invoke(error); });
        }

        static readonly JsonSerializerOptions json = new() { IncludeFields = true };
        // What comes back over the wire is a copy of the backend's state.
        internal static T Wire<T>(T x) => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(x, json), json);
        static string NewId() => Guid.NewGuid().ToString("N")[..16].ToUpperInvariant();

        internal static Player Me => Current ?? throw Refuse(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
        internal static Player Find(string id) => id != null && Players.TryGetValue(id, out var p) ? p : throw Refuse(PlayFabErrorCode.AccountNotFound, "User not found");

        internal static LoginResult Login(string kind, string id, bool? create, GetPlayerCombinedInfoRequestParams info)
        {
            if (string.IsNullOrEmpty(id)) throw Refuse(PlayFabErrorCode.InvalidParams, "A device or custom id is required");
            bool created = !logins.TryGetValue(kind + ":" + id, out var playFabId);
            if (created)
            {
                if (create != true) throw Refuse(PlayFabErrorCode.AccountNotFound, "User not found");
                // New players start with 0 of the title's one virtual currency, coins (CO).
                Players[playFabId = NewId()] = new Player { PlayFabId = playFabId, VirtualCurrency = new() { ["CO"] = 0 } };
                logins[kind + ":" + id] = playFabId;
            }
            var p = Current = Players[playFabId];
            return new LoginResult
            {
                PlayFabId = playFabId, NewlyCreated = created,
                InfoResultPayload = info == null ? null : new GetPlayerCombinedInfoResultPayload
                {
                    UserData = info.GetUserData ? Wire(p.Data) : null,
                    UserInventory = info.GetUserInventory ? Wire(p.Inventory) : null,
                    TitleData = info.GetTitleData ? new(TitleData) : null
                }
            };
        }

        // A null value removes the key.
        internal static void SetData(Dictionary<string, UserDataRecord> data, Dictionary<string, string> values)
        {
            foreach (var kv in values ?? new Dictionary<string, string>())
                if (kv.Value == null) data.Remove(kv.Key); else data[kv.Key] = new UserDataRecord { Value = kv.Value };
        }

        // Adds catalog items to a player's inventory; all or nothing.
        internal static List<ItemInstance> Grant(Player p, IEnumerable<string> ids)
        {
            var granted = ids.Select(id => id != null && Catalog.TryGetValue(id, out var c) ? c : throw Refuse(PlayFabErrorCode.ItemNotFound, "Item not found: " + id))
                .Select(c => new ItemInstance { ItemId = c.ItemId, ItemClass = c.ItemClass, ItemInstanceId = NewId() }).ToList();
            p.Inventory.AddRange(granted);
            return granted;
        }

        internal static PurchaseItemResult Purchase(PurchaseItemRequest r)
        {
            var p = Me;
            if (r.ItemId == null || !Catalog.TryGetValue(r.ItemId, out var c)) throw Refuse(PlayFabErrorCode.ItemNotFound, "Item not found: " + r.ItemId);
            uint price = 0;
            if (r.VirtualCurrency == null || r.VirtualCurrency == "RM" || c.VirtualCurrencyPrices == null || !c.VirtualCurrencyPrices.TryGetValue(r.VirtualCurrency, out price))
                throw Refuse(PlayFabErrorCode.WrongVirtualCurrency, r.ItemId + " is not sold for " + r.VirtualCurrency);
            if (price != r.Price) throw Refuse(PlayFabErrorCode.WrongPrice, r.ItemId + " costs " + price);
            int balance = p.VirtualCurrency.GetValueOrDefault(r.VirtualCurrency);
            if (balance < price) throw Refuse(PlayFabErrorCode.InsufficientFunds, "Not enough " + r.VirtualCurrency);
            p.VirtualCurrency[r.VirtualCurrency] = balance - (int)price;
            return new PurchaseItemResult { Items = Wire(Grant(p, new[] { r.ItemId })) };
        }

        // Grants the catalog item a store receipt names, once per transaction.
        internal static T Validate<T>(Func<JsonElement> read, string productKey, string transactionKey) where T : new()
        {
            var p = Me;
            if (!AllowReceiptValidation) throw Refuse(PlayFabErrorCode.InvalidReceipt, "The receipt could not be validated");
            string product, transaction;
            try { var j = read(); product = j.GetProperty(productKey).GetString(); transaction = j.GetProperty(transactionKey).GetString(); }
            catch (Exception) { throw Refuse(PlayFabErrorCode.InvalidReceipt, "Malformed receipt"); }
            if (usedReceipts.Contains(transaction)) throw Refuse(PlayFabErrorCode.ReceiptAlreadyUsed, "Receipt already used");
            Grant(p, new[] { product });
            usedReceipts.Add(transaction);
            return new T();
        }

        internal static GetLeaderboardResult Leaderboard(GetLeaderboardRequest r)
        {
            _ = Me;
            // A missing statistic name gives an empty leaderboard here, where PlayFab refuses the
            // request because the name is required.
            string stat = r.StatisticName ?? "";
            return new GetLeaderboardResult
            {
                Leaderboard = Players.Values.Where(p => p.Statistics.ContainsKey(stat)).OrderByDescending(p => p.Statistics[stat])
                    .Select((p, i) => new PlayerLeaderboardEntry { DisplayName = p.DisplayName, StatValue = p.Statistics[stat], Position = i })
                    .Skip(r.StartPosition).Take(r.MaxResultsCount ?? 10).ToList()
            };
        }

        // A failing function answers with Error set, as a script exception does; the call itself succeeds.
        internal static ExecuteCloudScriptResult CloudScript(ExecuteCloudScriptRequest r)
        {
            var p = Me;
            var result = new ExecuteCloudScriptResult();
            try { result.FunctionResult = Run(p, r.FunctionName, JsonSerializer.SerializeToElement(r.FunctionParameter, json)); }
            catch (Exception e) { result.Error = new ScriptExecutionError { Message = e.Message }; }
            return result;
        }

        static List<string> Ids(JsonElement a) => JsonSerializer.Deserialize<List<string>>(a);

        /// <summary>
        /// The title's cloud script functions are written here in C# and run in process, where
        /// PlayFab runs the title's JavaScript on its servers.
        /// </summary>
        static object Run(Player p, string name, JsonElement a)
        {
            switch (name)
            {
                case "GetTitleDataAB":
                    var key = a.GetProperty("TitleKey").GetString();
                    return TitleData.TryGetValue(key, out var value) ? value : throw new KeyNotFoundException("No title data for " + key);
                case "GrantPurchasedItem":
                case "GrantAdRewards":
                case "GrantQuestRewards":
                    Grant(p, Ids(a));
                    return null;
                case "GrantLevelUpRewards":
                    int level = a.GetProperty("LevelToClaim").GetInt32();
                    if (p.ReadOnlyData.TryGetValue("LevelClaimed", out var claimed) && int.Parse(claimed.Value) >= level)
                        throw new InvalidOperationException("Level " + level + " rewards already claimed");
                    Grant(p, Ids(a.GetProperty("RewardList")));
                    p.ReadOnlyData["LevelClaimed"] = new UserDataRecord { Value = level.ToString() };
                    return null;
                case "UpdateItemCustomData":
                    var item = p.Inventory.Find(i => i.ItemId == a.GetProperty("ItemId").GetString()) ?? throw new KeyNotFoundException("Item not in inventory");
                    foreach (var d in a.GetProperty("Data").EnumerateObject()) (item.CustomData ??= new())[d.Name] = d.Value.GetString();
                    return null;
                case "UpdateReadOnlyData":
                    SetData(p.ReadOnlyData, JsonSerializer.Deserialize<Dictionary<string, string>>(a));
                    return null;
                case "UpdatePlayerStatistic":
                    foreach (var s in JsonSerializer.Deserialize<List<StatisticUpdate>>(a, json)) p.Statistics[s.StatisticName] = s.Value;
                    return null;
                default:
                    throw new MissingMethodException("No function named " + name + " was found to execute");
            }
        }
    }
}
