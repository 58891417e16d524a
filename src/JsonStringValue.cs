/*
 * JSON string value tagged jvtString, returning the text exactly as it was passed in.
 */
namespace CyvoNo
{
    class JsonStringValue : JsonValue
    {
        private string Value;

        public JsonStringValue(string fValue)
            : base(JsonValueType.jvtString)
        {
            Value = fValue;
        }

        public string GetValue()
        {
            return Value;
        }
    }
}
