using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CALDEZO.IO;
using PlayFab;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;

/// <summary>
/// The player's progress: experience, wins as the shark and owned store items. The prefs hold it on the
/// device; the PlayFab user data and inventory hold it for the account.
/// </summary>
public class Progress : MonoBehaviour
{
    public const string NoAdsItemId = "03454_adremoval_micro_tier03";

    /// <summary>
    /// Raised with the id of each item added to the inventory.
    /// </summary>
    public static event Action<string> AddedNewEntry;

    public ReactiveProperty<int> Experience { get; } = new ReactiveProperty<int>();
    public ReactiveProperty<int> FirstPlaceWins { get; } = new ReactiveProperty<int>();

    private bool savesChanges;

    /// <summary>
    /// Owned item ids, stored comma separated under "Inventory".
    /// </summary>
    public static List<string> InventoryIds
    {
        get { return Prefs.GetString("Inventory").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList(); }
    }

    public static bool PurchasedNoAds { get { return InventoryIds.Contains(NoAdsItemId); } }

    public static void AddInventoryItem(string id)
    {
        var ids = InventoryIds;
        if (ids.Contains(id)) return;
        ids.Add(id);
        Prefs.SetString("Inventory", string.Join(",", ids));
        AddedNewEntry?.Invoke(id);
    }

    /// <summary>
    /// Loads the progress from the prefs and keeps the prefs up to date with every change.
    /// </summary>
    public void InitializeGameData()
    {
        if (!Prefs.GetBool("CompletedFirstLogin"))
        {
            Prefs.SetInt("Experience", 0);
            Prefs.SetInt("FirstPlaceWins", 0);
            Prefs.SetBool("CompletedFirstLogin", true);
        }

        Experience.Value = Prefs.GetInt("Experience");
        FirstPlaceWins.Value = Prefs.GetInt("FirstPlaceWins");
        if (savesChanges) return;
        savesChanges = true;
        Experience.Subscribe(xp => Prefs.SetInt("Experience", xp));
        FirstPlaceWins.Subscribe(wins => Prefs.SetInt("FirstPlaceWins", wins));
    }

    /// <summary>
    /// Counts the days in a row the game was opened, today included.
    /// </summary>
    public int GetConsecutiveDays()
    {
        DateTime today = DateTime.UtcNow.Date;
        DateTime last;
        int days = Prefs.GetInt("ConsecutiveDays");

        if (!DateTime.TryParse(Prefs.GetString("LastLoginDay"), CultureInfo.InvariantCulture, DateTimeStyles.None, out last) || (today - last).TotalDays > 1)
            days = 1;
        else if (today > last)
            days++;

        Prefs.SetString("LastLoginDay", today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        Prefs.SetInt("ConsecutiveDays", days);
        return days;
    }

    /// <summary>
    /// On the first login from this device, keeps the higher experience and a nickname from either side.
    /// </summary>
    public void MergePrefsAndPlayFab(Dictionary<string, UserDataRecord> userData)
    {
        UserDataRecord record;
        int playFabXP;
        if (userData.TryGetValue("Experience", out record) && int.TryParse(record.Value, out playFabXP) && playFabXP > Experience.Value)
            Experience.Value = playFabXP;

        if (!Prefs.HasKey("Nickname") && userData.TryGetValue("Nickname", out record))
            Prefs.SetString("Nickname", record.Value);
    }

    public void UpdatePlayfabUserData()
    {
        var data = new Dictionary<string, string> { { "Experience", Experience.Value.ToString() } };
        if (Prefs.HasKey("Nickname"))
            data["Nickname"] = Prefs.GetString("Nickname");

        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = data },
            r => { },
            e => Debug.LogWarning("Progress not saved to PlayFab: " + e.GenerateErrorReport()));
    }

    /// <summary>
    /// The PlayFab inventory is the authority: the owned items become the account's.
    /// </summary>
    public void MergePlayFabInventory(List<ItemInstance> inventory)
    {
        var ids = inventory.Select(i => i.ItemId).Distinct().ToList();
        var added = ids.Except(InventoryIds).ToList();
        Prefs.SetString("Inventory", string.Join(",", ids));
        foreach (var id in added)
            AddedNewEntry?.Invoke(id);
    }

    /// <summary>
    /// Adds the experience earned, remembers it as the last gain and saves the progress to PlayFab.
    /// </summary>
    public void UpdateExperienceWithScore(int score)
    {
        PlayerPrefs.SetInt("LastSPGained", score);
        Experience.Value += score;
        UpdatePlayfabUserData();
    }
}
