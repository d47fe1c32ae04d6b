using Microsoft.Win32;

/// <summary>
/// An installed product, found by its display name among the uninstall entries of the registry.
/// </summary>
internal sealed class ProductLookup
{
	/// <summary>
	/// Display name of the console application.
	/// </summary>
	public const string MIVOLIX_PRINTER_NAME = "TSE Console Application";

	private const string UNINSTALL_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

	private string displayVersion;

	/// <summary>
	/// The installed product whose DisplayName equals name, or null when there is none.
	/// </summary>
	public static ProductLookup FindByDisplayName(string name)
	{
		using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(UNINSTALL_KEY))
		{
			if (uninstall == null)
			{
				return null;
			}
			foreach (string entryName in uninstall.GetSubKeyNames())
			{
				using (RegistryKey entry = uninstall.OpenSubKey(entryName))
				{
					if (entry != null && name.Equals(entry.GetValue("DisplayName")))
					{
						ProductLookup product = new ProductLookup();
						product.displayVersion = entry.GetValue("DisplayVersion") as string;
						return product;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The product's DisplayVersion.
	/// </summary>
	public string GetDisplayVersion()
	{
		return displayVersion;
	}
}
