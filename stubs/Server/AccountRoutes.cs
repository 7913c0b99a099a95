// Stands in for the backend's onboarding, account and contact endpoints (IOnboardingApi,
// IAccountApi.2, IContactApi.2 of the app).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Orders.Api.Data;
using Shared;
using static Orders.Server.ServerHost;

namespace Orders.Server
{
    public static class AccountRoutes
    {
        public class LoginBody
        {
            public string Username { get; set; }
            public string Password { get; set; }
        }

        public static void Map(WebApplication app)
        {
            app.MapPost("/onboarding/login", (LoginBody body, ServerState s) =>
            {
                if (string.IsNullOrWhiteSpace(body?.Username) || string.IsNullOrEmpty(body.Password))
                    return Text("Username and password are required");

                var user = s.UserByEmail(body.Username);
                if (user == null || user.Password != body.Password)
                    return Results.Unauthorized();

                var a = user.Account;
                return Results.Json(new LoginData
                {
                    Id = a.Id,
                    Guid = a.Guid,
                    Token = s.NewToken(user),
                    Username = a.Email,
                    Email = a.Email,
                    FirstName = a.FirstName,
                    LastName = a.LastName,
                    MobilePhone = a.MobilePhone,
                    OtherPhone = a.OtherPhone,
                    SendEmailNews = a.SendEmailNews,
                    SendSmsNews = a.SendSmsNews
                }, Json);
            });

            app.MapPost("/onboarding/register", (RegisterData body, ServerState s) =>
            {
                var error = s.CheckRegistration(body.FirstName, body.LastName, body.Email, body.MobilePhone, null);
                if (error == null && string.IsNullOrEmpty(body.MobilePhone))
                {
                    error = "Complete required fields";
                }

                if (error == null && !ServerState.IsValidPassword(body.Password))
                {
                    error = "Password needs to be minimum 7 characters long and contain both letters and number";
                }

                if (error != null)
                    return Error(error);

                s.AddUser(body);
                return Done();
            });

            app.MapPost("/onboarding/forgot-password", (string email, ServerState s) =>
            {
                if (s.UserByEmail(email) == null)
                    return Message("No account was found for that email");

                s.PasswordResets.Add(email.Trim());
                return Done();
            });

            app.MapPost("/onboarding/mobile-settings", (JsonElement body, ServerState s) =>
            {
                var uuid = body.TryGetProperty("deviceUuid", out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : string.Empty;
                s.Devices[uuid] = body.Clone();
                return Done();
            });

            app.MapPost("/user/feedback", (ContactUsData body, ServerState s) =>
            {
                if (string.IsNullOrWhiteSpace(body?.Message))
                    return Message("Please write a message");

                s.Messages.Add(body);
                return Done();
            });

            var user = app.MapGroup("/user").AddEndpointFilter(RequireUser);

            user.MapGet("/account", (HttpContext ctx) => Results.Json(Me(ctx).Account, Json));

            user.MapPut("/profile", (ProfileData body, HttpContext ctx, ServerState s) =>
            {
                var me = Me(ctx);
                if (body.Id != 0 && body.Id != me.Account.Id)
                    return Results.StatusCode(StatusCodes.Status403Forbidden);

                var error = s.CheckRegistration(body.FirstName, body.LastName, body.Email, body.MobilePhone, me);
                if (error != null)
                    return Message(error);

                var a = me.Account;
                a.FirstName = body.FirstName.Trim();
                a.LastName = body.LastName.Trim();
                a.Email = body.Email.Trim();
                a.MobilePhone = body.MobilePhone ?? string.Empty;
                a.OtherPhone = body.OtherPhone ?? string.Empty;
                a.CompanyName = body.CompanyName ?? string.Empty;
                a.BirthDay = body.BirthDay;
                a.BirthMonth = body.BirthMonth;
                a.SendEmailNews = body.SendEmailNews;
                a.SendEmailStatuses = body.SendEmailStatuses;
                a.SendSmsNews = body.SendSmsNews;
                a.SendSmsStatuses = body.SendSmsStatuses;
                return Done();
            });

            user.MapPut("/password", (ChangePasswordData body, HttpContext ctx) =>
            {
                var me = Me(ctx);
                if (!string.IsNullOrEmpty(body.UserGuid) && body.UserGuid != me.Account.Guid)
                    return Results.StatusCode(StatusCodes.Status403Forbidden);

                if (body.CurrentPassword != me.Password)
                    return Message("The current password is not correct");

                if (!ServerState.IsValidPassword(body.NewPassword))
                    return Message("Password needs to be minimum 7 characters long and contain both letters and number");

                me.Password = body.NewPassword;
                return Done();
            });

            user.MapDelete("", (HttpContext ctx, ServerState s) =>
            {
                s.RemoveUser(Me(ctx));
                return Done();
            });

            user.MapGet("/overview", (HttpContext ctx, ServerState s) =>
            {
                var me = Me(ctx);
                var now = DateTime.UtcNow;
                var orders = s.OrdersOf(me).Select(x => (Done: ServerState.IsDone(s.Stage(x, now).Status), Template: s.TemplateOf(x, now))).ToList();
                return Results.Json(new UserOverviewData
                {
                    Username = me.Account.Email,
                    Email = me.Account.Email,
                    MobilePhone = me.Account.MobilePhone,
                    OrderHistoryCount = orders.Count,
                    HasPayments = me.Payments.Count > 0,
                    HasRewards = me.Rewards.Any(x => x.Expiration > now),
                    PendingOrders = orders.Where(x => !x.Done).Select(x => x.Template).ToList(),
                    UnratedOrders = orders.Where(x => x.Done && !x.Template.Rated).Select(x => x.Template).ToList()
                }, Json);
            });

            user.MapGet("/orders", (HttpContext ctx, ServerState s) =>
            {
                var now = DateTime.UtcNow;
                var orders = s.OrdersOf(Me(ctx)).ToList();
                return Results.Json(new OrderHistoryData
                {
                    CompletedOrders = orders.Where(x => ServerState.IsDone(s.Stage(x, now).Status)).Select(x => s.TemplateOf(x, now)).ToList(),
                    PendingOrders = orders.Where(x => !ServerState.IsDone(s.Stage(x, now).Status)).Select(x => s.TemplateOf(x, now)).ToList()
                }, Json);
            });

            user.MapGet("/addresses", (HttpContext ctx, ServerState s) =>
            {
                foreach (var address in Me(ctx).Addresses)
                {
                    var block = s.Block(address.StreetBlockId);
                    address.LocationGuids = block == null ? new List<string>() : s.ServingStores(block);
                }

                return Results.Json(Me(ctx).Addresses, Json);
            });

            user.MapPut("/address", (UserAddressData body, HttpContext ctx, ServerState s) =>
            {
                var me = Me(ctx);
                if (!s.ResolveAddress(body) || body.LocationGuids.Count == 0)
                    return Message("Address not found or not serviced");

                if (me.Addresses.Any(x => x.StreetBlockId == body.StreetBlockId && string.Equals(x.StreetAddress, body.StreetAddress, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(x.Unit ?? string.Empty, body.Unit ?? string.Empty, StringComparison.OrdinalIgnoreCase)))
                {
                    return Message("This address is already saved");
                }

                body.Id = s.NextAddressId();
                me.Addresses.Add(body);
                return Done();
            });

            user.MapDelete("/address", (int addressId, HttpContext ctx) =>
                Me(ctx).Addresses.RemoveAll(x => x.Id == addressId) > 0 ? Done() : Message("The address was not found"));

            user.MapGet("/payments", (HttpContext ctx) =>
                Results.Json(new UserCreditData { Payments = Me(ctx).Payments, HouseCredit = 0 }, Json));

            user.MapDelete("/creditcard", (HttpContext ctx) =>
            {
                var me = Me(ctx);
                if (me.Payments.Count == 0)
                    return Message("There is no saved card");

                me.Payments.Clear();
                return Done();
            });

            user.MapGet("/items", (HttpContext ctx, ServerState s) =>
            {
                var seen = new HashSet<string>();
                var favorites = new List<FavoriteItemData>();
                foreach (var line in s.OrdersOf(Me(ctx)).SelectMany(x => x.Data.Seats.SelectMany(y => y.Items ?? new List<OrderItemData>())))
                {
                    var item = s.MenuItem(line.ItemId);
                    var key = $"{line.ItemId}/{line.SizeId}/" + string.Join(",", (line.Options ?? new List<OrderItemOptionData>()).Select(x => $"{x.ItemId}:{x.Quantity}").OrderBy(x => x));
                    if (item == null || !seen.Add(key))
                        continue;

                    favorites.Add(new FavoriteItemData
                    {
                        Id = item.Id,
                        OrderItemId = line.Id,
                        Name = item.Name,
                        Description = item.Description,
                        ImageUrl = item.ImageUrl,
                        CalorieText = item.CalorieText,
                        Sizes = item.Sizes
                    });
                }

                return Results.Json(favorites, Json);
            });

            user.MapGet("/item", (int orderItemId, HttpContext ctx, ServerState s) =>
            {
                var line = s.OrdersOf(Me(ctx)).SelectMany(x => x.Data.Seats.SelectMany(y => y.Items ?? new List<OrderItemData>())).FirstOrDefault(x => x.Id == orderItemId);
                return line == null ? Results.NotFound() : Results.Json(line, Json);
            });

            user.MapGet("/locations", (HttpContext ctx, ServerState s) =>
            {
                var me = Me(ctx);
                var stores = s.OrdersOf(me).Select(x => x.Data.DivisionGuid).Distinct(StringComparer.OrdinalIgnoreCase)
                    .Where(x => !me.HiddenStores.Contains(x)).Select(s.FindStore).Where(x => x != null).ToList();
                return Results.Json(stores, Json);
            });

            user.MapDelete("/location", (string locationGuid, HttpContext ctx, ServerState s) =>
            {
                var me = Me(ctx);
                if (!s.OrdersOf(me).Any(x => string.Equals(x.Data.DivisionGuid, locationGuid, StringComparison.OrdinalIgnoreCase)) || !me.HiddenStores.Add(locationGuid))
                    return Message("The store is not in your favorites");

                return Done();
            });

            user.MapGet("/cards", (HttpContext ctx, ServerState s) =>
                Results.Json(s.Seed.Cards.Where(x => Me(ctx).CardIds.Contains(x.Id)).ToList(), Json));

            user.MapPost("/cards/activate", (SaveBuddyCardData body, HttpContext ctx, ServerState s) =>
            {
                var me = Me(ctx);
                if (!string.IsNullOrEmpty(body.UserGuid) && body.UserGuid != me.Account.Guid)
                    return Results.StatusCode(StatusCodes.Status403Forbidden);

                var card = StoreRoutes.FindCard(s, body, out var error);
                if (card != null && me.CardIds.Contains(card.Id))
                {
                    error = "This card is already added to your account";
                }

                if (error != null)
                    return Error(error);

                me.CardIds.Add(card.Id);
                return Results.Json(card, Json);
            });

            user.MapDelete("/cards/remove", (int discountCardId, HttpContext ctx) =>
                Me(ctx).CardIds.Remove(discountCardId) ? Done() : Message("The card was not found"));

            user.MapGet("/discount_codes", (HttpContext ctx) =>
                Results.Json(Me(ctx).Rewards.Where(x => x.Expiration > DateTime.UtcNow).ToList(), Json));
        }
    }
}
