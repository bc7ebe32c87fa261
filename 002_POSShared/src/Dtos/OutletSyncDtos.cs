/*
 * Shapes for a sync coverage time, a failure entry with its message, and a retry request and
 * result that declare no properties.
 */
namespace POS.Shared.Dtos;

public class OutletSyncCoverageDto
{
    public DateTime GeneratedAtUtc { get; set; }
}

public class OutletSyncFailureDto
{
    public long Id { get; set; }
    public string ErrorMessage { get; set; } = string.Empty;
}

public class OutletSyncRetryRequestDto
{
}

public class OutletSyncRetryResultDto
{
}
