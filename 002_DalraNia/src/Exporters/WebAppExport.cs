namespace DalraNia.Exporters
{
	/// <summary>
	/// The web options of an HTML export, set from the export dialog: images written into the page
	/// as base64 instead of files, an offline cache manifest, and the web-app page settings.
	/// </summary>
	internal class WebAppExport
	{
		public bool AllowEmbeddedImages { get; set; }

		public bool AllowCacheOffline { get; set; }

		public bool AllowWebApp { get; set; }
	}
}
