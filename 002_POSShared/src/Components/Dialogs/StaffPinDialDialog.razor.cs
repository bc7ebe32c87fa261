/*
 * Keeps a PIN as a digit string of at most eight digits, built up by AddDigit and trimmed by
 * Backspace and Clear, then returns it through the MudBlazor dialog as an Ok result or cancels.
 * The incoming Pin is filtered to digits once at initialization, and pressing Enter saves only
 * once four digits are present.
 */
using System.Linq;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
namespace POS.Shared.Components.Dialogs;

public partial class StaffPinDialDialog: Microsoft.AspNetCore.Components.ComponentBase
{
    [Microsoft.AspNetCore.Components.CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = default!;
    [Microsoft.AspNetCore.Components.Parameter]
    public string Pin { get; set; } = string.Empty;
    private readonly string[] _digits =
    [
        "1", "2", "3",
        "4", "5", "6",
        "7", "8", "9"
    ];
    private string _pin = string.Empty;
    protected override void OnInitialized()
    {
        // Drops non-digits and truncates, e.g. "12a345678x9" becomes "12345678".
        _pin = OnlyDigits(Pin);
    }
    private void AddDigit(string digit)
    {
        // Digits past the eighth are ignored without notice.
        if (_pin.Length < 8)
        {
            _pin += digit;
        }
    }
    private void Backspace()
    {
        if (_pin.Length > 0)
        {
            _pin = _pin[..^1];
        }
    }
    private void Clear()
    {
        _pin = string.Empty;
    }
    private void Save()
    {
        MudDialog.Close(DialogResult.Ok(_pin));
    }
    private void Cancel()
    {
        MudDialog.Cancel();
    }
    private void HandleKeyDown(KeyboardEventArgs args)
    {
        // Save itself checks no length, so the four-digit minimum applies only to this Enter path.
        if (args.Key == "Enter" && _pin.Length >= 4)
        {
            Save();
            return;
        }
        if (args.Key is "Backspace" or "Delete")
        {
            return;
        }
        // Only single-character keys reach this check; named keys such as "Shift" are longer and
        // are skipped.
        if (args.Key.Length == 1 && !char.IsDigit(args.Key[0]))
        {
            _pin = OnlyDigits(_pin);
        }
    }
    private static string OnlyDigits(string value)
    {
        // Filtering before Take keeps the first eight digits, not the first eight characters.
        return new string(value.Where(char.IsDigit).Take(8).ToArray());
    }
}
