// Stands in for the app's backend data: the seed file's shape and the server's in-memory state
// (users, tokens, stores, menu, deals, cards, orders) with the rules the routes share.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Orders.Api.Data;
using Shared;

namespace Orders.Server
{
    public class Seed
    {
        public GlobalSettingsData Settings { get; set; }
        public List<StoreScheduleData> Schedules { get; set; }
        public List<StoreHolidayScheduleData> Holidays { get; set; }
        public List<StoreItemData> Stores { get; set; }
        public List<ZipSeed> Zips { get; set; }
        public List<StreetBlockSeed> Streets { get; set; }
        public List<TaxData> Taxes { get; set; }
        public InitialStoreMenuData Menu { get; set; }
        public List<LinkedItemSeed> LinkedItems { get; set; }
        public Dictionary<string, List<OutOfStockItemData>> OutOfStock { get; set; }
        public List<DiscountData> Discounts { get; set; }
        public List<CodeSeed> Codes { get; set; }
        public List<CardData> Cards { get; set; }
        public RewardData WelcomeReward { get; set; }
        public List<UserSeed> Users { get; set; }
    }

    public record ZipSeed(string Zip, double Latitude, double Longitude);

    /// <summary>
    /// A street block: house numbers From..To of one street, and the stores that deliver there.
    /// </summary>
    public record StreetBlockSeed(int Id, string Name, int From, int To, string City, string State, string Zip, string County, string Country,
        double Latitude, double Longitude, string MapCoordinate, List<BlockStoreSeed> Stores);

    public record BlockStoreSeed(string LocationGuid, int Priority);

    /// <summary>
    /// The item shown for a shortcut option (StructureId) of a parent item.
    /// </summary>
    public record LinkedItemSeed(int ParentItemId, int StructureId, ItemData Item);

    /// <summary>
    /// A promo or reward code and the discount it gives; UsesRemaining counts down on orders.
    /// </summary>
    public class CodeSeed
    {
        public string Code { get; set; }
        public bool Reward { get; set; }
        public int UsesRemaining { get; set; }
        public DateTime? Expires { get; set; }
        public DiscountData Discount { get; set; }
    }

    public record UserSeed(AccountData Account, string Password, List<UserAddressData> Addresses, List<int> CardIds, List<RewardData> Rewards, List<OrderSeed> Orders, List<UserPaymentData> Payments);

    public record OrderSeed(double PlacedHoursAgo, bool Rated, OrderData Order);

