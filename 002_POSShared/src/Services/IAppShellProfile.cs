/*
 * Describes how the app shell presents itself on a device class through routes, labels, product
 * identity and form-factor flags; IsTest defaults to false, so implementers may omit it.
 */
using Microsoft.AspNetCore.Components;

namespace POS.Shared.Services;

public interface IAppShellProfile
{
    string AppCode { get; }
    string ShellClass { get; }
    string DefaultAuthenticatedRoute { get; }
    bool IsPhone { get; }
    bool IsTablet { get; }
    bool IsDesktopLike { get; }
    string WorkspaceLabel { get; }
    string NavigationHint { get; }
    bool SupportsOutletHub { get; }
    string ProductName { get; }
    string ProductVersion { get; }
    string PlatformLabel { get; }
    bool IsTest => false;
}
