/*
 * Supplies fixed identity strings for the Windows POS build and combines them with the device
 * profile into an implementation of the shared IAppShellProfile. The identity values are constants
 * except PlatformLabel, which checks the current platform. The shell profile keeps no values of
 * its own: most members forward to the two injected objects and are re-read on each access.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using POS.Shared.Services;

namespace POS.Hybrid.Services
{
	public sealed class HybridAppIdentity
	{
		public string AppCode => "WINDOWS_POS";

		public string ProductName => "GaldaNo Offline";

		public string PlatformLabel => DeviceInfo.Current.Platform == DevicePlatform.WinUI ? "Windows offline POS" : "GaldaNo app";

		public string ShellClass => "app-windows-pos";

		public string DefaultAuthenticatedRoute => "/dashboard";

		public string HttpProductToken => "GaldaNo-WindowsPOS";
	}

	public sealed class HybridAppShellProfile : IAppShellProfile
	{
		private readonly AppDeviceProfile deviceProfile;

		private readonly HybridAppIdentity appIdentity;

		/// <summary>
		/// Both dependencies are only stored, with no null checks, so device-dependent members
		/// follow DeviceInfo at the moment they are read.
		/// </summary>
		public HybridAppShellProfile(AppDeviceProfile deviceProfile, HybridAppIdentity appIdentity)
		{
			this.deviceProfile = deviceProfile;
			this.appIdentity = appIdentity;
		}

		public string AppCode => appIdentity.AppCode;

		public string ShellClass => appIdentity.ShellClass;

		public string DefaultAuthenticatedRoute => appIdentity.DefaultAuthenticatedRoute;

		public bool IsPhone => deviceProfile.IsPhone;

		public bool IsTablet => deviceProfile.IsTablet;

		public bool IsDesktopLike => deviceProfile.IsDesktopLike;

		public string WorkspaceLabel => deviceProfile.WorkspaceLabel;

		/// <summary>
		/// Uses the same phone, tablet, else split as AppDeviceProfile, so desktop, TV and unknown
		/// idioms all get "Desktop app".
		/// </summary>
		public string NavigationHint => IsPhone ? "Touch workspace" : (IsTablet ? "Counter tablet" : "Desktop app");

		public bool SupportsOutletHub => true;

		public string ProductName => appIdentity.ProductName;

		public string ProductVersion
		{
			get
			{
				// A null, empty or whitespace-only version string falls back to "1.0".
				if (!string.IsNullOrWhiteSpace(AppInfo.Current.VersionString))
				{
					return AppInfo.Current.VersionString;
				}

				return "1.0";
			}
		}

		public string PlatformLabel => appIdentity.PlatformLabel;
	}
}
