/*
 * Fluent GameObject helpers matching the entity ones, plus instantiation, component and interface
 * lookups in Option, unsafe and list forms, get-or-add, and recording a collider object's owning
 * entity. Setters change the object in place and return it so calls chain.
 */
using UnityEngine;
using CALDEZO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using System;

namespace CALDEZO {
  public static partial class GameObjectExt {
    public static GameObject WithPosition(this GameObject go, Motion.Point pt) {
      go.transform.position = pt;
      return go;
    }

    public static GameObject WithLocalPosition(this GameObject go, Motion.Point pt) {
      go.transform.localPosition = pt;
      return go;
    }

    public static GameObject WithScale(this GameObject go, Motion.Point pt) {
      go.transform.localScale = pt;
      return go;
    }

    public static GameObject WithRotation(this GameObject go, Quaternion rot) {
      go.transform.rotation = rot;
      return go;
    }

    public static GameObject WithActiveFlag(this GameObject go, bool active) {
      go.SetActive(active);
      return go;
    }

    public static GameObject Instantiate(this GameObject prefab)
      => UnityEngine.Object.Instantiate(prefab);

    public static GameObject Instantiate(this GameObject prefab, Motion.Point pt, Quaternion rotation)
      => UnityEngine.Object.Instantiate(prefab, pt, rotation);

    /// <summary>
    /// Lazily maps each object to its T; objects without one give null instead of being skipped, so
    /// the count matches the input.
    /// </summary>
    public static IEnumerable<T> GetComponents<T>(this IEnumerable<GameObject> gos) => gos.Select(go => go.GetComponent<T>());
    /// <summary>
    /// Looking up by Type lets T be an interface, which the Component constraint on
    /// GetComponentSafe would not allow.
    /// </summary>
    public static Option<T> GetInterface<T>(this GameObject go) where T : class => go.GetComponent(typeof(T)) as T;
    public static Option<T> GetComponentSafe<T>(this GameObject go) where T : Component => go.GetComponent<T>().ToOption();

    public static T GetInterfaceUnsafe<T>(this GameObject go) where T : class => go.GetComponent(typeof(T)) as T;

    /// <summary>
    /// Every component on the object that implements T.
    /// </summary>
    public static T[] GetInterfacesUnsafe<T>(this GameObject go) where T : class => go.GetComponents<T>();

    /// <summary>
    /// GetComponentsInChildren includes the object it is called on, so it is called on each child
    /// and the object's own components come only with includeSelf true.
    /// </summary>
    public static List<T> GetInterfacesInChildrenUnsafe<T>(this GameObject go, bool includeSelf = false) where T : class {
      var list = new List<T>();
      if(includeSelf) list.AddRange(go.GetComponents<T>());
      // A Transform enumerates only its direct children, and each child's GetComponentsInChildren
      // covers that child and its descendants, so the subtree below go is searched once: root R,
      // child A, grandchild B gives A's and B's components, plus R's with includeSelf.
      foreach(Transform child in go.transform) list.AddRange(child.GetComponentsInChildren<T>());
      return list;
    }

    public static T GetOrAddComponent<T>(this GameObject gameObject)
      where T : Component {
      // An existing T is returned as is, so repeated calls share one component instead of adding
      // copies.
      var component = gameObject.GetComponent<T>();
      if(component == null)
        component = gameObject.AddComponent<T>();

      return component;
    }

    public static GameObject WithName(this GameObject go, string name) {
      go.name = name;
      return go;
    }

    public static GameObject WithParent(this GameObject go, Transform p) {
      go.transform.SetParent(p);
      return go;
    }

    public static GameObject WithParent(this GameObject go, GameObject p) {
      go.transform.SetParent(p.transform);
      return go;
    }

    public static GameObject WithLayer(this GameObject go, LayerMask m) {
      // Same log2 layer index as the entity version: mask 256 gives layer 8.
      go.layer = Mathf.RoundToInt(Mathf.Log((uint) m.value, 2));
      return go;
    }

    public static GameObject CreateGameObjectAt(this Motion.Point pos) {
      return new GameObject("Generated").WithPosition(pos);
    }

    public static Motion.Point GetPos(this GameObject go) => go.transform.position;
    public static Quaternion GetRot(this GameObject go) => go.transform.rotation;

    public static void PassEntityOwner(this GameObject col, ECS.Entity owner) {
      // The owner is kept on an EntityReference on this object, which trigger observers fall back
      // to when the object has no Entity; a later call replaces the owner.
      var entRef = col.gameObject.GetOrAddComponent<EntityReference>();
      entRef.Ref = owner;
    }
  }
}
