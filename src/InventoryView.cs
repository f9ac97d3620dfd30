/*
 * Lets the player step through the owned items of one class, publishing the selected item id
 * through a reactive property that each stat component watches. Initialize must run first: it
 * takes the inventory's items of itemClass, selects the first one's id and hands the property to
 * every component. NextItem and PrevItem then walk the ItemId enum with wrap-around, skipping ids
 * that are not in the owned group.
 */
using System;
using PlayFab.ClientModels;
using CALDEZO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;

public class InventoryView : MonoBehaviour 
{
    [SerializeField]
    public Inventory inventory;

    [SerializeField]
    public ReactiveProperty<PlayFabInventory.ItemId> currentItem;

    [SerializeField]
    public PlayFabInventory.ItemClass itemClass;

    [SerializeField]
    public List<StatWithProgressBar> components;

    List<ItemInstance> itemGroup;

    /// <summary>
    /// The number of ItemId members, used as the modulus for wrap-around. The stepping arithmetic
    /// treats the members as numbered 0 to idCount-1.
    /// </summary>
    static readonly int idCount = Enum.GetValues(typeof(PlayFabInventory.ItemId)).Length;

    public void Initialize()
    {
        itemGroup = inventory.GetGroupFromItems(itemClass).ToList();
        
        // Each Initialize creates a new property, and the components receive it through Init just
        // below. Anything still subscribed to an older property stops seeing changes.
        currentItem = new ReactiveProperty<PlayFabInventory.ItemId>();
        // The first owned item's PlayFab id is converted with ToEnumName and parsed into the enum.
        // Enum.Parse throws if no member matches, and an empty group fails on itemGroup[0].
        currentItem.Value = (PlayFabInventory.ItemId)Enum.Parse(typeof(PlayFabInventory.ItemId), itemGroup[0].ItemId.ToEnumName());

        Debug.Log("BEGIN!!!");
        components.ForEach(c => c.Init(currentItem));
        
    }

    [Button]
	public void NextItem()
    {
        PlayFabInventory.ItemId tempValue = currentItem.Value;
        // Steps the item id forward through the ItemId members, the last wrapping to the first,
        // until it lands on an owned id.
        do
        {
            // With 5 ids, stepping forward from id 4 gives (4 + 1) % 5 = 0.
            tempValue = (PlayFabInventory.ItemId)((int)(tempValue + 1) % idCount);
        }
        while(itemGroup.Any(i => i.ItemId == tempValue.ToPlayFabId()) == false);
            
        currentItem.Value = tempValue;
    }

    [Button]
    public void PrevItem()
    {
        PlayFabInventory.ItemId tempValue = currentItem.Value;
        do
        {
            // Adding idCount-1 before the modulo steps back one without going negative, so 0 wraps
            // to idCount-1.
            tempValue = (PlayFabInventory.ItemId)((int)(tempValue + idCount -1) % idCount);
        }
        while(itemGroup.Any(i => i.ItemId == tempValue.ToPlayFabId()) == false);
            
        currentItem.Value = tempValue;
    }
    

}
