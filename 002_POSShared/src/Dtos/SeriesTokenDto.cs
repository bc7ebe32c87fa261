/*
 * Carries a single optional token string, which is null when none is set.
 */
namespace POS.Shared.Dtos;

public class SeriesTokenDto
{
    public string? Token { get; set; }
}
