/*
 * Three init-only catalogue display switches, all on by default.
 */
namespace POS.Shared.Dtos;

public sealed record CatalogueDisplayOptions
{
    public bool CategoryImages { get; init; } = true;
    public bool ProductImages { get; init; } = true;
    public bool Initials { get; init; } = true;
}