    public class User
    {
        public AccountData Account { get; set; }
        public string Password { get; set; }
        public List<UserAddressData> Addresses { get; set; } = new List<UserAddressData>();
        public List<int> CardIds { get; set; } = new List<int>();
        public List<RewardData> Rewards { get; set; } = new List<RewardData>();
        public HashSet<string> UsedCodes { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public HashSet<string> HiddenStores { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public List<UserPaymentData> Payments { get; } = new List<UserPaymentData>();
    }

    public class StoredOrder
    {
        public OrderData Data { get; set; }
        public int Number { get; set; }
        public string UserGuid { get; set; }
        public StoreItemData Store { get; set; }
        public DateTime PlacedUtc { get; set; }
        public DateTime? EstimatedOut { get; set; }
        public bool Rated { get; set; }
        public DateTime? ArrivedUtc { get; set; }
        public OrderStatusData Totals { get; set; }
    }

    public record Transaction(string Id, decimal Amount, string LastFour);

    public class ServerState
    {
        public Seed Seed { get; }
        public Dictionary<string, User> Users { get; } = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Tokens { get; } = new Dictionary<string, string>();
        public List<StoredOrder> Orders { get; } = new List<StoredOrder>();
        public List<RatingData> Ratings { get; } = new List<RatingData>();
        public List<ContactUsData> Messages { get; } = new List<ContactUsData>();
        public Dictionary<string, JsonElement> Devices { get; } = new Dictionary<string, JsonElement>();
        public List<string> PasswordResets { get; } = new List<string>();
        public Dictionary<string, Transaction> Transactions { get; } = new Dictionary<string, Transaction>();
        public Dictionary<string, TransactionSetupRequestData> Setups { get; } = new Dictionary<string, TransactionSetupRequestData>();
        int _nextUserId = 1;
        int _nextAddressId = 1;
        int _nextLineId = 1;
        int _nextOrderNumber = 1001;
        int _nextRewardId = 1;

        public ServerState(string seedFile)
        {
            Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile), ServerHost.Json);
            foreach (var seed in Seed.Users)
            {
                var user = new User
                {
                    Account = seed.Account,
                    Password = seed.Password,
                    Addresses = seed.Addresses ?? new List<UserAddressData>(),
                    CardIds = seed.CardIds ?? new List<int>(),
                    Rewards = seed.Rewards ?? new List<RewardData>()
                };
                user.Account.Id = _nextUserId++;
                user.Payments.AddRange(seed.Payments ?? new List<UserPaymentData>());
                foreach (var address in user.Addresses)
                {
                    address.Id = _nextAddressId++;
                    if (!ResolveAddress(address))
                        throw new InvalidDataException($"Seed address {address.StreetAddress} is not in the street list");
                }

                user.Rewards.ForEach(x => x.Id = _nextRewardId++);
                Users[user.Account.Guid] = user;
                foreach (var order in seed.Orders ?? new List<OrderSeed>())
                {
                    order.Order.UserGuid = user.Account.Guid;
                    var placed = DateTime.UtcNow.AddHours(-order.PlacedHoursAgo);
                    var priced = Price(order.Order, user, placed, false);
                    if (!priced.Success)
                        throw new InvalidDataException($"Seed order of {user.Account.Email}: {priced.Message}");

                    Keep(order.Order, priced, user, placed).Rated = order.Rated;
                }
            }
        }

