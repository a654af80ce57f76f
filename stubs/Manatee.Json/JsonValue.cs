// Stand-in for Manatee.Json (Manatee.Json.JsonValue): a parsed JSON document. Parsing is done by
// Newtonsoft.Json; malformed text throws, as Manatee's parser does.
using Newtonsoft.Json.Linq;

namespace Manatee.Json
{
    public class JsonValue
    {
        internal JToken Token { get; }

        private JsonValue(JToken token)
        {
            Token = token;
        }

        public static JsonValue Parse(string source)
        {
            return new JsonValue(JToken.Parse(source));
        }

        public override string ToString()
        {
            return Token.ToString();
        }
    }
}
