/*
 * Prepares the page on first render: loads the user's workspace name and settings access, their
 * active outlets and the "IN" states, then loads the first outlet.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Shared.Components.Pages;

public partial class CustomCakeOrdersPage : ComponentBase
{
    protected override async Task OnInitializedAsync()
    {
        var user = await Auth.GetCurrentUserAsync();
        _clientName = user?.ClientName ?? "Client workspace";
        // Owners and super admins always pass; others need the permission, matched
        // case-insensitively. A null user yields false.
        _canSettings = user?.RoleCode == "OWNER" || user?.UserType == "SuperAdmin" || user?.PermissionCodes.Contains("customorders.settings", StringComparer.OrdinalIgnoreCase) == true;
        var outlets = await AdminApi.GetOutletsAsync();
        // With a null user or no matching outlets, the list is empty and _outletId becomes null.
        _outlets = (outlets.Data ?? []).Where(x => x.IsActive && (user?.RoleCode == "OWNER" || user?.UserType == "SuperAdmin" || user?.OutletIds.Contains(x.Id) == true)).ToList();
        _outletId = _outlets.FirstOrDefault()?.Id;
        var states = await AdminApi.GetStatesAsync("IN");
        _staffStates = states.Data ?? [];
        await LoadOutlet();
    }
}
