/*
 * Persists user, store, cart and scheduling data across app launches in Xamarin.Essentials
 * Preferences. Strings and integers are stored as native preference values. Every other type goes
 * through the generic pair, which stores JSON text and returns default when the key is missing or
 * the stored JSON cannot be read. Only DeviceId has a backing field, so every other get reads
 * storage again and every set writes immediately. ClearCart drops only cart and checkout details,
 * while Clear also removes sign-in data.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Orders.Api.Data;
using Orders.ViewModels;
using Shared;
using Xamarin.Essentials;

namespace Orders.Services
{
    public static class StorageServicesExtensions
    {
        /// <summary>
        /// Lets the service constructors pass storageServices.GetAuthToken as a token delegate;
        /// each call reads UserToken afresh.
        /// </summary>
        public static Task<string> GetAuthToken(this IStorageServices storageServices)
            => Task.FromResult(storageServices.UserToken);
    }

    public class StorageServices : IStorageServices
    {
        /// <summary>
        /// Caches the device id after the first read, so each instance reads storage once.
        /// </summary>
        private string _deviceId;
        public string DeviceId
        {
            get
            {
                // Example: on first launch the preference is missing, so a new GUID is generated
                // and saved, and later launches read it back. Clear never removes this key.
                if (String.IsNullOrEmpty(_deviceId))
                {
                    _deviceId = Get("deviceId");

                    if (String.IsNullOrEmpty(_deviceId))
                    {
                        _deviceId = Guid.NewGuid().ToString();
                        Set("deviceId", _deviceId);
                    }
                }

                return _deviceId;
            }
        }
        /// <summary>
        /// Stored as JSON; the getter gives null when the key is absent or unreadable.
        /// </summary>
        public UserData UserData {
            get => Get<UserData>("userData");
            set => Set("userData", value);
        }
        public string UserToken
        {
            get => Get("userToken");
            set => Set("userToken", value);
        }

        public string UserGuid
        {
            get => Get("userGuid");
            set => Set("userGuid", value);
        }

        public int UserId
        {
            // Gives -1 when no user id was stored.
            get => Get("userId", -1);
            set => Set("userId", value);
        }

        public int CountPlacedOrders
        {
            get => Get("countPlacedOrders", 0);
            set => Set("countPlacedOrders", value);
        }

        public DateTime? OrderScheduleTime
        {
            // The nullable DateTime goes through JSON: null is written as the text null and read
            // back as null.
            get => Get<DateTime?>("orderScheduleTime");
            set => Set("orderScheduleTime", value);
        }

        public string OrderScheduleTimeRange
        {
            get => Get("orderScheduleTimeRange");
            set => Set("orderScheduleTimeRange", value);
        }

        public Shared.OrderType OrderType
        {
            // Stored as its integer value under orderTypeId; a missing key reads as Unspecified.
            get => (Shared.OrderType)Get("orderTypeId", (int)Shared.OrderType.Unspecified);
            set => Set("orderTypeId", (int)value);
        }

        public StoreItemData LatestStore
        {
            get => Get<StoreItemData>("latestStore");
            set => Set("latestStore", value);
        }

        public PersonalInformationData PersonalInformation
        {
            get => Get<PersonalInformationData>("personalInformation");
            set => Set("personalInformation", value);
        }

        public AdditionalInformationData AdditionalInformation
        {
            get => Get<AdditionalInformationData>("additionalInformation");
            set => Set("additionalInformation", value);
        }

        public CartData Cart
        {
            // Never returns null: a missing or unreadable cart yields a fresh CartData, which is
            // not saved until Cart is assigned.
            get => Get<CartData>("cart") ?? CartData.Create();
            set => Set("cart", value);
        }

        public DeliveryAddress DeliveryAddress
        {
            get => Get<DeliveryAddress>("deliveryAddress");
            set => Set("deliveryAddress", value);
        }

        /// <summary>
        /// These non-generic string overloads win over Get&lt;T&gt; and Set&lt;T&gt; for string
        /// properties, so tokens and GUIDs are stored as raw text rather than as JSON-quoted
        /// strings.
        /// </summary>
        private string Get(string key) => Preferences.Get(key, null);

        private void Set(string key, string value) => Preferences.Set(key, value);

        private int Get(string key, int defaultValue) => Preferences.Get(key, defaultValue);

        private void Set(string key, int value) => Preferences.Set(key, value);

        private T Get<T>(string key)
        {
            var json = Preferences.Get(key, null);

            // A missing key yields default, which is null for reference types and Nullable.
            if (json is null) return default;

            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch {
                // Unreadable JSON is deleted, so later reads find no key and return default
                // without parsing again.
                Preferences.Remove(key);
                return default;
            }
        }

        private void Set<T>(string key, T value)
        {
            // Reference loops are skipped instead of throwing, so object graphs that point back at
            // themselves still serialize.
            var json = JsonConvert.SerializeObject(value, new JsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            });

            Preferences.Set(key, json);
        }

        /// <summary>
        /// Replaces only the cart; schedule and contact details stay.
        /// </summary>
        public void ClearCartItems()
        {
            Cart = CartData.Create();
        }

        /// <summary>
        /// Resets the cart and removes schedule and checkout details, leaving sign-in data, the
        /// latest store and the delivery address in place.
        /// </summary>
        public void ClearCart()
        {
            Cart = CartData.Create();

            Preferences.Remove("orderScheduleTime");
            Preferences.Remove("orderScheduleTimeRange");

            Preferences.Remove("personalInformation");
            Preferences.Remove("additionalInformation");
        }

        /// <summary>
        /// Removes sign-in, cart, address and store keys. deviceId, userId, countPlacedOrders and
        /// orderTypeId are not removed and keep their values.
        /// </summary>
        public void Clear()
        {
            Preferences.Remove("username");
            Preferences.Remove("userToken");
            Preferences.Remove("userGuid");
            Preferences.Remove("address");
            Preferences.Remove("addresses");
            Preferences.Remove("orderScheduleTime");
            Preferences.Remove("orderScheduleTimeRange");
            Preferences.Remove("cart");
            Preferences.Remove("deliveryAddress");
            Preferences.Remove("latestStore");
            Preferences.Remove("userData");
            Preferences.Remove("personalInformation");
            Preferences.Remove("additionalInformation");
        }

        /// <summary>
        /// Writes the store and the order type as two separate preference writes.
        /// </summary>
        public void SetStore(StoreItemData store, Shared.OrderType orderType)
        {
            LatestStore = store;
            OrderType = orderType;
        }
    }
}
