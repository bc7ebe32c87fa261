/*
 * Holds the status text and size flag for a badge whose markup renders the jobsheet status.
 */
using Microsoft.AspNetCore.Components;
using POS.Shared.Helpers;
namespace POS.Shared.Components.Shared;

public partial class JobsheetStatusBadge : ComponentBase
{
 [Parameter][EditorRequired] public string Status { get; set; } = string.Empty;
 [Parameter] public bool Large { get; set; }
}
