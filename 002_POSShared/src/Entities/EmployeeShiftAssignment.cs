/*
 * Links an outlet to an optional shift template and an optional staff user.
 */
namespace POS.Shared.Entities;

public class EmployeeShiftAssignment
{
    public int Id { get; set; }
    public int OutletId { get; set; }
    public int? ShiftTemplateId { get; set; }
    public int? StaffUserId { get; set; }
}
