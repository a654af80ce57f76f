// Stand-in for Manatee.Json (Manatee.Json.Serialization.JsonSerializer): only the one use made of
// it, reading a JSON schema from a parsed document (through NJsonSchema).
using System;
using Manatee.Json.Schema;

namespace Manatee.Json.Serialization
{
    public class JsonSerializer
    {
        public T Deserialize<T>(JsonValue json)
        {
            if (typeof(T) != typeof(JsonSchema))
            {
                throw new NotSupportedException("Only JsonSchema is read by this stand-in: " + typeof(T));
            }
            var schema = NJsonSchema.JsonSchema.FromJsonAsync(json.Token.ToString()).GetAwaiter().GetResult();
            return (T)(object)new JsonSchema(schema);
        }
    }
}
