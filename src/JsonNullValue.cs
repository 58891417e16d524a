/*
 * JSON null value tagged jvtNull, whose GetValue always returns the text "null".
 */
namespace CyvoNo
{
    class JsonNullValue : JsonValue
    {
       private string Value;

       public JsonNullValue()
            : base(JsonValueType.jvtNull)
        { 
            Value="null";
        }
        
        public string GetValue()
        {
            return Value;
        }
    }
}
