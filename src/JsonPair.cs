/*
 * Holds one member of a JSON object: a name and a JsonValue, both set only in the constructor and
 * read through two getters.
 */
namespace CyvoNo
{
    /// <summary>
    /// Name/value pair of a JSON object.
    /// </summary>
    class JsonPair
    {
        private string Name;
        private JsonValue Value;

        public JsonPair(string fName, JsonValue fValue)
        {
            Name = fName;
            Value = fValue;
        }

        public string GetPairName()
        {
            return Name;
        }

        public JsonValue GetPairValue()
        {
            return Value;
        }
    }
}
