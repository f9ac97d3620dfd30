/*
 * Attaches an inspector-set purchasing catalog id to a GameObject.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class CatalogItem : MonoBehaviour
{
    public CatalogID itemId;
}
