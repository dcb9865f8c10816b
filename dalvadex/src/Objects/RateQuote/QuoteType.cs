namespace dalvadex.Objects.RateQuote {
	/// <summary>
	/// An enumeration of the valid quote types that can be run.
	/// </summary>
	public enum QuoteType {
		/// <summary>
		/// The default value 0 is AlaskaHawaii, not Domestic.
		/// </summary>
		AlaskaHawaii,
		Domestic,
		International
	}
}
