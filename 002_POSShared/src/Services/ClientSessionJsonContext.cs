using System.Text.Json;
using System.Text.Json.Serialization;

namespace POS.Shared.Services;

/// <summary>
/// Source-generated JSON metadata for the remembered session blob kept in secure storage.
/// </summary>
[JsonSourceGenerationOptions(JsonSerializerDefaults.Web)]
[JsonSerializable(typeof(RememberedClientSession))]
public partial class ClientSessionJsonContext : JsonSerializerContext
{
}
