using System.Collections.Generic;

namespace dalvadex.Objects.ServicePoints
{
	public class ServicePoint
	{
		public string City { get; set; }
		public string State { get; set; }
		public string ZipCode { get; set; }
		public string CountryCode { get; set; }
	}

	public class RouteValidationResult
	{
		public bool IsValidRoute { get; set; }
		public List<string> Messages { get; set; } = new List<string>();
	}

	/// <summary>
	/// A service level offered for a route (GSDS, GSDSAM, GSDSHW).
	/// </summary>
	public class ServiceLevel
	{
		public string Code { get; set; }
	}
}
