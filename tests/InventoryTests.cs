/*
 * Unit tests for the inventory, catalog, wallet, reward, account and generator code, run against
 * an in-process PlayFab backend that each test seeds through PlayFabBackend.Catalog and the
 * current player. Components are attached to fresh GameObjects. Results of requests are only
 * asserted after EngineDriver.Step, so each test makes its calls, steps, then checks both the
 * component's state and the backend's record. FetchedInventory fixes the order most tests need:
 * the catalog is fetched first, then the inventory fetch that sorts items by it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CALDEZO;
using CALDEZO.IO;
using CALDEZO.Tests;
using NUnit.Framework;
using PlayFab;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Admin = PlayFab.AdminModels;
using Id = CALDEZO.PlayFabInventory.ItemId;
using Server = PlayFab.ServerModels;

public class InventoryTests
{
	/// <summary>
	/// Catalog ids shared by several tests; Own also uses each one as the instance id, so two
	/// copies of one id share an instance id.
	/// </summary>
	const string Boat1 = "03454_boatskin01_motor_tier01", Boat3 = "03454_boatskin03_sailing_tier01", Shark1 = "03454_sharkskin01_mecha_tier01";

	[SetUp]
	public void SetUp()
	{
		// Each test resets the engine and logs in with a fixed device id, and a login error fails
		// the test from the callback; the Step follows so the test body starts after the login
		// request.
		EngineDriver.Reset();
		SystemInfo.deviceUniqueIdentifier = "inventory-tester";
		Account.LoginWithDeviceId(null, e => Assert.Fail(e.GenerateErrorReport()));
		EngineDriver.Step();
	}

	static PlayFabBackend.Player Me => PlayFabBackend.Current;

	/// <summary>
	/// Gives the current player an item. speed is either empty, giving no custom data, or at least
	/// three values stored as Speed, SpeedMaxLevel and SpeedValue, e.g. ("3", "4", "12"); one or
	/// two values throw IndexOutOfRangeException. The item class is read from the backend catalog,
	/// so the id must be listed there.
	/// </summary>
	static void Own(string id, params string[] speed)
	{
		var data = speed.Length == 0 ? null : new Dictionary<string, string> { ["Speed"] = speed[0], ["SpeedMaxLevel"] = speed[1], ["SpeedValue"] = speed[2] };
		Me.Inventory.Add(new ItemInstance { ItemId = id, ItemClass = PlayFabBackend.Catalog[id].ItemClass, ItemInstanceId = id, CustomData = data });
	}

	static T Add<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

	// An Inventory that has fetched the player's items, sorted by a Catalog fetched from the backend.
	static Inventory FetchedInventory(Action<Inventory> beforeFetch = null)
	{
		var catalog = Add<Catalog>();
		var inventory = Add<Inventory>();
		EngineDriver.Step();
		// The catalog is fetched and stepped before the inventory fetch, which takes it to sort
		// the owned items.
		catalog.GetPlayFabCatalogue();
		EngineDriver.Step();
		// beforeFetch runs between the two fetches, so a subscription made there sees the
		// inventory fetch.
		beforeFetch?.Invoke(inventory);
		inventory.FetchPlayFabInventory(catalog);
		EngineDriver.Step();
		return inventory;
	}

	/// <summary>
	/// Builds an enum block as the generators must write it, e.g. EnumSource("X", "Empty", "A")
	/// gives "        public enum X\n        {\n            Empty,\n            A\n        }\n".
	/// </summary>
	static string EnumSource(string name, params string[] members) =>
		"        public enum " + name + "\n        {\n            " + string.Join(",\n            ", members) + "\n        }\n";

	[Test]
	public void GeneratorsWriteTheEnumsOfASmallCatalogAndItsCurrencies()
	{
		// Expected from these four items: every enum starts with Empty; an id starting with a
		// digit gets an underscore (_7league_boots); the bundle and container appear only in
		// BundleId and ContainerId, not ItemId; Weapon is listed once; the container's missing
		// class adds nothing; the enums follow as BundleId, ContainerId, ItemClass, ItemId with a
		// blank line between them.
		PlayFabInventoryGenerator.GenerateInventory(new Server.GetCatalogItemsResult { Catalog = new List<Server.CatalogItem>
		{
			new() { ItemId = "Sword", ItemClass = "Weapon" },
			new() { ItemId = "7league_boots", ItemClass = "Weapon" },
			new() { ItemId = "Starter", ItemClass = "Pack", Bundle = new() },
			new() { ItemId = "Chest", Container = new() }
		} });
		Assert.AreEqual("namespace CALDEZO\n{\n    public class PlayFabInventory\n    {\n"
			+ EnumSource("BundleId", "Empty", "Starter") + "\n" + EnumSource("ContainerId", "Empty", "Chest") + "\n"
			+ EnumSource("ItemClass", "Empty", "Weapon", "Pack") + "\n" + EnumSource("ItemId", "Empty", "Sword", "_7league_boots") + "    }\n}\n",
			File.ReadAllText(PlayFabInventoryGenerator.FilePath));

		// Currency codes follow the same digit rule ("9L" becomes _9L), and the generated switch
		// maps each code to its display name's member, with Empty as default.
		PlayFabCurrencyGenerator.GenerateCurrencies(new Admin.ListVirtualCurrencyTypesResult { VirtualCurrencies = new()
		{
			new() { CurrencyCode = "GO", DisplayName = "Gold" },
			new() { CurrencyCode = "9L", DisplayName = "Lives" }
		} });
		var currencies = File.ReadAllText(PlayFabCurrencyGenerator.FilePath);
		StringAssert.Contains(EnumSource("CurrencyCode", "Empty", "GO", "_9L") + "\n" + EnumSource("CurrencyName", "Empty", "Gold", "Lives"), currencies);
		StringAssert.Contains("case CurrencyCode.GO: return CurrencyName.Gold;\n                case CurrencyCode._9L: return CurrencyName.Lives;\n                default: return CurrencyName.Empty;", currencies);
	}

	[Test]
	public void ShippedEnumsNameTheBackendsProductsAsCatalogIDDoesAndGiveTheirIdsBack()
	{
		// The shipped ItemId enum lists the catalog keys converted by ToEnumName, in catalog order
		// after Empty; CatalogID holds the same names in any order plus None; ToPlayFabId turns
		// each ItemId member back into its key.
		var names = PlayFabBackend.Catalog.Keys.Select(id => id.ToEnumName()).ToList();
		CollectionAssert.AreEqual(names.Prepend("Empty"), Enum.GetNames(typeof(Id)));
		CollectionAssert.AreEquivalent(Enum.GetNames(typeof(CatalogID)).Where(n => n != "None"), names);
		CollectionAssert.AreEqual(PlayFabBackend.Catalog.Keys, Enum.GetValues(typeof(Id)).Cast<Id>().Skip(1).Select(id => id.ToPlayFabId()));
		CollectionAssert.AreEqual(new[] { "Empty", "boatskin", "adremoval", "sharkskin" }, Enum.GetValues(typeof(PlayFabInventory.ItemClass)).Cast<Enum>().Select(c => c.ToPlayFabId()));
		CollectionAssert.AreEqual(new[] { "Empty", "CO" }, Enum.GetNames(typeof(PlayFabCurrency.CurrencyCode)));
	}

	[Test]
	public void FetchSortsTheOwnedItemsByTheCatalogsKindsAndSkipsWhatItDoesNotList()
	{
		// Boat1 is owned twice; retired_item is added directly because Own needs a catalog entry
		// and it has none.
		Own(Boat1);
		Own(Shark1);
		Own(Boat1);
		Me.Inventory.Add(new ItemInstance { ItemId = "retired_item", ItemInstanceId = "R" });
		int fetched = 0;
		var inventory = FetchedInventory(i => i.ObserveFetchInventory().Subscribe(_ => fetched++));

		Assert.AreEqual(1, fetched, "a second instance of an owned id doesn't stop the fetch");
		// items is keyed by ItemId, so both Boat1 copies give one key, and the uncataloged item
		// gets none; the boatskin group therefore holds Boat1 once.
		CollectionAssert.AreEqual(new[] { Id._03454_boatskin01_motor_tier01, Id._03454_sharkskin01_mecha_tier01 }, inventory.items.Keys);
		Assert.AreEqual(0, inventory.bundles.Count + inventory.containers.Count);
		CollectionAssert.AreEqual(new[] { Boat1 }, inventory.GetGroupFromItems(PlayFabInventory.ItemClass.boatskin).Select(i => i.ItemId));
	}

	[Test]
	public void PurchaseTakesThePriceFromTheWalletAndIsRefusedWhenItIsShort()
	{
		// Both boats cost 50 CO and the wallet holds 70: the first purchase leaves 20, so the
		// second is refused.
		PlayFabBackend.Catalog[Boat1].VirtualCurrencyPrices["CO"] = 50;
		PlayFabBackend.Catalog[Boat3].VirtualCurrencyPrices["CO"] = 50;
		Me.VirtualCurrency["CO"] = 70;
		var inventory = FetchedInventory();
		int bought = 0;
		Exception refused = null;
		// A refusal arrives as the stream's error; nothing is added locally or on the backend, and
		// the wallet stays at 20.
		inventory.ObservePurchaseItem().Subscribe(_ => bought++, e => refused = e);

		inventory.PurchaseItem(Id._03454_boatskin01_motor_tier01, 50, "CO");
		EngineDriver.Step();
		Assert.AreEqual(1, bought);
		Assert.AreEqual(Boat1, inventory.items[Id._03454_boatskin01_motor_tier01].ItemId);
		Assert.AreEqual(20, Me.VirtualCurrency["CO"]);

		inventory.PurchaseItem(Id._03454_boatskin03_sailing_tier01, 50, "CO");
		EngineDriver.Step();
		StringAssert.StartsWith("InsufficientFunds", refused?.Message);
		Assert.IsFalse(inventory.items.ContainsKey(Id._03454_boatskin03_sailing_tier01));
		Assert.AreEqual(20, Me.VirtualCurrency["CO"]);
		CollectionAssert.AreEqual(new[] { Boat1 }, Me.Inventory.Select(i => i.ItemId));
	}

	[Test]
	public void LevelUpStartsAMissingStatAtLevel1AndCountsOnFromThere()
	{
		// Owned without speed values, so the item has no custom data: the first level-up reports
		// 1>2, treating the missing Speed as level 1, and the backend ends at "3".
		Own(Boat1);
		var inventory = FetchedInventory();
		var levels = new List<string>();
		inventory.ObserveLevelUp().Subscribe(d => levels.Add(d.itemInstance.ItemId + " " + d.oldLevel + ">" + d.newLevel));

		inventory.LevelUpItem(Id._03454_boatskin01_motor_tier01, "Speed");
		EngineDriver.Step();
		inventory.LevelUpItem(Id._03454_boatskin01_motor_tier01, "Speed");
		EngineDriver.Step();

		CollectionAssert.AreEqual(new[] { Boat1 + " 1>2", Boat1 + " 2>3" }, levels);
		Assert.AreEqual("3", Me.Inventory[0].CustomData["Speed"]);
	}

	[Test]
	public void ViewStepsThroughTheOwnedItemsOfItsClassAndTheBarShowsTheirStat()
	{
		// Values are Speed level, max level and value; Boat3 and Boat1 are boatskins, Shark1 is
		// not, so the view never shows it.
		Own(Boat3, "3", "4", "12");
		Own(Shark1, "1", "4", "5");
		Own(Boat1, "1", "2", "7");
		var inventory = FetchedInventory();
		var bar = Add<StatWithProgressBar>();
		// SetPrivateField takes the value first and the field name second; this gives the bar the
		// inventory whose item data it reads.
		bar.SetPrivateField(inventory, "inventory");
		bar.statKey = "Speed";
		(bar.statName, bar.statValue, bar.statLevel, bar.statMaxLevel, bar.statProgress) = (Add<Text>(), Add<Text>(), Add<Text>(), Add<Text>(), Add<Slider>());
		var view = Add<InventoryView>();
		(view.inventory, view.itemClass, view.components) = (inventory, PlayFabInventory.ItemClass.boatskin, new List<StatWithProgressBar> { bar });
		string Shown() => view.currentItem.Value.ToPlayFabId() + " " + bar.statName.text + " " + bar.statLevel.text + "/" + bar.statMaxLevel.text + " " + bar.statValue.text;

		view.Initialize();
		Assert.AreEqual(Boat3 + " Speed 3/4 12", Shown());
		// Progress is level over max level: 3/4 = 0.75 for Boat3, 1/2 = 0.5 for Boat1.
		Assert.AreEqual(0.75f, bar.statProgress.value);
		view.NextItem();
		Assert.AreEqual(Boat1 + " Speed 1/2 7", Shown(), "wraps past the last id and skips the other class");
		Assert.AreEqual(0.5f, bar.statProgress.value);
		view.NextItem();
		Assert.AreEqual(Boat3 + " Speed 3/4 12", Shown());
		view.PrevItem();
		Assert.AreEqual(Boat1 + " Speed 1/2 7", Shown());
		view.PrevItem();
		Assert.AreEqual(Boat3 + " Speed 3/4 12", Shown(), "wraps back past the first id");
	}

	[Test]
	public void WalletHoldsTheBackendsCurrenciesByName()
	{
		Me.VirtualCurrency["CO"] = 120;
		var wallet = Add<Wallet>();
		// The Currencies property's backing field is given a new dictionary before the fetch fills
		// it.
		wallet.SetPrivateField(new ReactiveDictionary<PlayFabCurrency.CurrencyName, int>(), "<Currencies>k__BackingField");
		int fetched = 0;
		wallet.ObserveFetchInventory().Subscribe(_ => fetched++);

		wallet.FetchPlayFabWallet();
		EngineDriver.Step();

		Assert.AreEqual(1, fetched);
		// The backend's CO balance of 120 is read back under the name Coins.
		Assert.AreEqual(120, wallet.GetCurrency(PlayFabCurrency.CurrencyName.Coins));
	}

	[Test]
	public void RewardsAreGrantedThroughTheirCloudScripts()
	{
		var rewards = Add<Rewards>();
		// All four requests are made before one Step; the inventory order follows call order, and
		// the level-up grant stores its level 2 as LevelClaimed.
		rewards.GrantAdRewards(new List<string> { Boat1 });
		rewards.GrantQuestRewards(new List<string> { Boat3 });
		rewards.GrantLevelUpRewards(new List<string> { Shark1 }, 2);
		rewards.SetPlayerReadOnlyData(new Dictionary<string, string> { ["Rank"] = "Captain" });
		EngineDriver.Step();

		CollectionAssert.AreEqual(new[] { Boat1, Boat3, Shark1 }, Me.Inventory.Select(i => i.ItemId));
		Assert.AreEqual("2", Me.ReadOnlyData["LevelClaimed"].Value);
		Assert.AreEqual("Captain", Me.ReadOnlyData["Rank"].Value);
	}

	[Test]
	public void AccountSetsTheDisplayNameAndTitleData()
	{
		string named = null;
		Add<Account>().UpdateUserDisplayName("Captain", r => named = r.DisplayName, e => Assert.Fail(e.GenerateErrorReport()));
		Account.SetTitleData("ShowBannerAds", "false");
		EngineDriver.Step();

		Assert.AreEqual("Captain", named);
		Assert.AreEqual("Captain", Me.DisplayName);
		Assert.AreEqual("false", PlayFabBackend.TitleData["ShowBannerAds"]);
	}

	[Test]
	public void DummyDataTesterButtonsWriteTestPrefsAndBackendData()
	{
		var tester = Add<DummyDataTester>();
		tester.SetPrivateField(Me.PlayFabId, "playfabID");
		// Both button handlers are non-public, so they are found by name and invoked by
		// reflection; a renamed handler makes GetMethod return null and Invoke throw.
		foreach (var button in new[] { "WriteDummyDataToPrefs", "WriteDummyDataToPlayFab" })
			typeof(DummyDataTester).GetMethod(button, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tester, null);
		EngineDriver.Step();

		// Prefs are read back directly, backend data only after the Step; the Inventory pref
		// begins with Shark1 and a comma.
		Assert.IsTrue(Prefs.GetBool("CompletedFirstLogin"));
		Assert.AreEqual(77, Prefs.GetInt("Experience"));
		StringAssert.StartsWith(Shark1 + ",", Prefs.GetString("Inventory"));
		Assert.AreEqual("77", Me.Data["Experience"].Value);
		Assert.AreEqual("Tester", Me.Data["Nickname"].Value);
	}
}
