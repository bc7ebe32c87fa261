using Microsoft.UI.Dispatching;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace POS.Hybrid.WinUI;

/// <summary>
	/// Provides application-specific behavior to supplement the default Application class.
	/// </summary>
	public partial class App : MauiWinUIApplication
	{
		/// <summary>
		/// Initializes the singleton application object.  This is the first line of authored code
		/// executed, and as such is the logical equivalent of main() or WinMain().
		/// </summary>
		public App()
		{
			// Loads the XAML-declared application resources; must run before MAUI starts.
			this.InitializeComponent();
		}

		/// <summary>
		/// Hands startup to the shared MAUI builder, so services and pages are configured there,
		/// not here.
		/// </summary>
		protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();}
