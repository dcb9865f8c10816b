using System.Text.RegularExpressions;

namespace dalvadex.Validation
{
	public static class PostalCodes
	{
		/// <summary>
		/// US ZIP (12345) or ZIP+4 (12345-6789).
		/// </summary>
		public static bool IsValidDomesticZipCode(string zipCode)
		{
			return zipCode != null && Regex.IsMatch(zipCode.Trim(), @"^\d{5}(-\d{4})?$");
		}

		/// <summary>
		/// Canadian postal code (A1A 1A1, with or without the space, either case); D, F, I, O, Q
		/// and U are never used, nor W and Z as the first letter.
		/// </summary>
		public static bool IsValidCanadianZipCode(string zipCode)
		{
			return zipCode != null && Regex.IsMatch(zipCode.Trim(), @"^[ABCEGHJ-NPRSTVXY]\d[ABCEGHJ-NPRSTV-Z] ?\d[ABCEGHJ-NPRSTV-Z]\d$", RegexOptions.IgnoreCase);
		}
	}
}
