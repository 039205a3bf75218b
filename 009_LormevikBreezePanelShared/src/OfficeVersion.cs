using System;
using System.Linq;
using Microsoft.Win32;

namespace Lormevik.BreezePanel.Shared
{
	public static class OfficeVersion
	{
		/// <summary>
		/// Returns a Description of the Version from a Specified Office Component
		/// </summary>
		public static string GetOfficeApplicationVersion(OfficeComponent component)
		{
			string ofcVersion = string.Empty;
			string ofcPath = GetComponentPath(component);
			// A registry path pointing at a deleted file also gives an empty result.
			if (System.IO.File.Exists(ofcPath))
			{
				// Any failure to read version info yields an empty string rather than an
				// exception.
				try
				{
					System.Diagnostics.FileVersionInfo compInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(ofcPath);
					// Gives the enum name and file version, for example "Excel 16.0.1234.1000".
					ofcVersion = string.Format("{0} {1}", component, compInfo.FileVersion);
				}
				catch
				{

				}
			}
			return ofcVersion;
		}
		/// <summary>
		/// Returns the Path to an Office Component
		/// by querying the registry
		/// </summary>
		private static string GetComponentPath(OfficeComponent component)
		{
			string strPath = string.Empty;
			string strFile = string.Empty;

			// Any other enum value leaves the file name empty, so the lookup targets the App Paths
			// key itself.
			switch (component)
			{
				case OfficeComponent.Word:
					strFile = "winword.exe";
					break;
				case OfficeComponent.Excel:
					strFile = "excel.exe";
					break;
				case OfficeComponent.PowerPoint:
					strFile = "powerpnt.exe";
					break;
			}

			RegistryKey HKSoftware = Registry.CurrentUser;

			try
			{
				// App Paths stores the executable's full path as the key's default value, read
				// with an empty value name. A missing key leaves the path empty, which sends the
				// lookup on to the machine hive.
				HKSoftware = HKSoftware.OpenSubKey(string.Format(@"Software\Microsoft\Windows\CurrentVersion\App Paths\{0}", strFile), false);
				if (HKSoftware != null)
					strPath = HKSoftware.GetValue(string.Empty).ToString();
			}
			catch
			{

			}
			// Reached even when the current-user lookup succeeded, so the opened current-user
			// subkey is closed before the machine hive is taken.
			if (HKSoftware != null)
			{
				HKSoftware.Close();
			}
			HKSoftware = Registry.LocalMachine;
			if (string.IsNullOrEmpty(strPath))
			{
				try
				{
					HKSoftware = HKSoftware.OpenSubKey(string.Format(@"Software\Microsoft\Windows\CurrentVersion\App Paths\{0}", strFile), false);
					if (HKSoftware != null)
						strPath = HKSoftware.GetValue(string.Empty).ToString();
				}
				catch
				{

				}
			}
			if (HKSoftware != null)
			{
				HKSoftware.Close();
			}
			return strPath;
		}

		#region Enums
		public enum OfficeComponent
		{
			Word,
			Excel,
			PowerPoint
		}
		#endregion

	}
}
