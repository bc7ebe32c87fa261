/*
 * Describes a client session's mode and sign-in state; a new instance is signed out and
 * unauthenticated, with no timestamps.
 */
namespace POS.Shared.Dtos;

public class ClientSessionStatusDto
{
    public string Mode { get; set; } = ClientSessionModes.SignedOut;
    public bool IsAuthenticated { get; set; }
    public string Message { get; set; } = string.Empty;
    public DateTime? OfflineAccessExpiresAtUtc { get; set; }
    public DateTime? LastValidatedAtUtc { get; set; }
}
