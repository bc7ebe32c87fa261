/*
 * Requires each jobsheet command to carry a Guid operation identifier.
 */
using POS.Shared.Enums;

namespace POS.Shared.Dtos;

public interface IJobsheetCommand
{
    Guid OperationId { get; set; }
}
