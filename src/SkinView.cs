/*
 * Drives the lobby skin picker: two horizontally scrolling carousels, one of shark skins and one
 * of boat skins, each snapping to one item after a drag. The skin in view (current*) is tracked
 * apart from the saved choice (selected*, kept in PlayerPrefs), and the select button commits an
 * in-view skin only if it is owned or free. For the skin in view each panel shows a localized
 * name, a selected or not-selected circle, and an owned marker, a store purchase button with
 * price, or an offline warning. Purchase events from the shared Purchasing service refresh both
 * panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class SkinView : SerializedMonoBehaviour
{
    [SerializeField] private SkinsConfig skinsConfig;
    [SerializeField] private AchievementView sharkAchievementView;
    [SerializeField] private AchievementView boatAchievementView;
    [SerializeField] private RectTransform sharkSkinsContent;
    [SerializeField] private RectTransform boatSkinsContent;
    [SerializeField] private RectTransform sharkContentCenter;
    [SerializeField] private RectTransform boatContentCenter;
    [SerializeField] private TextMeshProUGUI sharkNameText;
    [SerializeField] private TextMeshProUGUI boatNameText;
    [SerializeField] private Image sharkSelectedCircle;
    [SerializeField] private Image boatSelectedCircle;
    [SerializeField] private Sprite selectedSprite;
    [SerializeField] private Sprite notSelectedSprite;
    [SerializeField] private PurchasingButton sharkPurchaseButton;
    [SerializeField] private PurchasingButton boatPurchaseButton;
    [SerializeField] private TextMeshProUGUI boatPriceTxt;
    [SerializeField] private TextMeshProUGUI sharkPriceTxt;
    [SerializeField] private Button selectButton;
    [SerializeField] private GameObject sharkOwnedSprite;
    [SerializeField] private GameObject boatOwnedSprite;
    [SerializeField] private GameObject offlineWarningShark;
    [SerializeField] private GameObject offlineWarningBoat;
    [SerializeField] private GameObject droidSharkPrefab;
    [SerializeField] private GameObject macSharkPrefab;
    /// <summary>
    /// Carousel items; each GameObject's name must equal a skin enum name, since names are matched
    /// against the saved skin and parsed with Enum.Parse, and each needs a CatalogItem component.
    /// </summary>
    [SerializeField] private List<GameObject> sharkSkins;
    [SerializeField] private List<GameObject> boatSkins;

    [SerializeField]
    Button closeButton;

    private Purchasing purchasing;
    /// <summary>
    /// Horizontal spacing between carousel items; item i is centred when the content's anchored x
    /// is i * -spacing, e.g. shark index 2 at -1120.
    /// </summary>
    private int sharkSkinDistance = 560;
    private int boatSkinDistance = 530;
    private string currentSharkSkin;
    public string currentBoatSkin;
    public string selectedSharkSkin;
    private string selectedBoatSkin;
    /// <summary>
    /// Per-item distances to the centre marker, refilled on every drag callback; sized in Start.
    /// </summary>
    private float[] sharkDistance;
    private float[] boatDistance;
    private bool isDraggingShark;
    private bool isDraggingBoat;
    /// <summary>
    /// Index the carousel snaps to; changed by InitView or by one step per drag end, not by the
    /// nearest-item search during a drag.
    /// </summary>
    private int closestSharkSkin;
    private int closestBoatSkin;
    private int sharkSkinToLerp;
    private int boatSkinToLerp;
    private Coroutine sharkLerpRoutine;
    private Coroutine boatLerpRoutine;
    /// <summary>
    /// Shared by both carousels: pointer position at drag start, compared with the end position to
    /// pick the step direction.
    /// </summary>
    private Vector2 startPos;
    private Vector2 endPos;
    private float startTime;
    private SharkSkinType sharkSkinInView;
    private BoatSkinType boatSkinInView;

    /// <summary>
    /// InitView runs first so both PlayerPrefs keys exist before they are read and parsed here;
    /// Enum.Parse throws if a stored name is not a member of the enum.
    /// </summary>
    private void OnEnable()
    {
        LobbyUIManager.inMainScreen = false;
        InitView();
        if (boatAchievementView != null)
            boatAchievementView.currentBoat.Value = (BoatSkinType)Enum.Parse(typeof(BoatSkinType), selectedBoatSkin = PlayerPrefs.GetString("SelectedBoatSkin"));
        if (sharkAchievementView != null)
            sharkAchievementView.currentShark.Value = (SharkSkinType)Enum.Parse(typeof(SharkSkinType), selectedSharkSkin = PlayerPrefs.GetString("SelectedSharkSkin"));
    }

    void OnDisable()
    {
        LobbyUIManager.inMainScreen = true;

    }

    /// <summary>
    /// On first activation Unity calls OnEnable before Start, so InitView runs before purchasing
    /// and the distance arrays are set; the status methods read Service.Purchasing directly. Each
    /// grant refreshes both panels, since either may show the bought item.
    /// </summary>
    private void Start()
    {
        sharkDistance = new float[sharkSkins.Count];
        boatDistance = new float[boatSkins.Count];
        purchasing = Service.Purchasing;
        purchasing.PurchaseGranted += GetSharkItemUnlockStatus;
        purchasing.PurchaseGranted += GetBoatItemUnlockStatus;
        purchasing.PurchaseFailed += OnPurchaseFailed;
        selectButton.onClick.AddListener(SaveSelectedSkins);
    }

    /// <summary>
    /// Escape presses the close button only while inMainScreen is false, which OnEnable sets and
    /// OnDisable clears.
    /// </summary>
    void Update()
    {
        if(!LobbyUIManager.inMainScreen)
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                closeButton.onClick?.Invoke();
            }
        }

    }

    /// <summary>
    /// Removes the same handlers Start added so the shared service stops calling into this
    /// destroyed view.
    /// </summary>
    private void OnDestroy()
    {
        purchasing.PurchaseGranted -= GetSharkItemUnlockStatus;
        purchasing.PurchaseGranted -= GetBoatItemUnlockStatus;
        purchasing.PurchaseFailed -= OnPurchaseFailed;
    }

    /// <summary>
    /// Re-enables both purchase buttons after any failure; the product id and reason are ignored.
    /// </summary>
    void OnPurchaseFailed(string _, PurchaseFailureReason __)
    {
        sharkPurchaseButton.interactable = true;
        boatPurchaseButton.interactable = true;
    }

    public void InitView()
    {
        // Shows one of two shark models by platform: the mac one on iPhone, the droid one
        // everywhere else.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            droidSharkPrefab.SetActive(false);
            macSharkPrefab.SetActive(true);
        }
        else
        {
            droidSharkPrefab.SetActive(true);
            macSharkPrefab.SetActive(false);
        }

        boatAchievementView.Init();
        sharkAchievementView.Init();

        // With no stored selection the default (Jaws, RedFishingBoat) is both used and saved.
        if (PlayerPrefs.HasKey("SelectedSharkSkin"))
        {
            selectedSharkSkin = PlayerPrefs.GetString("SelectedSharkSkin");
        }
        else
        {
            selectedSharkSkin = SharkSkinType.Jaws.ToString();
            PlayerPrefs.SetString("SelectedSharkSkin", selectedSharkSkin);
        }

        if (PlayerPrefs.HasKey("SelectedBoatSkin"))
        {
            selectedBoatSkin = PlayerPrefs.GetString("SelectedBoatSkin");
        }
        else
        {
            selectedBoatSkin = BoatSkinType.RedFishingBoat.ToString();
            PlayerPrefs.SetString("SelectedBoatSkin", selectedBoatSkin);
        }

        // Opening the view always starts with the in-view skins equal to the saved ones.
        currentSharkSkin = selectedSharkSkin;
        currentBoatSkin = selectedBoatSkin;
        
        if (selectedSharkSkin == currentSharkSkin)
        {
            sharkSelectedCircle.sprite = selectedSprite;
        }
        else
        {
            sharkSelectedCircle.sprite = notSelectedSprite;
        }

        if (selectedBoatSkin == currentBoatSkin)
        {
            boatSelectedCircle.sprite = selectedSprite;
        }
        else
        {
            boatSelectedCircle.sprite = notSelectedSprite;
        }

        // Finds the carousel index whose GameObject name matches the saved skin; with no match it
        // stays 0, and with duplicates the last match wins.
        var sharkIndex = 0;

        for (var i = 0; i < sharkSkins.Count; i++)
        {
            if(selectedSharkSkin == sharkSkins[i].name)
            {
                sharkIndex = i;
                closestSharkSkin = i;
            }
        }

        var boatIndex = 0;

        for (var i = 0; i < boatSkins.Count; i++)
        {
            if (selectedBoatSkin == boatSkins[i].name)
            {
                boatIndex = i;
                closestBoatSkin = i;
            }
        }

        // Snaps both carousels to the saved items; these routines are not stored in the lerp
        // fields, so a drag ends them only through the isDragging check in their loop.
        StartCoroutine(LerpToSharkSkin(sharkIndex * -sharkSkinDistance));
        StartCoroutine(LerpToBoatSkin(boatIndex * -boatSkinDistance));

		// Enum.Parse throws on a stored name that is not an enum member.
		BoatSkinType bSkin = (BoatSkinType)Enum.Parse(typeof(BoatSkinType), selectedBoatSkin);
		SharkSkinType sSkin = (SharkSkinType)Enum.Parse(typeof(SharkSkinType), selectedSharkSkin);

        boatNameText.text = Services.GetTranslationByID(Services.LocalizationTab.Skins, "Txt_BoatName"+bSkin);

		// DeviceJaws uses a platform-specific name key instead of the Txt_SharkName + enum
		// pattern, matching the model chosen above.
		if(sSkin == SharkSkinType.DeviceJaws)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				sharkNameText.text = Services.GetTranslationByID(Services.LocalizationTab.Skins, "Txt_SharkNameMac");
			}

			else
			{
				sharkNameText.text = Services.GetTranslationByID(Services.LocalizationTab.Skins, "Txt_SharkNameDroid");
			}
		}

		else
		{
			sharkNameText.text = Services.GetTranslationByID(Services.LocalizationTab.Skins, "Txt_SharkName"+sSkin);
		}
		
        // Refreshes purchase button, price, owned marker and offline warning for both skins now in
        // view.
        GetSharkItemUnlockStatus();
        GetBoatItemUnlockStatus();
    }

    public void SaveSelectedSkins()
    {
        // First throws if no carousel item has the in-view name.
        var sharkGO = sharkSkins.First(s => s.name == currentSharkSkin);
        // Ownership test below: the catalog id's enum name with its first character removed is the
        // id looked up in the inventory, and CatalogID.None marks a free skin that needs no
        // ownership.
        var sharkItem = sharkGO.GetComponent<CatalogItem>();

        //Prevent selection without unlocking
        if (Progress.InventoryIds.Contains(sharkItem.itemId.ToString().Substring(1)) || sharkItem.itemId == CatalogID.None)
        {
            PlayerPrefs.SetString("SelectedSharkSkin", currentSharkSkin);
            selectedSharkSkin = currentSharkSkin;
            sharkSelectedCircle.sprite = selectedSprite;
        }

        var boatGO = boatSkins.First(s => s.name == currentBoatSkin);
        var boatItem = boatGO.GetComponent<CatalogItem>();

        //Prevent selection without unlocking
        if (Progress.InventoryIds.Contains(boatItem.itemId.ToString().Substring(1)) || boatItem.itemId == CatalogID.None)
        {
            PlayerPrefs.SetString("SelectedBoatSkin", currentBoatSkin);
            selectedBoatSkin = currentBoatSkin;
            boatSelectedCircle.sprite = selectedSprite;
        }

        // Runs even when neither skin was committed.
        GameLogic.sceneRefs.Match.SetLobbySkin();
    }

    public void OnBoatDrag()
    {
        // Runs on every drag update; only the first call of a drag records the start, since
        // isDraggingBoat stays true until OnEndBoatDrag.
        if (!isDraggingBoat)
        {
            startPos = Input.mousePosition;
            startTime = Time.time;
        }

        isDraggingBoat = true;

        // Labels the item nearest the centre marker while dragging; this updates name, circle and
        // purchase UI but not closestBoatSkin, which the drag end uses.
        for (var i = 0; i < boatSkins.Count; i++)
        {
            boatDistance[i] = Mathf.Abs(boatContentCenter.transform.position.x - boatSkins[i].transform.position.x);
        }

        var minDistance = Mathf.Min(boatDistance);

        for (var i = 0; i < boatSkins.Count; i++)
        {
            if (minDistance == boatDistance[i] && boatSkins[i].name != null)
            {
                SetBoatStatus(boatSkins[i].name);
            }
        }

        // Stops the snap started by the last drag end so it does not fight the drag.
        if (boatLerpRoutine != null)
        {
            StopCoroutine(boatLerpRoutine);
        }
    }

    public void OnSharkDrag()
    {
        if (!isDraggingShark)
        {
            startPos = Input.mousePosition;
            startTime = Time.time;
        }

        isDraggingShark = true;

        for (var i = 0; i < sharkSkins.Count; i++)
        {
            sharkDistance[i] = Mathf.Abs(sharkContentCenter.transform.position.x - sharkSkins[i].transform.position.x);
        }

        var minDistance = Mathf.Min(sharkDistance);

        // If two items tie for nearest, SetSharkStatus runs for each and the later one wins.
        for (var i = 0; i < sharkSkins.Count; i++)
        {
            if (minDistance == sharkDistance[i])
            {
                SetSharkStatus(sharkSkins[i].name);
            }
        }

        if (sharkLerpRoutine != null)
        {
            StopCoroutine(sharkLerpRoutine);
        }
    }

    public void SetSharkStatus(string sharkInView)
    {
        var skinList = Enum.GetNames(typeof(SharkSkinType));

        // The GameObject name must be a SharkSkinType member or Enum.Parse throws.
        sharkSkinInView = (SharkSkinType)Enum.Parse(typeof(SharkSkinType), sharkInView);
        if (sharkAchievementView != null)
            sharkAchievementView.currentShark.Value = sharkSkinInView;
        currentSharkSkin = sharkInView;

        GetSharkItemUnlockStatus();

		if(sharkSkinInView == SharkSkinType.DeviceJaws)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				sharkNameText.text = Services.GetTranslationByID(Services.LocalizationTab.Skins, "Txt_SharkNameMac");
			}

			else
			{
				sharkNameText.text = Services.GetTranslationByID(Services.LocalizationTab.Skins, "Txt_SharkNameDroid");
			}
		}

		else
		{
			sharkNameText.text = Services.GetTranslationByID(Services.LocalizationTab.Skins, "Txt_SharkName"+sharkSkinInView);
		}

		// The circle shows whether the skin in view is the saved one.
		if (currentSharkSkin == selectedSharkSkin)
        {
            sharkSelectedCircle.sprite = selectedSprite;
        }
        else
        {
            sharkSelectedCircle.sprite = notSelectedSprite;
        }
    }

    public void SetBoatStatus(string boatInView)
    {
        boatSkinInView = (BoatSkinType)Enum.Parse(typeof(BoatSkinType), boatInView);
        if (boatAchievementView != null)
            boatAchievementView.currentBoat.Value = boatSkinInView;
        currentBoatSkin = boatInView;
        GetBoatItemUnlockStatus();
        boatNameText.text = Services.GetTranslationByID(Services.LocalizationTab.Skins, "Txt_BoatName"+boatSkinInView);

        if (currentBoatSkin == selectedBoatSkin)
        {
            boatSelectedCircle.sprite = selectedSprite;
        }
        else
        {
            boatSelectedCircle.sprite = notSelectedSprite;
        }
    }

    public void GetSharkItemUnlockStatus()
    {
        var currentSkin = sharkSkins.First(s => s.name == currentSharkSkin);
        var catalogItem = currentSkin.GetComponent<CatalogItem>();
        // Purchasable means a paid catalog item (not None) absent from the inventory; owned and
        // free skins both give false.
        var shouldActivate = catalogItem.itemId != CatalogID.None && !Progress.InventoryIds.Contains(catalogItem.itemId.ToString().Substring(1));

        // The assignment sets interactable and passes the same value to SetActive, so the button
        // is shown and clickable exactly when purchasable.
        sharkPurchaseButton.gameObject.SetActive(
            sharkPurchaseButton.interactable = shouldActivate);

        // With a store controller present, the price shown is the skin in view's; a free skin
        // has no product.
        if (Service.Purchasing.controller != null)
        {
            // WithID returns null for an id with no store product, so the price text becomes null,
            // e.g. for a free skin.
            sharkPriceTxt.text = Service.Purchasing.controller
                .products
                .WithID(catalogItem.itemId.ToString().Substring(1))
                ?.metadata.localizedPriceString;
        }


        // Without a store controller a purchasable skin shows the offline warning and the button
        // is hidden, overriding the SetActive above.
        if (Service.Purchasing.controller == null)
        {
            offlineWarningShark.SetActive(shouldActivate);
            sharkPurchaseButton.gameObject.SetActive(false);
        }

        // Owned marker shows for owned or free skins.
        sharkOwnedSprite.SetActive(!shouldActivate);

        // Stored so the button buys the skin in view.
        sharkPurchaseButton.purchasableItemId = catalogItem.itemId.ToString().Substring(1);
    }

    public void GetBoatItemUnlockStatus()
    {
        var currentSkin = boatSkins.First(s => s.name == currentBoatSkin);
        var catalogItem = currentSkin.GetComponent<CatalogItem>();
        var shouldActivate = catalogItem.itemId != CatalogID.None && !Progress.InventoryIds.Contains(catalogItem.itemId.ToString().Substring(1));

        boatPurchaseButton.gameObject.SetActive(
            boatPurchaseButton.interactable = shouldActivate);

        // Same logic as the shark panel, written as an if/else on the store controller.
        if (Service.Purchasing.controller != null)
        {
            boatPriceTxt.text = Service.Purchasing.controller
                .products
                .WithID(catalogItem.itemId.ToString().Substring(1))
                ?.metadata.localizedPriceString;
        }
        else
        {
            offlineWarningBoat.SetActive(shouldActivate);
            boatPurchaseButton.gameObject.SetActive(false);
        }

        boatOwnedSprite.SetActive(!shouldActivate);

        boatPurchaseButton.purchasableItemId = catalogItem.itemId.ToString().Substring(1);
    }

    public void OnEndSharkDrag()
    {
        isDraggingShark = false;
        endPos = Input.mousePosition;
        var diff = endPos.x - startPos.x;

        // A rightward drag (positive x change) steps to the previous item and a leftward one to
        // the next; a drag of any length moves one item at most, and zero change keeps the index.
        if (diff > 0)
        {
            closestSharkSkin--;
            // The post-decrement yields the value before decrementing and the assignment stores
            // that value, so the net effect is the one step above, clamped at 0; e.g. 0 becomes -1
            // then 0, and 3 becomes 2.
            closestSharkSkin = closestSharkSkin < 0 ? 0 : closestSharkSkin--;
        }
        else if (diff < 0)
        {
            closestSharkSkin++;
            // Clamped at the last index; e.g. with 5 skins, 4 becomes 5 then 4.
            closestSharkSkin = closestSharkSkin > sharkSkins.Count - 1 ? sharkSkins.Count - 1 : closestSharkSkin++;
        }

        // Target anchored x, e.g. index 3 gives 3 * -560 = -1680.
        sharkSkinToLerp = closestSharkSkin * -sharkSkinDistance;

        // Yields the GameObject at closestSharkSkin, so its name labels the snapped item.
        var skin = sharkSkins.First(go => go == sharkSkins[closestSharkSkin]).name;
        SetSharkStatus(skin);
        // Handle kept so the next drag start can stop this routine.
        sharkLerpRoutine = StartCoroutine(LerpToSharkSkin(sharkSkinToLerp));
    }

    public void OnEndBoatDrag()
    {
        isDraggingBoat = false;
        endPos = Input.mousePosition;
        var diff = endPos.x - startPos.x;

        if (diff > 0)
        {
            closestBoatSkin--;
            closestBoatSkin = closestBoatSkin < 0 ? 0 : closestBoatSkin--;
        }
        else if (diff < 0)
        {
            closestBoatSkin++;
            closestBoatSkin = closestBoatSkin > boatSkins.Count - 1 ? boatSkins.Count - 1 : closestBoatSkin++;
        }

        // E.g. index 2 gives 2 * -530 = -1060.
        boatSkinToLerp = closestBoatSkin * -boatSkinDistance;

        var skin = boatSkins.First(go => go == boatSkins[closestBoatSkin]).name;
        SetBoatStatus(skin);
        boatLerpRoutine = StartCoroutine(LerpToBoatSkin(boatSkinToLerp));
    }

    public IEnumerator LerpToSharkSkin(int position)
    {
        var timer = 0f;

        // Eases the content toward position by moving a fraction deltaTime * 15 of the remaining
        // gap each frame, about a quarter at 60 fps; Mathf.Lerp clamps that fraction to 1, so a
        // frame longer than about 0.067 s snaps straight to the target. It stops after 2 seconds
        // of summed frame time or once a drag begins, leaving the content where it is.
        while (timer < 2f && !isDraggingShark)
        {
            var newX = Mathf.Lerp(sharkSkinsContent.anchoredPosition.x, position, Time.deltaTime * 15f);
            var newPos = new Vector2(newX, sharkSkinsContent.anchoredPosition.y);
            sharkSkinsContent.anchoredPosition = newPos;
            timer += Time.deltaTime;
            yield return null;
        }
    }

    public IEnumerator LerpToBoatSkin(int position)
    {
        var timer = 0f;

        // Boat version of the same ease, ending when a boat drag starts.
        while (timer < 2f && !isDraggingBoat)
        {
            var newX = Mathf.Lerp(boatSkinsContent.anchoredPosition.x, position, Time.deltaTime * 15f);
            var newPos = new Vector2(newX, boatSkinsContent.anchoredPosition.y);
            boatSkinsContent.anchoredPosition = newPos;
            timer += Time.deltaTime;
            yield return null;
        }
    }
}
