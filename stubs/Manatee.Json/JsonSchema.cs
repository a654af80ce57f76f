// Stand-in for Manatee.Json (Manatee.Json.Schema.JsonSchema, ValidationResults): a JSON schema
// that validates documents; the schema work is handed on to NJsonSchema.
namespace Manatee.Json.Schema
{
    public class JsonSchema
    {
        private readonly NJsonSchema.JsonSchema _schema;

        internal JsonSchema(NJsonSchema.JsonSchema schema)
        {
            _schema = schema;
        }

        public ValidationResults Validate(JsonValue json)
        {
            return new ValidationResults(_schema.Validate(json.Token).Count == 0);
        }
    }

    public class ValidationResults
    {
        internal ValidationResults(bool isValid)
        {
            IsValid = isValid;
        }

        public bool IsValid { get; }
    }
}
