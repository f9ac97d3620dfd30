using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CALDEZO;

/// <summary>
/// Turbo class to help artists upload screens or images faster both in editor
/// and at runtime. This will autoloads based on the device aspect ratio to
/// try to match the resource with the right ratio for that screen. Just drop this
/// on a gameobject.
/// </summary>
public class BackgroundImageLoader : MonoBehaviour
{
    [SerializeField] bool loadOnStart = false;
    [SerializeField] bool unloadOnDisable = false;
    [SerializeField] bool isTexture = default;

    [SerializeField] string baseResourcesPath = default;
    [SerializeField] DeviceResolution[] resolutionsForPostfix = default;
    [SerializeField] Image screenHolder = default;

    AspectRatio devicePostfix;
    Sprite currentScreen;

    [System.Serializable]
    public class DeviceResolution
    {
        public AspectRatio postfix;
        public bool setAsDefault;
        public int[] screenWidths;
    }

    void Start()
    {
        // The aspect ratio is read once at Start, so an aspect change later does not change which
        // resource loads.
        SetDevicePrefix();
        if (loadOnStart)
        {
            // Load called before Start uses the default postfix because the aspect ratio has not
            // been read yet.
            Load();
        }
    }

    void OnDisable()
    {
        if (unloadOnDisable)
        {
            Unload();
        }
    }

    public void Load()
    {
        var newSprite = GetCurrentSprite();
        screenHolder.sprite = newSprite;
    }

    public void Unload()
    {
        screenHolder.sprite = null;
        if (!isTexture)
        {
            // Sprites loaded from Resources are unloaded explicitly; the texture path skips this
            // step.
            Resources.UnloadAsset(currentScreen);
        }
        currentScreen = null;
    }

    public void UnloadDelayed(float delay)
    {
        if (!(gameObject.activeInHierarchy))
        {
            // Coroutines do not run on an inactive object, so it is reactivated to let the delayed
            // unload run.
            gameObject.SetActive(true);
        }
        StartCoroutine(DelayUnload(delay));
    }

    IEnumerator DelayUnload(float delay)
    {
        // If the object is disabled before the delay ends, the coroutine stops and the sprite is
        // never cleared.
        yield return new WaitForSeconds(delay);
        screenHolder.sprite = null;
        if (!isTexture)
        {
            Resources.UnloadAsset(currentScreen);
        }
        currentScreen = null;
    }

    /// <summary>
    /// Sets the postfix to the current aspect ratio
    /// reported by the resolution manager.
    /// </summary>
    void SetDevicePrefix()
    {
        devicePostfix = ResolutionManager.CurrentAspectRatio;
    }

    /// <summary>
    /// Creates a sprite from the resources folder.
    /// It will use the orignial starting path appended
    /// with the postfix for the current aspect ratio.
    /// </summary>
    Sprite GetCurrentSprite()
    {
        string path = "{0}{1}";
        // The path is the base path with the enum name appended directly, with no separator in
        // between.
        path = string.Format(path, baseResourcesPath, devicePostfix.ToString());
        // Resources.Load returns null when no asset matches, which leaves the image with no
        // sprite.
        currentScreen = isTexture ? SpriteUtilities.CreateSpriteFromResources(path) : Resources.Load<Sprite>(path);
        return currentScreen;
    }
}