        public static T Clone<T>(T value) =>
            JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, ServerHost.Json), ServerHost.Json);

        // ---- users ----

        public User UserOfToken(string token) =>
            !string.IsNullOrEmpty(token) && Tokens.TryGetValue(token, out var guid) && Users.TryGetValue(guid, out var user) ? user : null;

        public User UserByEmail(string email) =>
            Users.Values.FirstOrDefault(x => string.Equals(x.Account.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        public User UserByGuid(string guid) => guid != null && Users.TryGetValue(guid, out var user) ? user : null;

        public string NewToken(User user)
        {
            var token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            Tokens[token] = user.Account.Guid;
            return token;
        }

        public User AddUser(RegisterData data)
        {
            var user = new User
            {
                Password = data.Password,
                Account = new AccountData
                {
                    Id = _nextUserId++,
                    Guid = Guid.NewGuid().ToString(),
                    FirstName = data.FirstName.Trim(),
                    LastName = data.LastName.Trim(),
                    Email = data.Email.Trim(),
                    MobilePhone = data.MobilePhone ?? string.Empty,
                    OtherPhone = string.Empty,
                    CompanyName = string.Empty,
                    BirthDay = data.BirthDay,
                    BirthMonth = data.BirthMonth,
                    SendEmailNews = data.SendEmailNews,
                    SendEmailStatuses = data.SendEmailStatuses,
                    SendSmsNews = data.SendSmsNews,
                    SendSmsStatuses = data.SendSmsStatuses
                }
            };

            if (Seed.WelcomeReward != null)
            {
                var reward = Clone(Seed.WelcomeReward);
                reward.Id = _nextRewardId++;
                reward.Expiration = DateTime.UtcNow.Date.AddDays(30);
                user.Rewards.Add(reward);
            }

            Users[user.Account.Guid] = user;
            return user;
        }

        public void RemoveUser(User user)
        {
            Users.Remove(user.Account.Guid);
            foreach (var token in Tokens.Where(x => x.Value == user.Account.Guid).Select(x => x.Key).ToList())
            {
                Tokens.Remove(token);
            }
        }

        /// <summary>
        /// Null when the registration is valid, else the reason.
        /// </summary>
        public string CheckRegistration(string firstName, string lastName, string email, string phone, User self)
        {
            if (string.IsNullOrWhiteSpace(firstName) || string.IsNullOrWhiteSpace(lastName) || string.IsNullOrWhiteSpace(email))
                return "Complete required fields";

            if (!System.Text.RegularExpressions.Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                return "The entered email is not valid";

            if (!string.IsNullOrEmpty(phone) && phone.Count(char.IsDigit) != 10)
                return "The mobile number is not valid";

            var other = UserByEmail(email);
            return other != null && other != self ? "An account with this email already exists" : null;
        }

        public static bool IsValidPassword(string password) =>
            password != null && System.Text.RegularExpressions.Regex.IsMatch(password, @"^(?=.*[a-zA-Z])(?=.*\d).{7,}$");

        // ---- addresses ----

        public StreetBlockSeed Block(int id) => Seed.Streets.FirstOrDefault(x => x.Id == id);

        /// <summary>
        /// The blocks whose street starts with name and whose numbers hold number.
        /// </summary>
        public IEnumerable<StreetBlockSeed> FindBlocks(int number, string name) =>
            Seed.Streets.Where(x => number >= x.From && number <= x.To && !string.IsNullOrWhiteSpace(name)
                && x.Name.StartsWith(name.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The stores that deliver to a block and take delivery orders online.
        /// </summary>
        public List<string> ServingStores(StreetBlockSeed block) =>
            block.Stores.Where(x => FindStore(x.LocationGuid) is StoreItemData s && s.Delivery && s.DeliveryAllowOnline)
                .OrderByDescending(x => x.Priority).Select(x => x.LocationGuid).ToList();

        /// <summary>
        /// Fills a user address from the street database; false when the street is not served.
        /// </summary>
        public bool ResolveAddress(UserAddressData address)
        {
            var text = address.StreetAddress?.Trim() ?? string.Empty;
            var space = text.IndexOf(' ');
            if (space < 1 || !int.TryParse(text.Substring(0, space), out var number))
                return false;

            var block = FindBlocks(number, text.Substring(space + 1))
                .FirstOrDefault(x => string.IsNullOrEmpty(address.City) || string.Equals(x.City, address.City.Trim(), StringComparison.OrdinalIgnoreCase));
            if (block == null)
                return false;

            address.StreetAddress = $"{number} {block.Name}";
            address.City = block.City;
            address.StateName = block.State;
            address.PostalZip = block.Zip;
            address.CountyName = block.County;
            address.CountryName = block.Country;
            address.StreetBlockId = block.Id;
            address.LocationGuids = ServingStores(block);
            return true;
        }

        public int NextAddressId() => _nextAddressId++;

        // ---- stores ----

        /// <summary>
        /// A copy of the seed store (its StoreTime is its local time now).
        /// </summary>
        public StoreItemData FindStore(string locationGuid)
        {
            var seed = Seed.Stores.FirstOrDefault(x => string.Equals(x.LocationGuid, locationGuid, StringComparison.OrdinalIgnoreCase));
            return seed == null ? null : Clone(seed);
        }

        public List<StoreScheduleData> SchedulesOf(StoreItemData store)
        {
            var ids = new[] { store.PickupScheduleId, store.DeliveryScheduleId, store.DineInScheduleId };
            return Seed.Schedules.Where(x => ids.Contains(x.Id)).ToList();
        }

        public List<StoreHolidayScheduleData> HolidaysOf(StoreItemData store) =>
            Seed.Holidays.Where(x => store.HolidaySchedules != null && store.HolidaySchedules.Contains(x.Id)).ToList();

        public static bool Offers(StoreItemData store, OrderType type) => !store.ShowingOffline &&
            (type == OrderType.Delivery ? store.Delivery && store.DeliveryAllowOnline
            : type == OrderType.Pickup ? store.Pickup && store.PickupAllowOnline
            : type == OrderType.DineIn && store.DineIn && store.DineInAllowOnline);

        /// <summary>
        /// Whether the store takes orders of this type at a store-local time.
        /// </summary>
        public bool IsOpen(StoreItemData store, OrderType type, DateTime localTime)
        {
            var id = type == OrderType.Delivery ? store.DeliveryScheduleId : type == OrderType.DineIn ? store.DineInScheduleId : store.PickupScheduleId;
            var schedule = Seed.Schedules.FirstOrDefault(x => x.Id == id);
            return schedule != null && StoreHelper.TimeIsInSchedule(schedule, localTime)
                && !StoreHelper.IsInHolidayRestrictions(HolidaysOf(store), localTime.Date, localTime.TimeOfDay);
        }

        public static QuoteTime Quote(StoreItemData store, int orderType) =>
            store.QuoteTimes?.FirstOrDefault(x => x.OrderType == orderType) ?? new QuoteTime { OrderType = orderType, LowQuote = 20, HighQuote = 30 };

        public List<TaxData> TaxesFor(string locationGuid) => Seed.Taxes;

        // ---- menu ----

        public ItemData MenuItem(int itemId) => Seed.Menu.Items.FirstOrDefault(x => x.Id == itemId);

        public List<OutOfStockItemData> OutOfStock(string locationGuid) =>
            Seed.OutOfStock != null && locationGuid != null && Seed.OutOfStock.TryGetValue(locationGuid.ToLowerInvariant(), out var list)
                ? list : new List<OutOfStockItemData>();

        public bool IsOutOfStock(string locationGuid, int id, int sizeId) =>
            OutOfStock(locationGuid).Any(x => x.Id == id && (x.UnitId == sizeId || x.UnitId == 0));

        static IEnumerable<ItemOptionData> Flatten(IEnumerable<ItemOptionData> options) =>
            (options ?? Enumerable.Empty<ItemOptionData>()).SelectMany(x => new[] { x }.Concat(Flatten(x.Options)));

        /// <summary>
        /// The option leaf with this item id in the item or in one of its linked items.
        /// </summary>
        public ItemOptionData FindOption(int itemId, OrderItemOptionData option)
        {
            var leaves = Flatten(MenuItem(itemId)?.Options)
                .Concat(Seed.LinkedItems.Where(x => x.ParentItemId == itemId).SelectMany(x => Flatten(x.Item.Options)));
            return leaves.FirstOrDefault(x => x.IsOption && x.ItemId == option.ItemId && (option.Id == 0 || x.ChildId == option.Id))
                ?? leaves.FirstOrDefault(x => x.IsOption && x.ItemId == option.ItemId);
        }

        public List<DiscountData> AllDiscounts() => Seed.Discounts.Concat(Seed.Codes.Select(x => x.Discount)).ToList();

        public CodeSeed CodeOf(int discountId) => Seed.Codes.FirstOrDefault(x => x.Discount.Id == discountId);

        // ---- orders ----

        /// <summary>
        /// Checks and prices an order. Returns the totals (Success false with a Message when the
        /// order is refused). checkTime also checks opening hours and the payments.
        /// </summary>
        public OrderStatusData Price(OrderData order, User user, DateTime nowUtc, bool checkTime)
        {
            OrderStatusData Refuse(string message) => new OrderStatusData { Status = "rejected", Success = false, Message = message, OrderTypeId = order?.OrderType ?? 0 };

            var store = FindStore(order?.DivisionGuid);
            if (store == null)
                return Refuse("The store was not found");

            var type = (OrderType)order.OrderType;
            if (!Offers(store, type))
                return Refuse($"{type} orders are not available at this store");

            var details = order.OrderDetails ?? new OrderDetailsData();
            var local = DateTime.SpecifyKind(nowUtc.AddHours(store.GmtOffset), DateTimeKind.Unspecified);
            if (checkTime)
            {
                if (details.EstimatedOut.HasValue)
                {
                    var when = details.EstimatedOut.Value;
                    if (when < local.AddMinutes(Quote(store, order.OrderType).LowQuote - 1) || when.Date > local.Date.AddDays(Math.Max(0, store.AllowedDaysForPredates))
                        || !IsOpen(store, type, when))
                    {
                        return Refuse("The selected time is not available");
                    }
                }
                else if (!IsOpen(store, type, local))
                    return Refuse("The store is closed now");
            }

            var lines = (order.Seats ?? new List<OrderSeatData>()).SelectMany(x => x.Items ?? new List<OrderItemData>()).ToList();
            if (lines.Count == 0)
                return Refuse("The order has no items");

            decimal subtotal = 0;
            var lineTotals = new List<(ItemData Item, decimal Total)>();
            foreach (var line in lines)
            {
                var item = MenuItem(line.ItemId);
                var size = item?.Sizes?.FirstOrDefault(x => x.Id == line.SizeId);
                if (item == null || size == null || line.Quantity < 1)
                    return Refuse($"{line.Name} is not available");

                if (IsOutOfStock(store.LocationGuid, item.Id, size.SizeId))
                    return Refuse($"{item.Name} is out of stock");

                // The item's own options are priced as the app prices them (free options go to the
                // dearest extras, halves by the pricing scheme); linked items' options per unit.
                line.Options ??= new List<OrderItemOptionData>();
                // The app sends no attribute list for an option that takes attributes but has none
                // chosen; the order keeps an empty one, as history and reorder read it.
                line.Options.ForEach(x => x.Attributes ??= new List<AttributeData>());
                var configured = new CustomizableItem(item, new List<OutOfStockItemData>());
                configured.ClearConfigurator();
                configured.PopulatePreOrder(line);
                var unit = size.Price + configured.ConfiguratorPrice;
                foreach (var option in line.Options)
                {
                    var leaf = FindOption(item.Id, option);
                    var optionSize = leaf?.Sizes?.FirstOrDefault(x => x.UnitOfMeasureId == size.Id);
                    if (leaf == null || optionSize == null)
                        return Refuse($"{option.Name} is not available for {item.Name}");

                    if (leaf.OutOfStock || IsOutOfStock(store.LocationGuid, leaf.ItemId, size.SizeId))
                        return Refuse($"{leaf.Name} is out of stock");

                    if (option.ParentLinkedItemId == item.Id)
                        continue;

                    if (option.Quantity > leaf.DefaultQuantity)
                    {
                        unit += (decimal)(option.Quantity - leaf.DefaultQuantity) * optionSize.AddPrice;
                    }
                    else if (option.Quantity < leaf.DefaultQuantity)
                    {
                        unit -= (decimal)(leaf.DefaultQuantity - option.Quantity) * optionSize.RemovePrice;
                    }
                }

                var total = Math.Max(unit, item.AllowChildDeductions ? 0 : size.Price) * (decimal)line.Quantity;
                subtotal += total;
                lineTotals.Add((item, total));
            }

            decimal discountTotal = 0;
            foreach (var applied in order.Discounts ?? new List<OrderDiscountItem>())
            {
                var discount = AllDiscounts().FirstOrDefault(x => x.Id == applied.TypeId);
                if (discount == null)
                    return Refuse($"The discount {applied.Name} is not available");

                if (discount.SubtotalRequirement > 0 && subtotal < discount.SubtotalRequirement)
                    return Refuse($"{discount.Name} needs a subtotal of at least {discount.SubtotalRequirement:0.00}");

                var code = CodeOf(discount.Id);
                if (code != null)
                {
                    if (code.Reward)
                    {
                        if (user == null || !user.Rewards.Any(x => string.Equals(x.Code, code.Code, StringComparison.OrdinalIgnoreCase) && x.Expiration > nowUtc))
                            return Refuse("The reward is not available");
                    }
                    else if (code.UsesRemaining <= 0 || (code.Expires.HasValue && code.Expires < nowUtc) || (user != null && user.UsedCodes.Contains(code.Code)))
                        return Refuse("The code entered has already been used");
                }

                if (discount.IsPinRequired)
                {
                    var card = Seed.Cards.FirstOrDefault(x => x.Id == applied.DiscountCardId);
                    if (card == null)
                        return Refuse("A buddy card is needed for this deal");

                    if (card.UsesRemaining < Math.Max(1, applied.NumberOfApplications) || (card.HasExpirationDate && card.DateExpires < nowUtc))
                        return Refuse("The buddy card has no uses remaining");
                }

                discountTotal += Math.Min(Math.Max(0, applied.Amount), subtotal - discountTotal);
            }

            var taxes = TaxesFor(store.LocationGuid);
            var taxable = subtotal == 0 ? 0 : (subtotal - discountTotal) / subtotal;
            decimal taxTotal = lineTotals.Sum(x => taxes.Where(t => t.TaxCodeId == x.Item.TaxCodeId && !t.IsIncludedInPrice).Sum(t => x.Total * taxable * t.Rate / 100m));

            decimal deliveryCharge = 0;
            if (type == OrderType.Delivery)
            {
                var block = Block(details.Address?.StreetBlockId ?? 0);
                if (block == null || !ServingStores(block).Contains(store.LocationGuid, StringComparer.OrdinalIgnoreCase))
                    return Refuse("The address is not in the delivery area of this store");

                if (subtotal < store.MinimumDeliveryAmount)
                    return Refuse($"The minimum for delivery is {store.MinimumDeliveryAmount:0.00}");

                deliveryCharge = store.DeliveryCharge;
                if (store.IsDeliveryChargeTaxable)
                {
                    taxTotal += taxes.Where(t => t.TaxCodeId == store.DeliveryChargeTaxcode && !t.IsIncludedInPrice).Sum(t => deliveryCharge * t.Rate / 100m);
                }
            }

            taxTotal = Math.Round(taxTotal, 2);
            var tip = Math.Max(0, details.Tip);
            var result = new OrderStatusData
            {
                Success = true,
                OrderTypeId = order.OrderType,
                Subtotal = subtotal,
                DiscountTotal = discountTotal,
                TaxTotal = taxTotal,
                DeliveryCharge = deliveryCharge,
                Total = subtotal - discountTotal + taxTotal + deliveryCharge + tip
            };

            decimal paid = 0;
            foreach (var payment in (order.Seats ?? new List<OrderSeatData>()).SelectMany(x => x.Payments ?? new List<OrderPaymentData>()))
            {
                if (payment.TypeId == 2)
                {
                    var cash = type == OrderType.Delivery ? Seed.Menu.AllowCashForDelivery : Seed.Menu.AllowCashForPickup;
                    if (checkTime && (!cash || (user == null && !Seed.Menu.GuestAllowCashPayment)))
                        return Refuse("Cash is not accepted for this order");

                    continue;
                }

                var approved = payment.TransactionId != null && Transactions.TryGetValue(payment.TransactionId, out var txn) && txn.Amount >= payment.Amount;
                if (checkTime && !approved && !Billing.ApproveCards)
                    return Refuse("The payment was declined");

                paid += payment.Amount;
            }

            result.CashDue = Math.Max(0, result.Total - paid);
            return result;
        }

        /// <summary>
        /// Keeps a priced order: guid, number and line ids, uses of codes, rewards and cards, the
        /// user's saved address and cards.
        /// </summary>
        public StoredOrder Keep(OrderData order, OrderStatusData totals, User user, DateTime placedUtc)
        {
            var data = Clone(order);
            data.OrderGuid = Guid.NewGuid().ToString();
            data.UserGuid = user?.Account.Guid;
            foreach (var line in data.Seats.SelectMany(x => x.Items ?? new List<OrderItemData>()))
            {
                line.Id = _nextLineId++;
                line.Options = line.Options ?? new List<OrderItemOptionData>();
            }

            var stored = new StoredOrder
            {
                Data = data,
                Number = _nextOrderNumber++,
                UserGuid = user?.Account.Guid,
                Store = FindStore(data.DivisionGuid),
                PlacedUtc = placedUtc,
                EstimatedOut = data.OrderDetails?.EstimatedOut,
                Totals = totals
            };
            Orders.Add(stored);

            foreach (var applied in data.Discounts ?? new List<OrderDiscountItem>())
            {
                var code = CodeOf(applied.TypeId);
                if (code != null && code.Reward)
                {
                    user?.Rewards.RemoveAll(x => string.Equals(x.Code, code.Code, StringComparison.OrdinalIgnoreCase));
                }
                else if (code != null)
                {
                    code.UsesRemaining--;
                    user?.UsedCodes.Add(code.Code);
                }

                var card = Seed.Cards.FirstOrDefault(x => x.Id == applied.DiscountCardId);
                if (card != null && AllDiscounts().Any(x => x.Id == applied.TypeId && x.IsPinRequired))
                {
                    card.UsesRemaining -= Math.Max(1, applied.NumberOfApplications);
                }
            }

            if (user != null)
            {
                user.HiddenStores.Remove(data.DivisionGuid);
                var address = data.OrderDetails?.Address;
                if (data.OrderType == (int)OrderType.Delivery && address != null
                    && !user.Addresses.Any(x => string.Equals(x.StreetAddress, address.StreetAddress, StringComparison.OrdinalIgnoreCase) && x.StreetBlockId == address.StreetBlockId))
                {
                    var saved = new UserAddressData
                    {
                        Id = _nextAddressId++,
                        StreetAddress = address.StreetAddress,
                        Unit = address.Unit,
                        City = address.City,
                        CompanyName = address.CompanyName,
                        DeliveryNote = address.DeliveryNote
                    };
                    if (ResolveAddress(saved))
                    {
                        user.Addresses.Add(saved);
                    }
                }

                foreach (var payment in data.Seats.SelectMany(x => x.Payments ?? new List<OrderPaymentData>()).Where(x => x.Save && x.TypeId != 2))
                {
                    Transactions.TryGetValue(payment.TransactionId ?? string.Empty, out var txn);
                    user.Payments.Add(new UserPaymentData
                    {
                        Id = user.Payments.Count + 1,
                        Name = payment.Name,
                        Token = payment.Token ?? payment.TransactionId,
                        LastFour = txn?.LastFour,
                        CardLogo = "Visa",
                        IsMonetra = true
                    });
                }
            }

            return stored;
        }

        /// <summary>
        /// Where an order is now: it moves on with the time since it was placed (or, for a timed
        /// order, since its quote before the asked time).
        /// </summary>
        public (Status Status, OrderProgressStatus Progress, DateTime? Done) Stage(StoredOrder order, DateTime nowUtc)
        {
            var high = Quote(order.Store, order.Data.OrderType).HighQuote;
            var start = order.EstimatedOut.HasValue
                ? order.EstimatedOut.Value.AddHours(-order.Store.GmtOffset).AddMinutes(-high)
                : order.PlacedUtc;
            if (start > order.PlacedUtc && nowUtc < start)
                return (Status.Placed, OrderProgressStatus.Held, null);

            var minutes = (nowUtc - start).TotalMinutes;
            if (minutes < 1)
                return (Status.Placed, OrderProgressStatus.Placed, null);

            if (minutes < 0.6 * high)
                return (Status.Ordering, OrderProgressStatus.InProgress, null);

            if (order.Data.OrderType == (int)OrderType.Delivery)
                return minutes < high ? (Status.Away, OrderProgressStatus.Away, null) : (Status.Delivered, OrderProgressStatus.Delivered, start.AddMinutes(high));

            if (minutes < high)
                return (Status.Ordering, OrderProgressStatus.InProgress, null);

            if (minutes < high + 30)
                return (Status.Complete, order.Data.OrderType == (int)OrderType.DineIn ? OrderProgressStatus.ReadyDineIn : OrderProgressStatus.Ready, null);

            return (Status.Closed, OrderProgressStatus.Closed, start.AddMinutes(high + 30));
        }

        public static DateTime Local(StoredOrder order, DateTime utc) =>
            DateTime.SpecifyKind(utc.AddHours(order.Store.GmtOffset), DateTimeKind.Unspecified);

        public static DateTime QuoteDate(StoredOrder order) =>
            order.EstimatedOut ?? Local(order, order.PlacedUtc.AddMinutes(Quote(order.Store, order.Data.OrderType).HighQuote));

        public OrderStatusData StatusOf(StoredOrder order, DateTime nowUtc)
        {
            var stage = Stage(order, nowUtc);
            var quote = Quote(order.Store, order.Data.OrderType);
            var details = order.Data.OrderDetails ?? new OrderDetailsData();
            var user = UserByGuid(order.UserGuid);
            var delivery = order.Data.OrderType == (int)OrderType.Delivery && details.Address != null;
            var status = Clone(order.Totals);
            status.OrderGuid = order.Data.OrderGuid;
            status.OrderNumber = order.Number;
            status.Status = stage.Status.ToString().ToLowerInvariant();
            status.ProgressStatus = (int)stage.Progress;
            status.Success = true;
            status.OrderTypeId = order.Data.OrderType;
            status.Timed = order.EstimatedOut.HasValue;
            status.QuoteTime = $"Quote: {quote.LowQuote} - {quote.HighQuote} min";
            status.EstimatedOut = QuoteDate(order);
            status.LocationName = order.Store.DivisionName;
            status.Address = delivery ? details.Address.StreetAddress : order.Store.Address;
            status.City = delivery ? details.Address.City : order.Store.City;
            status.ProvinceState = delivery ? details.Address.StateName : order.Store.ProvinceState;
            status.Zipcode = delivery ? details.Address.PostalZip : order.Store.PostalZip;
            status.Latitude = order.Store.Latitude;
            status.Longitude = order.Store.Longitude;
            status.Email = details.Email ?? user?.Account.Email;
            status.Phone = details.Phone ?? string.Empty;
            status.Mobile = user?.Account.MobilePhone ?? string.Empty;
            status.Contactless = details.Contactless;
            return status;
        }

        public OrderTemplate TemplateOf(StoredOrder order, DateTime nowUtc)
        {
            var stage = Stage(order, nowUtc);
            var quoteDate = QuoteDate(order);
            var summary = string.Join(", ", order.Data.Seats.SelectMany(x => x.Items ?? new List<OrderItemData>())
                .Select(x => $"{x.Quantity}x {x.Name}"));
            var type = (OrderType)order.Data.OrderType;
            return new OrderTemplate
            {
                OrderGuid = order.Data.OrderGuid,
                DivisionGuid = order.Data.DivisionGuid,
                Division = order.Store.DivisionName,
                Address = order.Data.OrderDetails?.Address?.StreetAddress ?? string.Empty,
                Description = summary,
                OrderName = summary,
                OrderType = type == OrderType.DineIn ? "Dine In" : type.ToString(),
                OrderTypeId = order.Data.OrderType,
                PlacedDate = Local(order, order.PlacedUtc),
                QuoteDate = quoteDate,
                DeliveredDate = stage.Done.HasValue ? Local(order, stage.Done.Value) : (DateTime?)null,
                MinutesRemaining = stage.Done.HasValue ? 0 : (int)Math.Max(0, Math.Ceiling((quoteDate - Local(order, nowUtc)).TotalMinutes)),
                Rated = order.Rated
            };
        }

        public static bool IsDone(Status status) => status == Status.Delivered || status == Status.Closed;

        public IEnumerable<StoredOrder> OrdersOf(User user) =>
            Orders.Where(x => x.UserGuid == user.Account.Guid).OrderByDescending(x => x.PlacedUtc);

        public StoredOrder FindOrder(string orderGuid) =>
            Orders.FirstOrDefault(x => string.Equals(x.Data.OrderGuid, orderGuid, StringComparison.OrdinalIgnoreCase));
    }
}
