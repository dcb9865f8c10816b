/*
 * A country entry as GetCountriesFromSVC deserializes it, with its postal code length, mask and
 * validation flags.
 */
namespace dalvadex.Objects.Shared
{
	public class Country
	{
		public string CountryName { get; set; }
		public string ISO2 { get; set; }
		public string ISO3 { get; set; }
		public bool ValidateUsingZip { get; set; }
		public int ZipLength { get; set; }
		public string ZipMask { get; set; }
		public bool UseServicePointsDomestic { get; set; }
	}
}
