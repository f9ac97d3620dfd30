/*
 * Keeps the player's PlayFab item instances in three reactive dictionaries: one for items, one for
 * bundles and one for containers. Each is keyed by an enum id from the generated
 * CALDEZO.PlayFabInventory. FetchPlayFabInventory fills them by looking up each owned instance in
 * a Catalog to choose the dictionary. The purchase methods send a PurchaseItemRequest and store
 * the returned instance, and LevelUpItem raises one numeric custom-data stat through a cloud
 * script. Results and failures reach callers through three Rx subjects that exist only once the
 * matching Observe method has been called, so events raised before that are dropped.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using CALDEZO;

public class Inventory : SerializedMonoBehaviour
{
    /// <summary>
    /// Keyed by enum member rather than PlayFab id string, so each key holds one instance and a
    /// later write for the same id replaces the earlier one.
    /// </summary>
    [SerializeField]
    public ReactiveDictionary<PlayFabInventory.ItemId, ItemInstance> items;
    [SerializeField]
    public ReactiveDictionary<PlayFabInventory.BundleId, ItemInstance> bundles;
    [SerializeField]
    public ReactiveDictionary<PlayFabInventory.ContainerId, ItemInstance> containers;

    /// <summary>
    /// Payload of ObserveLevelUp: the item whose stat rose, with the stat's level before and after,
    /// for example 3 and 4.
    /// </summary>
    public struct LevelUpData
    {
        public ItemInstance itemInstance;
        public int oldLevel;
        public int newLevel;

    }
    /// <summary>
    /// Created on demand by the Observe methods; every emit goes through ?. so nothing is sent
    /// until someone has asked to observe.
    /// </summary>
    private Subject<LevelUpData> levelUpItemEvent;
    private Subject<Unit> fetchInventoryEvent;
    private Subject<Unit> purchaseItemEvent;

    #region InitializationEventCalling
    public void Start()
    {
        // Replaces whatever the inspector serialized with empty dictionaries, so the inventory is
        // filled only by later fetches and purchases.
        items = new ReactiveDictionary<PlayFabInventory.ItemId, ItemInstance>();
        bundles = new ReactiveDictionary<PlayFabInventory.BundleId, ItemInstance>();
        containers = new ReactiveDictionary<PlayFabInventory.ContainerId, ItemInstance>();
    }

    #endregion

    #region Get

    public IEnumerable<ItemInstance> GetGroupFromItems(PlayFabInventory.ItemClass classId)
    {
        // Deferred LINQ query that filters only when enumerated, so it reflects the dictionary at
        // that moment; it compares each instance's ItemClass string with the enum converted back
        // to its PlayFab id.
        var groupList = items.Where(kvp => kvp.Value.ItemClass == classId.ToPlayFabId()).Select(kvp => kvp.Value);
        return groupList;
    }
    public IEnumerable<ItemInstance> GetGroupFromBundles(PlayFabInventory.ItemClass classId)
    {
        var groupList = bundles.Where(kvp => kvp.Value.ItemClass == classId.ToPlayFabId()).Select(kvp => kvp.Value);
        return groupList;
    }

    public IEnumerable<ItemInstance> GetGroupFromContainers(PlayFabInventory.ItemClass classId)
    {
        var groupList = containers.Where(kvp => kvp.Value.ItemClass == classId.ToPlayFabId()).Select(kvp => kvp.Value);
        return groupList;
    }
    #endregion

    #region Events (ObserveStuff)
    public IObservable<LevelUpData> ObserveLevelUp()
    {
        // Creates the subject on the first call and returns the same one afterwards, so all
        // subscribers share one stream.
        return levelUpItemEvent ?? (levelUpItemEvent = new Subject<LevelUpData>());
    }
    public IObservable<Unit> ObserveFetchInventory()
    {
        return fetchInventoryEvent ?? (fetchInventoryEvent = new Subject<Unit>());
    }
    public IObservable<Unit> ObservePurchaseItem()
    {
        return purchaseItemEvent ?? (purchaseItemEvent = new Subject<Unit>());
    }
    #endregion

    #region Weapons

    /// <summary>
    /// Raises one stat by a single level on the server, then mirrors it locally and emits
    /// LevelUpData. With "Damage" stored as "3", it sends {"Damage":"4"} and emits old 3, new 4;
    /// with nothing stored, it sends "2".
    /// </summary>
    public void LevelUpItem(PlayFabInventory.ItemId id, string statName)
    {
        var customData = new CustomDataObject { Data = new Dictionary<string, string>() };
        // Throws KeyNotFoundException if the item is not yet in items; int.Parse below likewise
        // throws on a stored value that is not a number.
        var itemData = items[id];
        customData.ItemId = itemData.ItemId;
        // A stat the item does not have yet starts at level 1.
        int oldLevel = itemData.CustomData != null && itemData.CustomData.TryGetValue(statName, out var level) ? int.Parse(level) : 1;
        int newLevel = oldLevel + 1;

        // Only the changed stat is sent, under the instance's ItemId, as the parameter of the
        // UpdateItemCustomData cloud script.
        customData.Data.Add(statName, newLevel.ToString());

        var cloudScriptRequest = new ExecuteCloudScriptRequest
        {
            FunctionName = "UpdateItemCustomData",
            FunctionParameter = customData
        };

        PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest,
            success =>
            {
                (itemData.CustomData ??= new Dictionary<string, string>())[statName] = newLevel.ToString();
                var data = new LevelUpData
                {
                    oldLevel = oldLevel,
                    newLevel = newLevel,
                    itemInstance = itemData
                };
                levelUpItemEvent?.OnNext(data);
            },
            error =>
            {
                // Rx subjects end after OnError, so one failed level-up ends this stream for its
                // current subscribers.
                levelUpItemEvent?.OnError(new Exception(error.GenerateErrorReport()));
            }
        );
    }

    #endregion

    #region ItemPurchase

    public void PurchaseItem(PlayFabInventory.ItemId itemId, int cost, string currencyID)
    {
        // All three purchase methods share PurchaseRequest and differ only in the id type and in
        // which success handler stores the result.
        PurchaseRequest(itemId.ToPlayFabId(), cost, currencyID, PurchaseItemSuccess);
    }
    public void PurchaseBundle(PlayFabInventory.BundleId bundleId, int cost, string currencyID)
    {
        PurchaseRequest(bundleId.ToPlayFabId(), cost, currencyID, PurchaseBundleSuccess);
    }
    public void PurchaseContainer(PlayFabInventory.ContainerId containerId, int cost, string currencyID)
    {
        PurchaseRequest(containerId.ToPlayFabId(), cost, currencyID, PurchaseContainerSuccess);
    }

    #region Success
    public void PurchaseItemSuccess(PurchaseItemResult success)
    {
        // Takes only the first granted instance; Enum.Parse throws if its id has no member in the
        // generated enum, so that file has to match the live catalog.
        var purchasedItem = success.Items[0];
        PlayFabInventory.ItemId enumId = (PlayFabInventory.ItemId)Enum.Parse(typeof(PlayFabInventory.ItemId), purchasedItem.ItemId.ToEnumName());

        // Indexer assignment adds or replaces, so buying an id already held overwrites the stored
        // instance instead of keeping two.
        items[enumId] = purchasedItem;
        purchaseItemEvent?.OnNext(Unit.Default);
    }
    public void PurchaseBundleSuccess(PurchaseItemResult success)
    {
        var purchasedItem = success.Items[0];
        PlayFabInventory.BundleId enumId = (PlayFabInventory.BundleId)Enum.Parse(typeof(PlayFabInventory.BundleId), purchasedItem.ItemId.ToEnumName());

        bundles[enumId] = purchasedItem;
        // Bundle and container purchases report through the same purchase event as items, with no
        // payload saying which kind was bought.
        purchaseItemEvent?.OnNext(Unit.Default);
    }
    public void PurchaseContainerSuccess(PurchaseItemResult success)
    {
        var purchasedItem = success.Items[0];
        PlayFabInventory.ContainerId enumId = (PlayFabInventory.ContainerId)Enum.Parse(typeof(PlayFabInventory.ContainerId), purchasedItem.ItemId.ToEnumName());

        containers[enumId] = purchasedItem;
        purchaseItemEvent?.OnNext(Unit.Default);
    }
    #endregion

    #region PlayFab
    public void PurchaseRequest(string itemId, int cost, string currencyID, Action<PurchaseItemResult> success)
    {
        // Cost and currency pass through unchanged; on success the response goes straight to the
        // handler the caller supplied.
        var purchaseItemRequest = new PurchaseItemRequest
        {
            ItemId = itemId,
            Price = cost,
            VirtualCurrency = currencyID
        };

        PlayFabClientAPI.PurchaseItem(purchaseItemRequest, success,
            error =>
            {
                // Every purchase kind fails into the one purchase subject, which ends it for its
                // subscribers.
                purchaseItemEvent?.OnError(new Exception(error.GenerateErrorReport()));
            });
    }
    #endregion

    #endregion

    #region PlayFab
    /// <summary>
    /// Requests the player's whole inventory and sorts each instance into a dictionary by its
    /// catalog entry's type. Entries already stored but no longer owned stay, and instances whose
    /// id is absent from catalog.items are skipped.
    /// </summary>
    public void FetchPlayFabInventory(Catalog catalog)
    {
        var getRequest = new GetUserInventoryRequest();

        PlayFabClientAPI.GetUserInventory(getRequest,
            success =>
            {
                var playFabUserInventory = success.Inventory;
                foreach (var playFabItem in playFabUserInventory)
                {
                    // Scans the full catalog for every owned instance; when several instances
                    // share an ItemId, the last one in the server's list is kept.
                    foreach (var catalogItem in catalog.items)
                    {
                        if (catalogItem.id == playFabItem.ItemId)
                        {
                            if (catalogItem.type == Catalog.ItemType.Item)
                            {
                                PlayFabInventory.ItemId enumId = (PlayFabInventory.ItemId)Enum.Parse(typeof(PlayFabInventory.ItemId), playFabItem.ItemId.ToEnumName());
                                items[enumId] = playFabItem;
                            }
                            if (catalogItem.type == Catalog.ItemType.Bundle)
                            {
                                PlayFabInventory.BundleId enumId = (PlayFabInventory.BundleId)Enum.Parse(typeof(PlayFabInventory.BundleId), playFabItem.ItemId.ToEnumName());
                                bundles[enumId] = playFabItem;
                            }
                            if (catalogItem.type == Catalog.ItemType.Container)
                            {
                                PlayFabInventory.ContainerId enumId = (PlayFabInventory.ContainerId)Enum.Parse(typeof(PlayFabInventory.ContainerId), playFabItem.ItemId.ToEnumName());
                                containers[enumId] = playFabItem;
                            }
                        }
                    }
                }
                // Fires once after every instance has been placed, so subscribers can read all
                // three dictionaries at once.
                fetchInventoryEvent?.OnNext(Unit.Default);
            },
            error =>
            {
                fetchInventoryEvent?.OnError(new Exception(error.GenerateErrorReport()));
            });
    }
    #endregion

    /// <summary>
    /// Serialized as the cloud script parameter: the instance id plus a map from stat name to the
    /// new level as a string.
    /// </summary>
    private struct CustomDataObject
    {
        public string ItemId;
        public Dictionary<string, string> Data;
    }
}
