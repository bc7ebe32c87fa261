namespace POS.Shared.Dtos;

public class OutletSyncCoverageDto
{
    public DateTime GeneratedAtUtc { get; set; }
    public List<string> SyncedTables { get; set; } = new();
    public List<string> UnsyncedTables { get; set; } = new();
}

public class OutletSyncFailureDto
{
    public long Id { get; set; }
    public string EntityName { get; set; } = string.Empty;
    public string ErrorMessage { get; set; } = string.Empty;
    public int AttemptCount { get; set; }
    public DateTime LastAttemptAtUtc { get; set; }
}

public class OutletSyncRetryRequestDto
{
    public List<long> FailureIds { get; set; } = new();
}

public class OutletSyncRetryResultDto
{
    public int RetriedCount { get; set; }
    public int RemainingFailureCount { get; set; }
}
