using System;
using UniRx;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using PlayFab;
using PlayFab.ClientModels;

namespace CALDEZO
{
    /// <summary>
    /// This class is contains all the currencies that a player has.
    /// A player's currency can be accessed through the getter methods.
    /// Other getter methods are event based or coroutine based.
    /// Upon receiving these through the events, you can immediately
    /// Access these items through the getter methods.
    /// This class is to be serialized and deserialized using Odin Serializer.
    /// This is needed because you cannot serialized dictionaries with
    /// Enums as keys in unity to json with Unity Json Utility.
    /// This class covers fetching and accessing the wallet.
    /// It doesn't cover buying and selling things which will
    /// trigger the wallet to update in its entirety.
    /// </summary>
    public class Wallet : SerializedMonoBehaviour
    {
        /// <summary>
        /// The event that is invoked whenever our wallet is fetched.
        /// If we get any error fetching our wallet, instead of
        /// throwing an exception, we send this Observable a Error Notification.
        /// </summary>
        Subject<Unit> fetchWalletEvent;

        /// <summary>
        /// This is a dictionary of each CurrencyName to the int value
        /// of the player's inventory of that currency. A dictionary
        /// keyed by an enum is not serializable by Unity's Json Utility,
        /// which is why this class is a SerializedMonoBehaviour.
        /// </summary>
        [OdinSerialize] public ReactiveDictionary<PlayFabCurrency.CurrencyName, int> Currencies { get; private set; }

        /// <summary>
        /// The subject is created lazily on first subscription; fetches before anyone subscribes
        /// raise no event.
        /// </summary>
        public IObservable<Unit> ObserveFetchInventory()
        {
            return fetchWalletEvent ??= new Subject<Unit>();
        }

        public int GetCurrency(PlayFabCurrency.CurrencyName currency)
        {
            // Throws KeyNotFoundException for a currency not yet fetched, and fails while
            // Currencies is still null.
            return Currencies[currency];
        }

        /// <summary>
        /// Creates the request for the client's wallet.
        /// Makes the api call.
        /// On success processes the result adding all things
        /// to the Currencies dictionary.
        /// </summary>
        public void FetchPlayFabWallet()
        {
            GetUserInventoryRequest request = new GetUserInventoryRequest();
            PlayFabClientAPI.GetUserInventory(request,
            success =>
            {
                foreach (var kvp in success.VirtualCurrency)
                {
                    // Enum.Parse throws for any PlayFab code missing from CurrencyCode, which
                    // aborts the rest of the success callback and the notification.
                    PlayFabCurrency.CurrencyCode code = (PlayFabCurrency.CurrencyCode)Enum.Parse(typeof(PlayFabCurrency.CurrencyCode), kvp.Key.ToEnumName());
                    PlayFabCurrency.CurrencyName name = PlayFabCurrency.GetCurrencyName(code);
                    // Codes that map to the same name overwrite each other, so the last one in the
                    // dictionary order wins.
                    Currencies[name] = kvp.Value; // add to the Currencies dictionary
                }
                if (fetchWalletEvent == null) return;
                fetchWalletEvent.OnNext(Unit.Default);
            }, error =>
            {
                if (fetchWalletEvent == null) return;
                // OnError terminates the subject, so observers receive no later fetch results
                // after a failure.
                fetchWalletEvent.OnError(new Exception(error.GenerateErrorReport()));
            });
        }
    }
}
