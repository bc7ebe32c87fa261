using System.Text.Json;
using System.Text.Json.Nodes;

namespace POS.Shared.Services;

/// <summary>
/// A request body as compact JSON with object properties in name order and the named top-level
/// properties left out (names compared ignoring case), so two bodies that differ only in those
/// properties or in property order give the same text.
/// </summary>
public static class BillingRequestFingerprint
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    public static string CanonicalJson(object value, params string[] excludedProperties)
    {
        var node = JsonSerializer.SerializeToNode(value, value.GetType(), Json);
        if (node is JsonObject root)
        {
            foreach (var name in root.Select(p => p.Key).Where(k => excludedProperties.Contains(k, StringComparer.OrdinalIgnoreCase)).ToList())
                root.Remove(name);
        }
        return Sort(node)?.ToJsonString() ?? "null";
    }

    private static JsonNode? Sort(JsonNode? node) => node switch
    {
        JsonObject obj => new JsonObject(obj.OrderBy(p => p.Key, StringComparer.Ordinal)
            .Select(p => KeyValuePair.Create(p.Key, Sort(p.Value)))),
        JsonArray array => new JsonArray(array.Select(Sort).ToArray()),
        _ => node?.DeepClone()
    };
}
