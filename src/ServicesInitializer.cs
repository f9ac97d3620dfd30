using System.Reflection;
using UnityEngine;
using CALDEZO;

/// <summary>
/// Creates an empty gameobject called "Services".
/// Instatiates the prefabs that are given as parameters
/// and and attaches and injects them into our
/// Service singleton service locator. Used for
/// globally accessible singletons.
/// </summary>
public class ServicesInitializer : MonoBehaviour
{
    [SerializeField] GameObject[] standaloneServices = default;
    [SerializeField] GameObject[] iosServices = default;
    [SerializeField] GameObject[] androidServices = default;

    GameObject servicesGO;
    /// <summary>
    /// Static so the guard survives scene loads; a second initializer in a later scene destroys
    /// itself without creating duplicate services.
    /// </summary>
    public static bool didInit;

    void Awake()
    {
        if (!didInit)//not instatiated yet
        {
            didInit = true;
            servicesGO = new GameObject("Services");
            // The holder must outlive scene changes because every service instance is parented
            // under it.
            DontDestroyOnLoad(servicesGO);
            InstantiatePrefabs();
        }
        // The initializer is removed in both branches; only the "Services" holder and its children
        // remain.
        Destroy(this.gameObject);
    }

    public void Destroy()
    {
        // Resetting the flag lets the next initializer that wakes build the services again.
        didInit = false;
        Destroy(this.gameObject);
    }

    void InstantiatePrefabs()
    {
        // Only the standalone list is instantiated here; the iOS and Android arrays are not read
        // by this class.
        var services = standaloneServices;
        for (int i = 0; i < services.Length; i++)
        {
            if (services[i] == null) continue;
            var go = AddService(services[i]);
            // The prefab entry is replaced by its instance so injection looks up components on
            // live objects and not on the prefab assets.
            services[i] = go;
        }
        InjectServices(services);
    }

    void InjectServices(GameObject[] gos)
    {
        var flags = BindingFlags.Static | BindingFlags.Public;
        // Every public static property on Service is filled by type, with the first matching
        // object in array order winning.
        var properties = typeof(Service).GetProperties(flags);
        foreach (var property in properties)
        {
            var type = property.PropertyType;
            Component service = null;
            foreach (var go in gos)
            {
                if (go == null) continue;
                // Unity objects override null equality, so a missing component is tested with ==
                // (?? would not fall through on the editor's fake null) before the child search;
                // GetComponentInChildren also checks the object itself.
                service = go.GetComponent(type);
                if (service == null) service = go.GetComponentInChildren(type);
                if (service != null) break;
            }
            if (service == null) Debug.LogWarning("Service " + property.Name + " was not found");
            // The property is set even when nothing was found, so a missing service leaves it null
            // after the warning.
            property.SetValue(null, service, null);
        }
    }

    GameObject AddService(GameObject service)
    {
        // Keeps the prefab name instead of the "(Clone)" suffix Instantiate adds.
        return Instantiate(service)
            .WithName(service.name)
            .WithParent(servicesGO.transform);
    }
}
