// Stands in for the app's backend server: builds and starts the in-memory REST server that
// answers the routes of the app's Refit interfaces. Tests start it in-process with Start/StartAsync.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Orders.Server
{
    /// <summary>
    /// Card billing stand-in: every card or gift card charge is declined unless a test sets
    /// ApproveCards.
    /// </summary>
    public static class Billing
    {
        public static bool ApproveCards { get; set; }
    }

    public static class ServerHost
    {
        public const string UserKey = "user";

        /// <summary>
        /// The JSON settings of the wire: camelCase names read case-insensitively, enums as
        /// camelCase names (numbers are read too), like the app's Refit client.
        /// </summary>
        public static readonly JsonSerializerOptions Json = Configure(new JsonSerializerOptions(JsonSerializerDefaults.Web));

        /// <summary>
        /// Starts the server on 127.0.0.1:port (0 picks a free port; see BaseUrl).
        /// </summary>
        public static WebApplication Start(int port, string seedFile = null) =>
            StartAsync($"http://127.0.0.1:{port}", seedFile).GetAwaiter().GetResult();

        public static async Task<WebApplication> StartAsync(string url, string seedFile = null)
        {
            var app = Build(url, seedFile);
            await app.StartAsync();
            return app;
        }

        /// <summary>
        /// The address the started server listens on, e.g. http://127.0.0.1:5080.
        /// </summary>
        public static string BaseUrl(WebApplication app) =>
            app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();

        /// <summary>
        /// The server's in-memory state, for tests that look behind the routes.
        /// </summary>
        public static ServerState State(WebApplication app) => app.Services.GetRequiredService<ServerState>();

        public static WebApplication Build(string url, string seedFile = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => Configure(o.SerializerOptions));
            var state = new ServerState(seedFile ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(state);

            var app = builder.Build();
            var gate = new SemaphoreSlim(1);
            // One request at a time: the state is plain collections.
            app.Use(async (ctx, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    // A request that carries a bearer header must carry a live token.
                    string header = ctx.Request.Headers.Authorization;
                    if (header != null)
                    {
                        var token = header.StartsWith("Bearer", StringComparison.OrdinalIgnoreCase) ? header.Substring(6).Trim() : null;
                        var user = state.UserOfToken(token);
                        if (user == null)
                        {
                            ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                            return;
                        }

                        ctx.Items[UserKey] = user;
                    }

                    await next();
                }
                finally
                {
                    gate.Release();
                }
            });

            AccountRoutes.Map(app);
            StoreRoutes.Map(app);
            OrderRoutes.Map(app);
            return app;
        }

        static JsonSerializerOptions Configure(JsonSerializerOptions options)
        {
            options.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase));
            return options;
        }

        /// <summary>
        /// Endpoint filter of the calls that carry a bearer token: no token gives 401, and a
        /// userGuid query value naming another user gives 403.
        /// </summary>
        public static ValueTask<object> RequireUser(EndpointFilterInvocationContext context, EndpointFilterDelegate next)
        {
            var ctx = context.HttpContext;
            if (!(ctx.Items[UserKey] is User user))
                return ValueTask.FromResult<object>(Results.Unauthorized());

            string userGuid = ctx.Request.Query["userGuid"];
            if (!string.IsNullOrEmpty(userGuid) && !string.Equals(userGuid, user.Account.Guid, StringComparison.OrdinalIgnoreCase))
                return ValueTask.FromResult<object>(Results.StatusCode(StatusCodes.Status403Forbidden));

            return next(context);
        }

        public static User Me(HttpContext ctx) => ctx.Items[UserKey] as User;

        /// <summary>
        /// 400 with a ResultMessageData body.
        /// </summary>
        public static IResult Message(string message) => Results.Json(new Api.Data.ResultMessageData { Message = message }, Json, statusCode: 400);

        /// <summary>
        /// An ErrorBaseData body, {"error":{"message":...}}.
        /// </summary>
        public static IResult Error(string message, int status = 422) =>
            Results.Json(new Api.Data.ErrorBaseData { Error = new Api.Data.ErrorData { Message = message } }, Json, statusCode: status);

        public static IResult Text(string message) => Results.Text(message, "text/plain", statusCode: 400);

        public static IResult Done() => Results.Json(new Api.Data.ResultMessageData(), Json);
    }
}
