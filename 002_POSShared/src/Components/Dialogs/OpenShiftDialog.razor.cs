/*
 * A MudBlazor dialog that collects the opening cash, notes and an optional other staff member for
 * opening a shift, then closes with an OpenShiftDialogResult. Opening cash starts from
 * SuggestedOpeningCash and can be replaced by the total returned from a DenominationCounterDialog.
 * That dialog's summary is kept aside and appended to the notes only when Open confirms. The staff
 * picker offers only active staff other than the current user, limited to the outlet, and searches
 * them by name, role, phone or email.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using POS.Shared.Dtos;
using POS.Shared.Models;
using POS.Shared.Services;

namespace POS.Shared.Components.Dialogs;

public partial class OpenShiftDialog
{
    [CascadingParameter] private IMudDialogInstance? MudDialog { get; set; }
    [Inject] private IAppShellProfile AppShellProfile { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Parameter]
    public int OutletId { get; set; }
    [Parameter]
    public string OutletName { get; set; } = "Outlet";
    [Parameter]
    public decimal SuggestedOpeningCash { get; set; }
    [Parameter]
    public bool CanEditOpeningCash { get; set; }
    [Parameter]
    public bool CanOpenForStaff { get; set; }
    [Parameter]
    public int? CurrentStaffUserId { get; set; }
    [Parameter]
    public string CurrentUserDisplayName { get; set; } = string.Empty;
    [Parameter]
    public List<StaffUserDto> StaffUsers { get; set; } = [];
    private decimal OpeningCash { get; set; }
    private string Notes { get; set; } = string.Empty;
    private string _denominationSummary = string.Empty;
    private StaffUserDto? OpenForStaffUser { get; set; }

    /// <summary>
    /// An OutletId of zero or below turns off the outlet filter, so every active non-current staff
    /// member qualifies; results sort by role, then name.
    /// </summary>
    private IEnumerable<StaffUserDto> EligibleStaffUsers =>
        StaffUsers
            .Where(staff => staff.IsActive && !IsCurrentStaffUser(staff) && (OutletId <= 0 || staff.OutletIds.Contains(OutletId)))
            .OrderBy(staff => staff.RoleName)
            .ThenBy(staff => staff.FullName);

    private bool IsCurrentStaffUser(StaffUserDto staff)
    {
        // A name match still excludes a staff member even when their id differs from
        // CurrentStaffUserId, because the name check runs whenever the id check fails.
        if (CurrentStaffUserId is { } currentStaffId && staff.Id == currentStaffId)
            return true;

        return !string.IsNullOrWhiteSpace(CurrentUserDisplayName)
            && string.Equals(staff.FullName.Trim(), CurrentUserDisplayName.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    protected override void OnInitialized()
    {
        // Copied only once at initialization, so later changes to SuggestedOpeningCash do not
        // reset what the user entered.
        OpeningCash = SuggestedOpeningCash;
    }

    private void Open()
    {
        var notes = Notes;
        // With notes "Late start", the result is "Late start", a newline, then the denominations
        // line; with blank notes, only the denominations line is sent.
        if (!string.IsNullOrWhiteSpace(_denominationSummary))
        {
            notes = string.IsNullOrWhiteSpace(notes)
                ? $"Opening denominations: {_denominationSummary}"
                : $"{notes}{Environment.NewLine}Opening denominations: {_denominationSummary}";
        }

        // OpenForStaffUserId is null when no staff member was picked.
        MudDialog!.Close(DialogResult.Ok(new OpenShiftDialogResult(
            OpeningCash,
            notes,
            OpenForStaffUser?.Id)));
    }

    private async Task OpenDenominationsAsync()
    {
        var parameters = new DialogParameters<DenominationCounterDialog>
        {
            { dialog => dialog.Title, "Opening Cash Denominations" }
        };
        var options = new DialogOptions { MaxWidth = MaxWidth.ExtraExtraLarge, FullWidth = true };
        var dialog = await DialogService.ShowAsync<DenominationCounterDialog>("Add Denominations", parameters, options);
        var result = await dialog.Result;

        // A cancelled or null result leaves the current opening cash and summary unchanged.
        if (result == null || result.Canceled)
            return;

        if (result.Data is DenominationCounterDialog.DenominationResult denominationResult)
        {
            // The counted total overwrites any amount typed by hand, and the summary replaces any
            // earlier count.
            OpeningCash = denominationResult.Total;
            _denominationSummary = denominationResult.Summary;
        }
    }

    private void Cancel() => MudDialog!.Cancel();

    private void HandleKeyDown(KeyboardEventArgs args)
    {
        // Enter confirms immediately with the current values, the same as the Open action.
        if (args.Key == "Enter")
            Open();
    }

    private Task<IEnumerable<StaffUserDto>> SearchEligibleStaffAsync(string value, CancellationToken cancellationToken)
    {
        IEnumerable<StaffUserDto> source = EligibleStaffUsers;
        // A blank query returns every eligible staff member; otherwise any case-insensitive
        // substring match in name, role, phone or email keeps the entry.
        if (!string.IsNullOrWhiteSpace(value))
        {
            source = source.Where(item =>
                item.FullName.Contains(value, StringComparison.OrdinalIgnoreCase)
                || item.RoleName.Contains(value, StringComparison.OrdinalIgnoreCase)
                || item.PhoneNumber.Contains(value, StringComparison.OrdinalIgnoreCase)
                || item.Email.Contains(value, StringComparison.OrdinalIgnoreCase));
        }

        return Task.FromResult(source);
    }

    private static string FormatStaffOpenLabel(StaffUserDto? staff)
        => staff is null ? string.Empty : $"{staff.FullName} | {staff.RoleName} | {FormatMobile(staff)}";

    private static string FormatStaffContact(StaffUserDto staff)
        => $"{staff.RoleName} | {FormatMobile(staff)}";

    /// <summary>
    /// A blank phone number is shown as "No mobile" in both labels above.
    /// </summary>
    private static string FormatMobile(StaffUserDto staff)
        => string.IsNullOrWhiteSpace(staff.PhoneNumber) ? "No mobile" : staff.PhoneNumber;

    public sealed record OpenShiftDialogResult(decimal OpeningCash, string Notes, int? OpenForStaffUserId);
}
