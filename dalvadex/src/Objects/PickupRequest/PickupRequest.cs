/*
 * Describes a pickup request as plain settable properties: the shipper and requestor parties, load
 * details that each name their destination, weight, handling units and service level, the pickup
 * date with ready and close times, and coded constraints. Each coded type pairs a numeric Id with
 * an enum Code, and all of them except HandlingUnitType also carry a Description.
 */
using System.Collections.Generic;
using dalvadex.Objects.Enums;

namespace dalvadex.Objects.PickupRequest
{
	public class PickupRequest
	{
		public Party Shipper { get; set; }
		public Party Requestor { get; set; }
		public RequestorType RequestorType { get; set; }
		/// <summary>
		/// This array, Constraints and a detail's LoadAttributeTypes list have no initializer, so
		/// each is null until it is assigned.
		/// </summary>
		public LoadDetail[] LoadDetails { get; set; }
		/// <summary>
		/// The date and the two times are plain strings, and nothing here checks or parses their
		/// format.
		/// </summary>
		public string PickupDate { get; set; }
		public string ReadyTime { get; set; }
		public string CloseTime { get; set; }
		public Constraint[] Constraints { get; set; }
		public string Comment { get; set; }
		public int VersionNumber { get; set; }
	}

	public class Party
	{
		public string CompanyName { get; set; }
		public string ContactName { get; set; }
		public string AddressLine1 { get; set; }
		public string AddressLine2 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string PostalCode { get; set; }
		public string Country { get; set; }
		public string PhoneNumber { get; set; }
		public string PhoneExtension { get; set; }
		public string ContactEmail { get; set; }
		public string CustomerAccountCode { get; set; }
	}

	public class LoadDetail
	{
		public LoadDestination LoadDestination { get; set; }
		/// <summary>
		/// Weight and HandlingUnits are whole numbers, unlike the float weights of the rate quote
		/// objects.
		/// </summary>
		public int Weight { get; set; }
		public int HandlingUnits { get; set; }
		public HandlingUnitType HandlingUnitType { get; set; }
		public List<LoadAttributeType> LoadAttributeTypes { get; set; }
		public ServiceLevel ServiceLevel { get; set; }
	}

	public class LoadDestination
	{
		public string PostalCode { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Country { get; set; }
	}

	public class HandlingUnitType
	{
		public int Id { get; set; }
		public HandlingUnitTypeEnum Code { get; set; }
	}

	public class LoadAttributeType
	{
		public int Id { get; set; }
		public LoadAttributeTypeEnum Code { get; set; }
		public string Description { get; set; }
	}

	public class RequestorType
	{
		public int Id { get; set; }
		public RequestorTypeEnum Code { get; set; }
		public string Description { get; set; }
	}

	public class Constraint
	{
		public int Id { get; set; }
		public ConstraintEnum Code { get; set; }
		public string Description { get; set; }
	}

	public class ServiceLevel
	{
		public int Id { get; set; }
		public ServiceLevelEnum Code { get; set; }
		public string Description { get; set; }
	}
}
