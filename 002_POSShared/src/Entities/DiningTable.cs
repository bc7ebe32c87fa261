/*
 * A dining table at an outlet, identified by code and section, with an enum status and a guest
 * count.
 */
namespace POS.Shared.Entities;

public class DiningTable
{
    public int Id { get; set; }
    public int OutletId { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Section { get; set; } = string.Empty;
    public POS.Shared.Enums.DiningTableStatus Status { get; set; }
    public int GuestCount { get; set; }
}
