namespace POS.Hybrid.WinUI;

// What WinUI's XAML tooling generates for App.xaml: the program's entry point.
public static class Program
{
    [STAThread]
    public static void Main() => Microsoft.UI.Xaml.Application.Start(_ => new App());
}
