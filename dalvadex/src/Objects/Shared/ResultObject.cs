namespace dalvadex.Objects.Shared
{
	/// <summary>
	/// The envelope of every answer of the web service.
	/// </summary>
	public class ResultObject
	{
		public Result Result { get; set; }
		public object ToolResult { get; set; }
	}

	/// <summary>
	/// Level 0 is success; CustomData carries an id or token.
	/// </summary>
	public class Result
	{
		public int Level { get; set; }
		public string Message { get; set; }
		public object CustomData { get; set; }
	}
}
