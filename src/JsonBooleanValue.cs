/*
 * JSON boolean value tagged jvtBoolean, holding the flag given to its constructor.
 */
namespace CyvoNo
{
    class JsonBooleanValue : JsonValue
    {
        private bool Value;
        
        public JsonBooleanValue (bool fValue):
            base(JsonValueType.jvtBoolean)
        {
            Value=fValue;
        }

        public bool GetValue()
        {
            return Value;
        }
    }
}
