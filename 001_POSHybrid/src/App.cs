namespace POS.Hybrid;

/// <summary>The MAUI application: one window holding the Blazor page.</summary>
public class App : Application
{
    protected override Window CreateWindow(IActivationState? activationState) => new(new MainPage());
}
