/*
 * Classifies the running device by its MAUI idiom and maps that to a CSS root class and a
 * workspace caption; any idiom other than phone or tablet gets the desktop values.
 */
using Microsoft.Maui.Devices;

namespace POS.Hybrid.Services
{
	public sealed class AppDeviceProfile
	{
		public DeviceIdiom Idiom => DeviceInfo.Current.Idiom;

		public bool IsPhone => Idiom == DeviceIdiom.Phone;

		public bool IsTablet => Idiom == DeviceIdiom.Tablet;

		public bool IsDesktopLike => Idiom == DeviceIdiom.Desktop || Idiom == DeviceIdiom.TV || Idiom == DeviceIdiom.Unknown;

		/// <summary>
		/// Desktop, TV and Unknown idioms all fall to the last branch, so all three get the desktop
		/// class.
		/// </summary>
		public string RootClass => IsPhone ? "device-phone" : (IsTablet ? "device-tablet" : "device-desktop");

		public string WorkspaceLabel => IsPhone ? "Mobile workspace" : (IsTablet ? "Tablet workspace" : "Windows workspace");
	}

	internal static class HybridApiDefaults
	{
		public static bool IsLocalPreview
		{
			get
			{
				return false;
			}
		}

		public static string CloudBaseUrl => "https://api.galdano.com/";
	}
}
