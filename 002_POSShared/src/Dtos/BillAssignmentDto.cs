/*
 * Turns a free-text bill assignee into a role, an optional staff name and a combined display
 * string. From takes the assignee text plus an optional role and name. When either is blank, it
 * recovers them from the text and then rebuilds AssignedTo with BuildDisplay, so the display
 * matches the stored parts. Blank input falls back to "Counter Desk".
 */
namespace POS.Shared.Dtos;

public class BillAssignmentDto
{
    public string AssignedTo { get; set; } = "Counter Desk";
    public string AssignedRole { get; set; } = "Counter Desk";
    public int? AssignedStaffUserId { get; set; }
    public string? AssignedStaffName { get; set; }

    /// <summary>
    /// An explicit role that differs from the bracketed role in assignedTo yields no derived name,
    /// because the "(role)" suffix will not match.
    /// </summary>
    public static BillAssignmentDto From(string assignedTo, string? assignedRole = null,
        int? staffUserId = null, string? staffName = null)
    {
        string role = string.IsNullOrWhiteSpace(assignedRole)
            ? ResolveRole(assignedTo)
            : assignedRole.Trim();
        // The role is resolved first because the name is found by stripping that role's suffix.
        // "Waiter1 (Captain)" gives the role "Captain" and the name "Waiter1".
        string? name = string.IsNullOrWhiteSpace(staffName)
            ? ResolveStaffName(assignedTo, role)
            : staffName.Trim();
        return new BillAssignmentDto
        {
            AssignedRole = role,
            AssignedStaffUserId = staffUserId,
            AssignedStaffName = string.IsNullOrWhiteSpace(name) ? null : name,
            AssignedTo = BuildDisplay(role, name)
        };
    }

    /// <summary>
    /// "Name (Role)" when a person is chosen, the role otherwise.
    /// </summary>
    public static string BuildDisplay(string? role, string? staffName)
    {
        string resolvedRole = string.IsNullOrWhiteSpace(role) ? "Counter Desk" : role.Trim();
        return string.IsNullOrWhiteSpace(staffName)
            ? resolvedRole
            : staffName.Trim() + " (" + resolvedRole + ")";
    }

    private static string ResolveRole(string? assignedTo)
    {
        if (string.IsNullOrWhiteSpace(assignedTo))
            return "Counter Desk";

        string value = assignedTo.Trim();
        // LastIndexOf takes the final bracket pair, so "A (B) (Captain)" gives "Captain". Text
        // without a closed pair is taken whole as the role.
        int open = value.LastIndexOf('(');
        int close = value.LastIndexOf(')');
        return open >= 0 && close > open
            ? value[(open + 1)..close].Trim()
            : value;
    }

    private static string? ResolveStaffName(string? assignedTo, string role)
    {
        if (string.IsNullOrWhiteSpace(assignedTo))
            return null;

        string suffix = $"({role})";
        string value = assignedTo.Trim();
        // Plain role text has no "(role)" ending, so it gives no staff name. The match ignores
        // case.
        return value.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)
            ? value[..^suffix.Length].Trim()
            : null;
    }
}
