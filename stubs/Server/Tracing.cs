// Stand-in for the carrier's web service: shipment tracing, ShipmentTracing.svc (Trace, Email).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Carrier
{
    public static class Tracing
    {
        /// <summary>The shipment numbers of each trace, by trace id.</summary>
        static readonly ConcurrentDictionary<string, string[]> traces = new();

        static string Text(JsonNode node, string name) => node?[name]?.GetValue<string>() ?? "";

        /// <summary>PRO numbers match without their dashes; other types match a reference number of that type.</summary>
        static bool Matches(JsonNode shipment, string key, string keyType) =>
            keyType == "PRO"
                ? Text(shipment, "ShipmentNumber").Replace("-", "") == key.Replace("-", "")
                : shipment["ReferenceNumbers"].AsArray().Any(r => Text(r, "Type").Equals(keyType, StringComparison.OrdinalIgnoreCase) && Text(r, "Number").Equals(key, StringComparison.OrdinalIgnoreCase));

        public static void Map(WebApplication app, CarrierState state)
        {
            app.MapGet("/Service/ShipmentTracing.svc/Trace/", (string key, string keyType, string myrlc) =>
            {
                keyType = string.IsNullOrEmpty(keyType) ? "PRO" : keyType.ToUpperInvariant();
                bool signedIn = !string.IsNullOrEmpty(myrlc) && state.IsLive(myrlc);
                var found = state.Data.Shipments.Where(s => Matches(s, key ?? "", keyType)).Select(s =>
                {
                    var copy = s.DeepClone();
                    if (!signedIn)
                        copy["Parties"] = new JsonArray();
                    return copy;
                }).ToArray();
                if (found.Length == 0)
                    return ServiceHost.Answer(0, $"No shipment was found for {keyType} {key}.", null, new JsonArray());
                var traceId = Guid.NewGuid().ToString("N").Substring(0, 12);
                traces[traceId] = found.Select(s => Text(s, "ShipmentNumber")).ToArray();
                return ServiceHost.Answer(0, null, traceId, new JsonArray(new JsonArray(found)));
            });

            app.MapPost("/Service/ShipmentTracing.svc/Email/", (HttpRequest request) =>
            {
                var form = request.Form;
                string recipient = form["recipient"];
                if (!CarrierState.IsEmail(recipient))
                    return ServiceHost.Answer(1, "The email address is not valid.");
                var ids = form["traceIDs"].ToString().Trim('[', ']').Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                if (ids.Length == 0 || !ids.All(traces.ContainsKey))
                    return ServiceHost.Answer(1, "No such trace.");
                var numbers = ids.SelectMany(id => traces[id]).ToArray();
                var body = string.Join("\n", numbers.Select(n => state.Data.Shipments.First(s => Text(s, "ShipmentNumber") == n))
                    .Select(s => $"Pro # {Text(s, "ShipmentNumber")}: {Text(s, "ShortStatus")}"));
                state.Send(recipient, string.IsNullOrEmpty(form["subject"]) ? "Shipment tracing" : form["subject"].ToString(), (form["message"] + "\n" + body).Trim());
                return ServiceHost.Answer(0);
            });
        }
    }
}
