// Stand-in for the carrier's web service: an ASP.NET Core minimal API on loopback. Its data (users,
// and what later calls need) is in data.json beside it; sessions are kept in memory. Every answer is
// {"Result":{"Level":n,"Message":s,"CustomData":x},"ToolResult":y}; level 0 is success, and a
// token that is neither empty nor "0" and is not a live session gets SessionExpiredLevel.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Carrier
{
    public class User
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class Data
    {
        public string SignInSecret { get; set; }
        public int SessionMinutes { get; set; }
        public User[] Users { get; set; }
        public JsonArray Shipments { get; set; }
        public ServiceCenter[] ServiceCenters { get; set; }
        public ZipCode[] ZipCodes { get; set; }
        public RateTariff RateQuote { get; set; }
        public JsonArray Countries { get; set; }
        public PickupRules Pickup { get; set; }
    }

    public record Mail(string Recipient, string Subject, string Body);

    /// <summary>The service's state: its data and the live sessions.</summary>
    public class CarrierState
    {
        public CarrierState(Data data) { Data = data; }

        public Data Data { get; }

        public ConcurrentDictionary<string, (User User, DateTime LastSeen)> Sessions { get; } = new();

        /// <summary>The mail the service has sent, oldest first.</summary>
        public ConcurrentQueue<Mail> Mail { get; } = new();

        public void Send(string recipient, string subject, string body)
        {
            Mail.Enqueue(new Mail(recipient, subject, body));
            Console.WriteLine($"[mail] to {recipient}: {subject}\n{body}");
        }

        public static bool IsEmail(string address) => Regex.IsMatch(address ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public bool IsLive(string token)
        {
            if (!Sessions.TryGetValue(token, out var session))
                return false;
            if (DateTime.UtcNow - session.LastSeen > TimeSpan.FromMinutes(Data.SessionMinutes))
            {
                Sessions.TryRemove(token, out _);
                return false;
            }
            Sessions[token] = (session.User, DateTime.UtcNow);
            return true;
        }
    }

    public static class ServiceHost
    {
        public const int SessionExpiredLevel = 401;

        public static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = null };

        public static IResult Answer(int level, string message = null, object customData = null, object toolResult = null) =>
            Results.Json(new { Result = new { Level = level, Message = message, CustomData = customData }, ToolResult = toolResult }, Json);

        public static string Token(HttpRequest request) => request.Headers["Token"].ToString();

        /// <summary>Builds the service with the data file beside it (or the one given).</summary>
        public static WebApplication Build(string[] args, string dataFile = null)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")), Json);
            builder.Services.AddSingleton(new CarrierState(data));
            var app = builder.Build();
            var state = app.Services.GetRequiredService<CarrierState>();

            app.Use(async (context, next) =>
            {
                var token = Token(context.Request);
                if (token != "" && token != "0" && !state.IsLive(token))
                    await Answer(SessionExpiredLevel, "Your session has expired. Please sign in again.").ExecuteAsync(context);
                else
                    await next();
            });

            MapAccount(app, state);
            Tracing.Map(app, state);
            ServicePoints.Map(app, state);
            RateQuotes.Map(app, state);
            Pickups.Map(app, state);
            return app;
        }

        static void MapAccount(WebApplication app, CarrierState state)
        {
            app.MapPost("/Service/Account.svc/Auth/", (HttpRequest request) =>
            {
                string json;
                try { json = SignInPayload.Decrypt(request.Form["payload"], state.Data.SignInSecret); }
                catch (Exception) { return Answer(1, "The sign-in request could not be read."); }
                var login = JsonSerializer.Deserialize<User>(json, Json);
                var user = state.Data.Users.FirstOrDefault(u => string.Equals(u.UserName, login.UserName, StringComparison.OrdinalIgnoreCase) && u.Password == login.Password);
                if (user == null)
                    return Answer(1, "Invalid username or password.");
                var token = Guid.NewGuid().ToString("N");
                state.Sessions[token] = (user, DateTime.UtcNow);
                return Answer(0, null, token, "ASP.NET_SessionId=" + Guid.NewGuid().ToString("N").Substring(0, 24));
            });

            app.MapPost("/Service/Account.svc/SignOut/", (HttpRequest request) =>
                state.Sessions.TryRemove(Token(request), out _) ? Answer(0) : Answer(1, "No session to sign out of."));

            app.MapGet("/Service/Account.svc/Session/", (HttpRequest request) =>
                state.IsLive(Token(request)) ? Answer(0) : Answer(1, "No session."));
        }
    }

    /// <summary>
    /// Reads the app's sign-in payload: base64 of cryptSalt(8) | authSalt(8) | IV(16) | AES-256-CBC
    /// cipher text | HMAC-SHA256 tag(32) over all before it, both keys PBKDF2 (10000 rounds) of the
    /// shared secret.
    /// </summary>
    public static class SignInPayload
    {
        public static string Decrypt(string payload, string secret)
        {
            var bytes = Convert.FromBase64String(payload);
            var cryptSalt = bytes[..8];
            var authSalt = bytes[8..16];
            var authKey = Rfc2898DeriveBytes.Pbkdf2(secret, authSalt, 10000, HashAlgorithmName.SHA1, 32);
            var tag = HMACSHA256.HashData(authKey, bytes[..^32]);
            if (!CryptographicOperations.FixedTimeEquals(tag, bytes[^32..]))
                throw new CryptographicException("the payload's tag does not match");
            using var aes = Aes.Create();
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(secret, cryptSalt, 10000, HashAlgorithmName.SHA1, 32);
            return Encoding.UTF8.GetString(aes.DecryptCbc(bytes[32..^32], bytes[16..32]));
        }
    }
}
