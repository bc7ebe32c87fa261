/*
 * String names for client session states, kept as plain constants, so the compiler cannot catch a
 * misspelt literal used in their place.
 */
namespace POS.Shared.Dtos;

public static class ClientSessionModes
{
    public const string SignedOut = "SignedOut";
    public const string CloudAuthenticated = "CloudAuthenticated";
    public const string HubAuthenticated = "HubAuthenticated";
    public const string PrimaryOffline = "PrimaryOffline";
    public const string ReplicaReadOnly = "ReplicaReadOnly";
    public const string Revalidating = "Revalidating";
}
