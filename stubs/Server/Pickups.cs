// Stand-in for the carrier's web service: pickup requests, ServicePoints.svc/Countries and
// PickupRequest.svc (ServiceLevels, Request, Email). The guaranteed levels offered depend on how
// many regions apart the service centers are; a request is refused (level 100) on a day without
// pickups, for freezable goods on a day they are not picked up, or over the weight limit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Carrier
{
    public class GuaranteedLevel
    {
        public string Code { get; set; }
        public int MaxRegions { get; set; }
    }

    public class PickupRules
    {
        public string[] Origins { get; set; }
        public Dictionary<string, string[]> Destinations { get; set; }
        public GuaranteedLevel[] GuaranteedLevels { get; set; }
        public string[] NoPickupDays { get; set; }
        public string[] NoFreezableDays { get; set; }
        public decimal MaxWeight { get; set; }
    }

    public static class Pickups
    {
        static readonly ConcurrentDictionary<string, JsonObject> requests = new();
        static int lastId = 700100;

        static JsonNode Country(CarrierState state, string iso3) =>
            state.Data.Countries.FirstOrDefault(c => c["ISO3"].GetValue<string>() == iso3)?.DeepClone();

        /// <summary>Why the request cannot be picked up, or null.</summary>
        static string Refusal(PickupRules rules, IFormCollection form)
        {
            var date = DateTime.ParseExact(form["pickupDate"], "MM/dd/yyyy", CultureInfo.InvariantCulture);
            var day = date.DayOfWeek.ToString();
            if (rules.NoPickupDays.Contains(day))
                return $"We do not pick up on {day}s; please choose another date.";
            var details = JsonNode.Parse(form["LoadDetails"].ToString()).AsArray();
            bool freezable = details.Any(d => d["LoadAttributeTypes"]?.AsArray().Any(a => a["Description"]?.GetValue<string>() == "Freezable") == true);
            if (freezable && rules.NoFreezableDays.Contains(day))
                return $"Freezable goods are not picked up on {day}s.";
            if (details.Any(d => d["Weight"].GetValue<decimal>() > rules.MaxWeight))
                return $"A destination over {rules.MaxWeight:N0} lbs needs a volume pickup; please call us.";
            return null;
        }

        public static void Map(WebApplication app, CarrierState state)
        {
            var rules = state.Data.Pickup;

            app.MapGet("/Service/ServicePoints.svc/Countries/", (string type, string origin) =>
            {
                var codes = type == "ORIGIN" ? rules.Origins
                    : rules.Destinations.GetValueOrDefault(string.IsNullOrEmpty(origin) ? "USA" : origin, new string[0]);
                return ServiceHost.Answer(0, null, null, new JsonArray(codes.Select(c => Country(state, c)).ToArray()));
            });

            app.MapPost("/Service/PickupRequest.svc/ServiceLevels/", (HttpRequest request) =>
            {
                var origin = JsonSerializer.Deserialize<Point>(request.Form["origin"].ToString(), ServiceHost.Json);
                var destinations = JsonSerializer.Deserialize<Point[]>(request.Form["destinations"].ToString(), ServiceHost.Json);
                var centers = new[] { origin }.Concat(destinations).Select(p => ServicePoints.CenterOf(state, ServicePoints.Find(state, p.ZipCode))).ToArray();
                if (centers.Any(c => c == null))
                    return ServiceHost.Answer(0, null, null, new object[0]);
                int regions = centers.Skip(1).Max(c => Math.Abs(c.Region - centers[0].Region));
                return ServiceHost.Answer(0, null, null, rules.GuaranteedLevels.Where(l => regions <= l.MaxRegions).Select(l => new { l.Code }).ToArray());
            });

            app.MapPost("/Service/PickupRequest.svc/Request/", (HttpRequest request) =>
            {
                var form = request.Form;
                var refusal = Refusal(rules, form);
                if (refusal != null)
                    return ServiceHost.Answer(100, refusal);
                var id = "PUR" + System.Threading.Interlocked.Increment(ref lastId);
                requests[id] = new JsonObject(form.Select(f => KeyValuePair.Create(f.Key, (JsonNode)f.Value.ToString())));
                return ServiceHost.Answer(0, null, id);
            });

            app.MapPost("/Service/PickupRequest.svc/Email/", (HttpRequest request) =>
            {
                var form = request.Form;
                string recipient = form["recipient"];
                if (!CarrierState.IsEmail(recipient))
                    return ServiceHost.Answer(1, "The email address is not valid.");
                if (!requests.TryGetValue(form["purID"].ToString(), out var pickup))
                    return ServiceHost.Answer(1, "No such pickup request.");
                var shipper = JsonNode.Parse(pickup["Shipper"].GetValue<string>());
                state.Send(recipient, string.IsNullOrEmpty(form["subject"]) ? "Pickup request" : form["subject"].ToString(),
                    ($"{form["message"]}\nPickup request {form["purID"]} for {shipper["CompanyName"]}, {shipper["City"]}, {shipper["State"]} " +
                     $"on {pickup["pickupDate"]} between {pickup["readyTime"]} and {pickup["closeTime"]}.").Trim());
                return ServiceHost.Answer(0);
            });
        }
    }
}
