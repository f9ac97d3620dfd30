/*
 * Shows one stat of the selected inventory item. Init subscribes to a reactive item ID, and each
 * ID it publishes is looked up in the inventory and passed to UpdateStatFields, which fills the
 * texts and progress bar from the item's CustomData.
 */
using PlayFab.ClientModels;
using CALDEZO;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class StatWithProgressBar : MonoBehaviour
{
    [SerializeField] Inventory inventory;
    [SerializeField] public string statKey;
    [SerializeField] public Text statName;
    [SerializeField] public Text statValue;
    [SerializeField] public Text statLevel;
    [SerializeField] public Text statMaxLevel;

    [SerializeField] public Slider statProgress; 

    private ReactiveProperty<PlayFabInventory.ItemId> currentItem; 

    public void Init(ReactiveProperty<PlayFabInventory.ItemId> item)
    {
        currentItem = item;
        currentItem.Subscribe(_ => UpdateStatFields(inventory.items[currentItem.Value])); 
        Debug.Log("BIND AND UPDATE");
    }

    public void UpdateStatFields(ItemInstance item)
    {
        Debug.Log("STATS UPDATED!!!");
        // The stat key, statKey + "MaxLevel" and statKey + "Value" must all exist in CustomData,
        // and the first two must parse as integers, or this throws.
        int statLevelInt = int.Parse(item.CustomData[statKey]);
        int statMaxLevelInt = int.Parse(item.CustomData[statKey + "MaxLevel"]);
        statName.text = statKey;
        statLevel.text = item.CustomData[statKey];
        statValue.text = item.CustomData[statKey + "Value"];
        statMaxLevel.text = item.CustomData[statKey + "MaxLevel"];
        // The division is done in float, so level 3 of 10 gives 0.3.
        statProgress.value = (float)statLevelInt / statMaxLevelInt;
    }

}
