using Microsoft.AspNetCore.Components.WebView.Maui;

namespace POS.Hybrid;

// What MAUI's XAML tooling generates from MainPage.xaml: the named field and the tree it declares.
public partial class MainPage
{
    private BlazorWebView blazorWebView;

    private void InitializeComponent()
    {
        blazorWebView = new BlazorWebView { HostPage = "wwwroot/index.html", StartPath = "/login" };
        blazorWebView.BlazorWebViewInitialized += OnBlazorWebViewInitialized;
        blazorWebView.RootComponents.Add(new RootComponent { Selector = "#app", ComponentType = typeof(Components.Routes) });
        var grid = new Grid();
        grid.Children.Add(blazorWebView);
        Content = grid;
    }
}
