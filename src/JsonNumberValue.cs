/*
 * JSON number that stores every value as a double. The int and decimal constructors convert on
 * entry, so a decimal loses precision beyond the roughly 15 to 17 significant digits a double
 * holds.
 */
using System;

namespace CyvoNo
{
    class JsonNumberValue : JsonValue
    {
        private double Value;

        public JsonNumberValue(double fValue)
            : base(JsonValueType.jvtNumber)
        { 
            Value=fValue;
        }

        public JsonNumberValue(decimal fValue)
            : base(JsonValueType.jvtNumber)
        { 
            Value=Convert.ToDouble(fValue);
        }

        public JsonNumberValue(int fValue)
            : base(JsonValueType.jvtNumber)
        { 
            Value=Convert.ToDouble(fValue);
        }

        public double GetValue()
        {
            return Value;
        }

    }
}
