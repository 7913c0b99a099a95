// Stands in for the backend's settings, store lookup, menu and discount endpoints
// (ISettingsApi.2, ILookupApi.2, IStoreApi, IDiscountApi.2 of the app).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Shared;
using static Orders.Server.ServerHost;

namespace Orders.Server
{
    public static class StoreRoutes
    {
        public static void Map(WebApplication app)
        {
            app.MapGet("/settings/onlineorder", (ServerState s) => Results.Json(s.Seed.Settings, Json));

            app.MapGet("/lookup/stores", (ServerState s) => Results.Json(new StoresData
            {
                Stores = s.Seed.Stores.Select(x => s.FindStore(x.LocationGuid)).ToList(),
                Schedules = s.Seed.Schedules,
                HolidaySchedules = s.Seed.Holidays
            }, Json));

            app.MapGet("/lookup/stores/status", (string locationGuid, ServerState s) =>
            {
                var store = s.FindStore(locationGuid);
                return store == null ? Results.NotFound() : Results.Json(new StoreStatusData { QuoteTimes = store.QuoteTimes }, Json);
            });

            app.MapGet("/lookup/location", (string locationGuid, ServerState s) =>
            {
                var store = s.FindStore(locationGuid);
                return Results.Json(store == null ? null : new StoreData
                {
                    Location = store,
                    Schedules = s.SchedulesOf(store),
                    HolidaySchedules = s.HolidaysOf(store)
                }, Json);
            });

            app.MapPost("/lookup/address", (AddressQueryData body, ServerState s) =>
            {
                var streets = new List<StreetData>();
                if (int.TryParse(body?.StreetNumber?.Trim(), out var number))
                {
                    foreach (var block in s.FindBlocks(number, body.StreetName))
                    {
                        streets.Add(new StreetData
                        {
                            Address = $"{number} {block.Name}",
                            StreetNumber = number.ToString(),
                            StreetName = block.Name,
                            City = block.City,
                            ProvinceState = block.State,
                            PostalZip = block.Zip,
                            County = block.County,
                            Country = block.Country,
                            Locations = s.ServingStores(block).Select(guid => new StreetLocationData
                            {
                                LocationGuid = guid,
                                StreetBlockId = block.Id,
                                Priority = block.Stores.First(x => string.Equals(x.LocationGuid, guid, StringComparison.OrdinalIgnoreCase)).Priority,
                                MapCoordinate = block.MapCoordinate,
                                Latitude = block.Latitude,
                                Longitude = block.Longitude,
                                QuoteTimes = new List<QuoteTime> { ServerState.Quote(s.FindStore(guid), (int)OrderType.Delivery) }
                            }).ToList()
                        });
                    }
                }

                return Results.Json(new AddressData { Streets = streets }, Json);
            });

            app.MapGet("/lookup/delivery/stores", (int streetBlockId, ServerState s) =>
            {
                var block = s.Block(streetBlockId);
                var stores = block == null ? new List<string>() : s.ServingStores(block);
                return Results.Json(stores.Select(s.FindStore).Select(store => new StoreAddressData
                {
                    DivisionGuid = store.LocationGuid,
                    MapCoordinate = block.MapCoordinate,
                    MinimumDeliveryAmount = store.MinimumDeliveryAmount,
                    Taxes = s.TaxesFor(store.LocationGuid),
                    QuoteTimes = new List<QuoteTime> { ServerState.Quote(store, (int)OrderType.Delivery) },
                    StreetBlockStatuses = new List<StreetBlockStatus>()
                }).ToList(), Json);
            });

            app.MapGet("/lookup/zipcode/{zipcode}", (string zipcode, ServerState s) =>
            {
                var zip = s.Seed.Zips.FirstOrDefault(x => x.Zip == zipcode?.Trim());
                return Results.Json(new { latitude = zip?.Latitude ?? 0, longitude = zip?.Longitude ?? 0 }, Json);
            });

            app.MapGet("/menu/initial", (string locationGuid, int orderTypeId, ServerState s) =>
            {
                var store = s.FindStore(locationGuid);
                if (store == null)
                    return Message("The store was not found");

                var menu = ServerState.Clone(s.Seed.Menu);
                menu.Taxes = s.TaxesFor(store.LocationGuid);
                menu.Discounts = ListedDeals(s);
                return Results.Json(menu, Json);
            });

            app.MapGet("/menu/simple", (string locationGuid, int orderTypeId, ServerState s) =>
                s.FindStore(locationGuid) == null ? Message("The store was not found")
                    : Results.Json(new { items = s.Seed.Menu.Items, templates = s.Seed.Menu.Templates }, Json));

            app.MapGet("/menu/item", (string locationGuid, int itemId, int? structureId, ServerState s) =>
            {
                if (s.FindStore(locationGuid) == null)
                    return Results.NotFound();

                var item = structureId.HasValue
                    ? s.Seed.LinkedItems.FirstOrDefault(x => x.ParentItemId == itemId && x.StructureId == structureId)?.Item
                    : s.MenuItem(itemId);
                return item == null ? Results.NotFound() : Results.Json(item, Json);
            });

            app.MapGet("/menu/outofstock", (string locationGuid, ServerState s) => Results.Json(s.OutOfStock(locationGuid), Json));

            app.MapGet("/locations/{locationGuid}/payments/{orderTypeId:int}", (string locationGuid, int orderTypeId, ServerState s) =>
                s.FindStore(locationGuid) == null ? Results.NotFound() : Results.Json(s.Seed.Menu.Payments?.FirstOrDefault() ?? new PaymentData(), Json));

            app.MapGet("/discounts", (string locationGuid, int orderTypeId, ServerState s) => Results.Json(ListedDeals(s), Json));

            app.MapGet("/discount", (string locationGuid, int orderTypeId, string code, ServerState s) =>
            {
                var found = s.Seed.Codes.FirstOrDefault(x => string.Equals(x.Code, code?.Trim(), StringComparison.OrdinalIgnoreCase));
                var store = s.FindStore(locationGuid);
                if (found == null || store == null || !ServerState.Offers(store, (OrderType)orderTypeId))
                    return Error("The coupon code supplied is not applicable or incorrect");

                if ((found.Expires.HasValue && found.Expires < DateTime.UtcNow) || found.UsesRemaining <= 0)
                    return Error("The code entered has already been used");

                return Results.Json(found.Discount, Json);
            });

            app.MapPost("/user/cards/balance", (SaveBuddyCardData body, ServerState s) =>
            {
                var card = FindCard(s, body, out var error);
                return card == null ? Error(error, 400) : Results.Json(card, Json);
            });
        }

        static List<DiscountData> ListedDeals(ServerState s) => s.Seed.Discounts.Where(x => x.DisplayOrder > 0 || x.IsAutomatic).ToList();

        /// <summary>
        /// The buddy card with this number and PIN, else null and the reason.
        /// </summary>
        public static CardData FindCard(ServerState s, SaveBuddyCardData body, out string error)
        {
            var number = new string((body?.Number ?? string.Empty).Where(char.IsDigit).ToArray());
            var card = s.Seed.Cards.FirstOrDefault(x => x.Number == number);
            error = null;
            if (card == null || card.Pin != body.Pin?.Trim())
            {
                error = "The card number or PIN is not valid";
            }
            else if (card.HasExpirationDate && card.DateExpires < DateTime.UtcNow)
            {
                error = "This card has expired";
            }

            return error == null ? card : null;
        }
    }
}
