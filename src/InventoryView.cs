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

    public void Initialize()
    {
        itemGroup = inventory.GetGroupFromItems(itemClass).ToList();
        
        currentItem = new ReactiveProperty<PlayFabInventory.ItemId>();
        // Starts on the first item in the group, so an empty group throws here.
        currentItem.Value = (PlayFabInventory.ItemId)Enum.Parse(typeof(PlayFabInventory.ItemId), itemGroup[0].ItemId);

        Debug.Log("BEGIN!!!");
        components.ForEach(c => c.Init(currentItem));
        
    }

    [Button]
	public void NextItem()
    {
        PlayFabInventory.ItemId tempValue = currentItem.Value;
        // Steps the item id forward modulo the group size until it lands on an owned id. With 3
        // owned items, id 2 wraps to 0.
        do
        {
            // The modulo assumes owned ids fall in 0 through Count-1. If none of them does, this
            // loop never ends.
            tempValue = (PlayFabInventory.ItemId)((int)(tempValue + 1) % itemGroup.Count);
        }
        while(itemGroup.Any(i => i.ItemId == tempValue.ToString()) == false);
            
        currentItem.Value = tempValue;
    }

    [Button]
    public void PrevItem()
    {
        PlayFabInventory.ItemId tempValue = currentItem.Value;
        do
        {
            // Adding Count-1 before the modulo steps back one without going negative, so 0 wraps
            // to Count-1.
            tempValue = (PlayFabInventory.ItemId)((int)(tempValue + itemGroup.Count -1) % itemGroup.Count);
        }
        while(itemGroup.Any(i => i.ItemId == tempValue.ToString()) == false);
            
        currentItem.Value = tempValue;
    }
    

}
