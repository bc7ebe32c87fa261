/*
 * Reports the release version as the highest parsable of three sources: the app's version string,
 * the informational version with build metadata cut off, and the three-part assembly version.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;

namespace POS.Hybrid.Services;

/// <summary>Highest-version selection across the app, informational and assembly versions.</summary>
internal static class HybridReleaseVersion
{
    public static string Current => ReadHighest(
        AppInfo.Current.VersionString,
        Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion?.Split('+')[0],
        Assembly.GetExecutingAssembly().GetName().Version?.ToString(3));

    /// <summary>
    /// Each candidate is cut at its first '-' or '+' and parsed, and unparsable or null ones drop
    /// out. For example, '2.1.0-beta' and '2.0.5' yield '2.1.0', and if none parse the result is
    /// '1.0.0'.
    /// </summary>
    private static string ReadHighest(params string[] candidates)
        => candidates
            .Select(value => new { Text = Clean(value), Version = Parse(value) })
            .Where(item => item.Version is not null)
            .OrderByDescending(item => item.Version)
            .FirstOrDefault()?.Text
           ?? "1.0.0";

    private static string Clean(string? value) => (value ?? string.Empty).Split('-', '+')[0].Trim();
    private static Version? Parse(string? value) => Version.TryParse(Clean(value), out var parsed) ? parsed : null;
}
