// Stand-in for the carrier's web service: zip codes, their cities and service centers, and route
// validation, ServicePoints.svc (cities, ValidateRoute).
using System;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Carrier
{
    public class City
    {
        public string Name { get; set; }
        public string State { get; set; }
    }

    public class ZipCode
    {
        public string Zip { get; set; }
        public string Country { get; set; }
        /// <summary>The service center that serves the zip; none where the carrier does not go.</summary>
        public string ServiceCenter { get; set; }
        public City[] Cities { get; set; }
    }

    public class ServiceCenter
    {
        public string Code { get; set; }
        public string Location { get; set; }
        public string Phone { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string ZipCode { get; set; }
        /// <summary>Regions further apart take longer and cost more.</summary>
        public int Region { get; set; }
    }

    public class Point
    {
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string CountryCode { get; set; }
    }

    public static class ServicePoints
    {
        /// <summary>Postal codes are compared upper case without spaces; ZIP+4 by its first five digits.</summary>
        public static string Normalize(string zip)
        {
            zip = (zip ?? "").Replace(" ", "").ToUpperInvariant();
            return zip.Length == 10 && zip[5] == '-' ? zip.Substring(0, 5) : zip;
        }

        public static ZipCode Find(CarrierState state, string zip) =>
            state.Data.ZipCodes.FirstOrDefault(z => z.Zip == Normalize(zip));

        public static ServiceCenter CenterOf(CarrierState state, ZipCode zip) =>
            state.Data.ServiceCenters.FirstOrDefault(c => c.Code == zip?.ServiceCenter);

        /// <summary>Why the carrier cannot serve the point, or null when it can.</summary>
        public static string Refusal(CarrierState state, Point point)
        {
            var zip = Find(state, point.ZipCode);
            if (zip == null || !zip.Cities.Any(c => c.Name.Equals(point.City, StringComparison.OrdinalIgnoreCase)))
                return $"{point.City}, {point.State} {point.ZipCode} is not a known city and zip code.";
            if (CenterOf(state, zip) == null)
                return $"We do not currently service {point.City}, {point.State} {point.ZipCode}.";
            return null;
        }

        public static void Map(WebApplication app, CarrierState state)
        {
            app.MapGet("/Service/ServicePoints.svc/cities/", (string zipCode, string country) =>
                ServiceHost.Answer(0, null, null, state.Data.ZipCodes
                    .Where(z => z.Country == country && (z.Zip == Normalize(zipCode) || string.IsNullOrEmpty(zipCode) && z.Zip == ""))
                    .SelectMany(z => z.Cities.Select(c => new Point { City = c.Name, State = c.State, ZipCode = z.Zip, CountryCode = z.Country }))
                    .ToArray()));

            app.MapPost("/Service/ServicePoints.svc/ValidateRoute/", (HttpRequest request) =>
            {
                var origin = JsonSerializer.Deserialize<Point>(request.Form["origin"].ToString(), ServiceHost.Json);
                var destinations = JsonSerializer.Deserialize<Point[]>(request.Form["destinations"].ToString(), ServiceHost.Json);
                var messages = new[] { origin }.Concat(destinations).Select(p => Refusal(state, p)).Where(m => m != null).ToList();
                return ServiceHost.Answer(0, null, null, new { IsValidRoute = messages.Count == 0, Messages = messages });
            });
        }
    }
}
