/*
 * Blank is the only zero member, so it is the enum's default value.
 */
namespace POS.Shared.Enums;

public enum DiningTableStatus
{
    Blank = 0,
    Running = 1,
    RunningKot = 2,
    Printed = 3,
    Paid = 4
}
