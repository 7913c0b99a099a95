// Stands in for the backend's order, rating and card transaction endpoints (IOrderApi.2 and
// ITransactionApi of the app). Card charges are declined unless Billing.ApproveCards is set.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Orders.Api.Data;
using Shared;
using static Orders.Server.ServerHost;

namespace Orders.Server
{
    public static class OrderRoutes
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/order", (OrderData body, HttpContext ctx, ServerState s) =>
            {
                var user = Me(ctx) ?? s.UserByGuid(body?.UserGuid);
                var now = DateTime.UtcNow;
                var priced = s.Price(body, user, now, true);
                if (!priced.Success)
                    return Results.Json(priced, Json, statusCode: 422);

                return Results.Json(s.StatusOf(s.Keep(body, priced, user, now), now), Json);
            });

            app.MapGet("/status/order", (string orderGuid, HttpContext ctx, ServerState s) =>
            {
                var order = s.FindOrder(orderGuid);
                if (order == null)
                    return Results.NotFound();

                // A contactless order links the page where the customer says they are here.
                var status = s.StatusOf(order, DateTime.UtcNow);
                if (status.Contactless)
                    status.ContactlessUrl = $"{ctx.Request.Scheme}://{ctx.Request.Host}/order/contactless/{order.Data.OrderGuid}";

                return Results.Json(status, Json);
            });

            // The contactless page: opening it tells the store the customer is here.
            app.MapGet("/order/contactless/{orderGuid}", (string orderGuid, ServerState s) =>
            {
                var order = s.FindOrder(orderGuid);
                if (order == null || !(order.Data.OrderDetails?.Contactless ?? false))
                    return Results.NotFound();

                order.ArrivedUtc ??= DateTime.UtcNow;
                return Results.Content($"<html><body><h1>Thanks, you are here</h1><p>{order.Store.DivisionName} will bring order {order.Number} out to you.</p></body></html>", "text/html");
            });

            app.MapGet("/order/history", (string locationGuid, string orderGuid, HttpContext ctx, ServerState s) =>
            {
                var order = s.FindOrder(orderGuid);
                if (order == null || order.UserGuid != Me(ctx).Account.Guid
                    || (!string.IsNullOrEmpty(locationGuid) && !string.Equals(locationGuid, order.Data.DivisionGuid, StringComparison.OrdinalIgnoreCase)))
                {
                    return Error("Unable to recall selected order");
                }

                var data = ServerState.Clone(order.Data);
                foreach (var line in data.Seats.SelectMany(x => x.Items ?? new List<OrderItemData>()))
                {
                    var item = s.MenuItem(line.ItemId);
                    var size = item?.Sizes?.FirstOrDefault(x => x.Id == line.SizeId);
                    line.CanRecall = size != null && !s.IsOutOfStock(data.DivisionGuid, item.Id, size.SizeId);
                }

                return Results.Json(data, Json);
            }).AddEndpointFilter(RequireUser);

            app.MapPost("/order/experience/rating", (RatingData body, ServerState s) =>
            {
                if (body == null || body.Rating < 1 || body.Rating > 5)
                    return Message("Please choose a rating from 1 to 5");

                // A rating sent for an order (the home's unrated card) leaves it rated.
                var order = s.FindOrder(body.OrderGuid);
                if (order != null)
                    order.Rated = true;

                s.Ratings.Add(body);
                return Done();
            });

            app.MapPost("/order/satisfaction/rating", (RatingData body, ServerState s) =>
            {
                var order = s.FindOrder(body?.OrderGuid);
                if (order == null)
                    return Message("The order was not found");

                if (order.Rated)
                    return Message("This order was already rated");

                if (body.Rating < 1 || body.Rating > 5)
                    return Message("Please choose a rating from 1 to 5");

                order.Rated = true;
                s.Ratings.Add(body);
                return Done();
            });

            app.MapPost("/transactions/avsValidation", (TransactionData body, ServerState s) =>
            {
                var digits = new string((body?.CardNumber ?? string.Empty).Where(char.IsDigit).ToArray());
                if (digits.Length < 15 || string.IsNullOrEmpty(body.ExpirationDate) || string.IsNullOrEmpty(body.Cvv) || body.Amount <= 0)
                    return Text("The card details are not valid");

                return Charge(s, body, digits.Substring(digits.Length - 4));
            });

            app.MapPost("/transactions/balance", (TransactionData body, ServerState s) =>
            {
                var digits = new string((body?.GiftCardNumber ?? string.Empty).Where(char.IsDigit).ToArray());
                if (digits.Length < 16 || string.IsNullOrEmpty(body.Code) || body.Amount <= 0)
                    return Text("The gift card details are not valid");

                return Charge(s, body, digits.Substring(digits.Length - 4));
            });

            app.MapPost("/transactions/transactionsetup", (TransactionSetupRequestData body, HttpContext ctx, ServerState s) =>
            {
                if (s.FindStore(body?.LocationGuid) == null || string.IsNullOrEmpty(body.ReturnUrl))
                    return Text("The payment could not be set up");

                var id = Guid.NewGuid().ToString("N");
                s.Setups[id] = body;
                var url = $"{ctx.Request.Scheme}://{ctx.Request.Host}/transactions/hosted/{id}";
                return Results.Json(new TransactionSetupResponseData { TransactionSetupId = id, Url = url }, Json);
            });

            // The hosted payment page the setup's Url points at: it goes straight back to the
            // app's return URL with the processor's answer.
            app.MapGet("/transactions/hosted/{id}", (string id, decimal? amount, ServerState s) =>
            {
                if (!s.Setups.TryGetValue(id, out var setup))
                    return Results.NotFound();

                var query = new Dictionary<string, string> { ["TransactionSetupID"] = id };
                if (Billing.ApproveCards)
                {
                    var txn = new Transaction(Guid.NewGuid().ToString("N"), amount ?? decimal.MaxValue, "1111");
                    s.Transactions[txn.Id] = txn;
                    query["HostedPaymentStatus"] = "Complete";
                    query["TransactionID"] = txn.Id;
                    query["ExpressResponseCode"] = "0";
                    query["ExpressResponseMessage"] = "Approved";
                    query["CVVResponse"] = "M";
                    query["LastFour"] = txn.LastFour;
                    query["ValidationCode"] = txn.Id.Substring(0, 6);
                    query["CardLogo"] = "Visa";
                    query["ApprovedAmount"] = amount?.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) ?? "0.00";
                    query["Bin"] = "411111";
                    query["NetTranID"] = txn.Id;
                    query["TranDT"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    query["HostedPaymentStatus"] = "Declined";
                    query["ExpressResponseCode"] = "20";
                    query["ExpressResponseMessage"] = "Declined";
                }

                var separator = setup.ReturnUrl.Contains('?') ? "&" : "?";
                return Results.Redirect(setup.ReturnUrl + separator + string.Join("&", query.Select(x => $"{x.Key}={Uri.EscapeDataString(x.Value)}")));
            });
        }

        static IResult Charge(ServerState s, TransactionData body, string lastFour)
        {
            if (!Billing.ApproveCards)
                return Text("The transaction was declined");

            var txn = new Transaction(Guid.NewGuid().ToString("N"), body.Amount, lastFour);
            s.Transactions[txn.Id] = txn;
            var user = s.UserByGuid(body.UserGuid);
            if (body.SaveCard && user != null)
            {
                user.Payments.Add(new UserPaymentData { Id = user.Payments.Count + 1, Name = "Card " + lastFour, Token = txn.Id, LastFour = lastFour, CardLogo = "Visa", IsMonetra = true });
            }

            return Results.Json(new SaveTransactionData
            {
                Success = true,
                TransactionId = txn.Id,
                ReferenceNumber = txn.Id.Substring(0, 10),
                ApprovedAmount = body.Amount,
                Balance = 0,
                LastFour = lastFour,
                CardLogo = "Visa"
            }, Json);
        }
    }
}
