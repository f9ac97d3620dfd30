using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;

/// <summary>
/// Beside a skins carousel: tells which achievement unlocks the skin in view while it is not owned.
/// The skins are the carousel's items, named after their skin type.
/// </summary>
public class AchievementView : MonoBehaviour
{
    [SerializeField] private List<CatalogItem> skins = new List<CatalogItem>();
    [SerializeField] private GameObject requirementPanel;
    [SerializeField] private TextMeshProUGUI requirementText;

    public ReactiveProperty<BoatSkinType> currentBoat = new ReactiveProperty<BoatSkinType>();
    public ReactiveProperty<SharkSkinType> currentShark = new ReactiveProperty<SharkSkinType>();

    private bool initialized;

    public void Init()
    {
        if (initialized) return;
        initialized = true;
        currentBoat.TakeUntilDestroy(gameObject).Subscribe(boat => Show(boat.ToString()));
        currentShark.TakeUntilDestroy(gameObject).Subscribe(shark => Show(shark.ToString()));
    }

    /// <summary>
    /// Skins of the other carousel are not among this view's items and leave it as it is.
    /// </summary>
    private void Show(string skinName)
    {
        var item = skins.FirstOrDefault(s => s.name == skinName);
        if (item == null) return;

        var achievement = Service.AchievementTracker.AchieveConfig.Achievements
            .FirstOrDefault(a => a.Reward == item.itemId && item.itemId != CatalogID.None);
        bool locked = achievement != null && !Progress.InventoryIds.Contains(item.itemId.ToString().Substring(1));

        requirementPanel.SetActive(locked);
        if (locked)
            requirementText.text = Services.GetTranslationByID(Services.LocalizationTab.Achievements, "Txt_" + achievement.Id);
    }
}
