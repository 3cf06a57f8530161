namespace DraveVo.UI.Wpf.Controls
{
	/// <summary>
	/// What the user writes about the error; sent as the report's "details" part.
	/// </summary>
	internal class ErrorReportDetails
	{
		public string Description { get; set; }
	}
}
