/*
 * Fetches the title's item catalog through PlayFab's server API and keeps a list of small records,
 * each holding the item's id and whether it is a plain item, a bundle or a container. Start
 * replaces the list with an empty one, so GetPlayFabCatalogue has to run after Start. Each call
 * appends the whole catalog without clearing the list.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ServerModels;
using Sirenix.OdinInspector;
using UnityEngine;
using CatalogItem = PlayFab.ClientModels.CatalogItem;
using StoreItem = PlayFab.ClientModels.StoreItem;

namespace CALDEZO
{
    public class Catalog : SerializedMonoBehaviour
    {
        public enum ItemType
        {
            Item,Bundle,Container
        }

        /// <summary>
        /// Nested type with the same name as PlayFab's CatalogItem; inside this class the name
        /// refers to this one.
        /// </summary>
        public class CatalogItem{
            public ItemType type;
            public string id;

            /// <summary>
            /// The three checks cover only the cases where at most one of Bundle and Container is
            /// set. When an item has both, no branch matches and type keeps its default,
            /// ItemType.Item.
            /// </summary>
            public CatalogItem(PlayFab.ServerModels.CatalogItem item)
            {
                if (item.Bundle == null && item.Container == null)
                {
                    type = ItemType.Item;
                }

                if (item.Bundle != null && item.Container == null)
                {
                    type = ItemType.Bundle;
                }

                if (item.Bundle == null && item.Container != null)
                {
                    type = ItemType.Container;
                }

                id = item.ItemId;
            }
        }

        [SerializeField]
        public List<CatalogItem> items;
        /// <summary>
        /// Runs after deserialization, so it discards any items serialized on the component.
        /// </summary>
        public void Start()
        {
            items = new List<CatalogItem>();
        }


        public void GetPlayFabCatalogue()
        {
            var request = new GetCatalogItemsRequest();
            PlayFabServerAPI.GetCatalogItems(request, success =>
            {
                // The result is handled asynchronously; items fills only when the request
                // completes, and a failure leaves the list unchanged.
                foreach (var item in success.Catalog)
                {
                    items.Add(new CatalogItem(item));
                }
            }, error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            });
        }
    }
}
