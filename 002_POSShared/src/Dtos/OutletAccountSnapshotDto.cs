/*
 * An immutable record of a FinancialAccount in its Before and After states.
 */
using POS.Shared.Entities;

namespace POS.Shared.Dtos;

public sealed record OutletAccountSnapshotDto(FinancialAccount Before, FinancialAccount After);
