/*
 * Holds the outlet record shape, the mode names for hub connection and outlet authority, and
 * numeric limits for the cloud feed and replication protocols. The limits are const values, so
 * they are fixed at compile time in every assembly that reads them.
 */
using POS.Shared.Enums;

namespace POS.Shared.Dtos;

public class OutletDto
{
    public int Id { get; set; }
    public int? ClientTenantId { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public bool IsActive { get; set; }
}

public static class OutletHubModes
{
    public const string Cloud = "Cloud";
    public const string LanPreferred = "LanPreferred";
    public const string LanOnly = "LanOnly";
}

public static class OutletAuthorityModes
{
    public const string HubPrimary = "HubPrimary";
    public const string CloudEmergency = "CloudEmergency";
    public const string HubRecovery = "HubRecovery";
}

public static class OutletCloudFeedProtocol
{
    public const string Name = "galdano-cloud-feed-v3";
    public const int Version = 3;
    public const int FeedSchemaVersion = 1;
    public const string HashAlgorithm = "SHA-256";
    /// <summary>
    /// A SHA-256 digest is 32 bytes, and at two hex characters per byte that gives 64.
    /// </summary>
    public const int Sha256HexLength = 64;
    public const int DefaultMaxBatches = 100;
    public const int MaximumBatches = 250;
    /// <summary>
    /// 32 * 1024 * 1024 = 33,554,432 bytes, which sits between the 65,536-byte minimum and the
    /// 67,108,864-byte maximum below.
    /// </summary>
    public const int DefaultMaxBytes = 32 * 1024 * 1024;
    public const int MinimumMaxBytes = 64 * 1024;
    public const int MaximumMaxBytes = 64 * 1024 * 1024;
    public const int MaximumChangesPerSourceTransaction = 10_000;
    public const int MaximumHubIdLength = 120;
}

public static class OutletReplicationProtocol
{
    /// <summary>
    /// This is 67,108,864 bytes, the same value as the cloud feed's MaximumMaxBytes.
    /// </summary>
    public const int MaximumWireBytes = 64 * 1024 * 1024;
    /// <summary>
    /// At 512, this per-transaction change cap is far below the cloud feed's 10,000.
    /// </summary>
    public const int MaximumChangesPerTransaction = 512;
    public const int MaximumAffectedRowsPerTransaction = 10_000;
    public const int MaximumJsonCodeUnitsPerChangeImage = 10 * 1024 * 1024;
}
