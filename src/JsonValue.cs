/*
 * Base of the JSON value tree, and home of the recursive-descent parser and writer that the
 * containers share. GetNextValue looks at one character to pick a type, then hands the text to the
 * matching extractor or to JsonObject or JsonArray Analysis. It returns the built value with index
 * moved past it and past any comma that follows. PutNextValue does the reverse and appends each
 * value's text to a string passed by reference. Every parsing helper shares that string and an
 * index by reference, and each expects the index to sit on the first character of its token.
 */
using System;
using System.Data;

namespace CyvoNo
{
    class JsonValue
    {
        public enum JsonValueType
        {
            jvtUnknown = 0,
            jvtString,
            jvtNumber,
            jvtObject,
            jvtArray,
            jvtBoolean,
            jvtNull
        }

        public enum JsonCodeType
        {
            jctNone = 0,
            jctUtf8,
            jctUtf16,
            jctUtf8Str,
            jctUtf16Str
        }

        /// <summary>
        /// Set only by the constructor, where each subclass passes its own kind. The casts in
        /// PutNextValue rely on it matching the runtime class.
        /// </summary>
        JsonValueType Type;

        public JsonValue(JsonValueType fType)
        {
            Type = fType;
        }

        public JsonValueType GetValueType()
        {
            return Type;
        }

        /// <summary>
        /// Returns null when the type is unknown or extraction fails; an unknown first character
        /// leaves index unmoved. Example: at "12,3" it yields 12 and leaves index on the 3.
        /// </summary>
        internal JsonValue GetNextValue(ref string fstr, ref int index, JsonCodeType jct)
        {
            JsonValueType jvt = DetectNextValueType(ref fstr, ref index);
            JsonValue jv = null;
            if (jvt == JsonValueType.jvtString)
            {
                string variable = "";
                if (ExtractNextString(ref fstr, ref index, ref variable))
                {
                    variable = DecodeString(variable);
                    jv = new JsonStringValue(variable);
                }
            }
            else if (jvt == JsonValueType.jvtNumber)
            {
                double variable = 0.0;
                if (ExtractNextNumber(ref fstr, ref index, ref variable))
                {
                    jv = new JsonNumberValue(variable);
                }
            }
            else if (jvt == JsonValueType.jvtObject)
            {
                JsonObject jo = new JsonObject();
                if (!jo.Analysis(ref fstr, ref index, jct))
                    jv = null;
                else
                    jv = jo;
            }
            else if (jvt == JsonValueType.jvtArray)
            {
                JsonArray ja = new JsonArray();
                if (!ja.Analysis(ref fstr, ref index, jct))
                    jv = null;
                else
                    jv = ja;
            }
            else if (jvt == JsonValueType.jvtNull)
            {
                jv=new JsonNullValue();
                EliminateNextNull(ref fstr, ref index);
            }
            else if (jvt == JsonValueType.jvtBoolean)
            {
                bool variable = false;
                if (ExtractNextBoolean(ref fstr, ref index, ref variable))
                {
                    jv = new JsonBooleanValue(variable);
                }
            }

            // Consuming one comma here is what lets JsonArray.Analysis move straight on to the
            // next element.
            if (fstr[index] == ',')
                index++;

            return jv;
        }

        /// <summary>
        /// Picks the cast by the stored type, so a value of jvtUnknown appends nothing.
        /// </summary>
        internal void PutNextValue(ref string fstr, JsonValue fjv, JsonCodeType jct)
        {
            if (fjv.GetValueType() == JsonValueType.jvtString)
            {
                fstr += "\"";
                string tstr = ((JsonStringValue)fjv).GetValue();
                tstr = EncodeString(tstr);
                fstr += tstr;
                fstr += "\"";
            }
            else if (fjv.GetValueType() == JsonValueType.jvtNumber)
            {
                // The number is formatted in the current culture and a comma is then turned into a
                // point: 3.5 under a comma-decimal culture becomes "3,5" and is written as "3.5".
                fstr += ((JsonNumberValue)fjv).GetValue().ToString().Replace(",",".");
            }
            else if (fjv.GetValueType() == JsonValueType.jvtObject)
            {
                ((JsonObject)fjv).Synthesis(ref fstr, jct);
            }
            else if (fjv.GetValueType() == JsonValueType.jvtArray)
            {
                ((JsonArray)fjv).Synthesis(ref fstr, jct);
            }
            else if (fjv.GetValueType() == JsonValueType.jvtBoolean)
            {
                if (((JsonBooleanValue)fjv).GetValue())
                    fstr += "true";
                else
                    fstr += "false";
            }
            else if (fjv.GetValueType() == JsonValueType.jvtNull)
            {
                fstr += "null";
            }
        }

        internal void SkipSpaces(ref string fstr, ref int index)
        {
            while (fstr[index] == 0x020 || fstr[index] == 0x0D || fstr[index] == 0x0A || fstr[index] == 0x09)
            {
                index++;
            }
        }

        /// <summary>
        /// Decides from a single character: a digit or '-' means number, 't' or 'f' boolean, 'n'
        /// null. Anything else, including '+' or '.', gives jvtUnknown.
        /// </summary>
        internal JsonValueType DetectNextValueType(ref string fstr, ref int index)
        {
            switch (fstr[index])
            {
                case '\"':
                    return JsonValueType.jvtString;
                case '{':
                    return JsonValueType.jvtObject;
                case '[':
                    return JsonValueType.jvtArray;
                case 'f':
                    return JsonValueType.jvtBoolean;
                case 't':
                    return JsonValueType.jvtBoolean;
                case 'n':
                    return JsonValueType.jvtNull;
                case '1':
                    return JsonValueType.jvtNumber;
                case '2':
                    return JsonValueType.jvtNumber;
                case '3':
                    return JsonValueType.jvtNumber;
                case '4':
                    return JsonValueType.jvtNumber;
                case '5':
                    return JsonValueType.jvtNumber;
                case '6':
                    return JsonValueType.jvtNumber;
                case '7':
                    return JsonValueType.jvtNumber;
                case '8':
                    return JsonValueType.jvtNumber;
                case '9':
                    return JsonValueType.jvtNumber;
                case '0':
                    return JsonValueType.jvtNumber;
                case '-':
                    return JsonValueType.jvtNumber;
            }

            return JsonValueType.jvtUnknown;
        }

        /// <summary>
        /// Index starts on the opening quote and ends past the closing one. The pairs \" and \\ are
        /// copied as two characters in one step, so an escaped quote does not end the loop and the
        /// raw escape is left for DecodeString. Example: the text "a\"b" yields a\"b. Returns true
        /// in every case.
        /// </summary>
        internal bool ExtractNextString(ref string fstr, ref int index, ref string variable)
        {
            variable = "";
            index++;
            while (fstr[index] != '\"')
            {
                if (fstr.Substring(index, 2) == "\\\"" || fstr.Substring(index, 2) == "\\\\")
                {
                    variable += fstr[index];
                    index++;
                }
                variable += fstr[index];
                index++;
            }
            index++;
            return true;
        }

        /// <summary>
        /// Takes everything up to the next ',', '}' or ']', leaving index on that delimiter.
        /// Example: at "-2.5]" it yields -2.5 with index on the ']'.
        /// </summary>
        internal bool ExtractNextNumber(ref string fstr, ref int index, ref double variable)
        {
            variable = 0.0;
            string tstr = "";
            while (fstr[index] != ',' && fstr[index] != '}' && fstr[index] != ']')
            {
                tstr += fstr[index];
                index++;
            }

            try
            {
                // The point is swapped for the current culture's decimal separator before
                // conversion, so "3.5" parses as 3.5 whatever the culture.
                tstr = tstr.Replace(".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                variable = Convert.ToDouble(tstr);
            }
            catch
            { return false; }
            return true;
        }

        internal bool ExtractNextBoolean(ref string fstr, ref int index, ref bool variable)
        {
            variable = false;
            string tstr = "";
            // Reads up to the delimiter as well. The token must be "true" or "false"; spaces and
            // line breaks before the delimiter are dropped.
            while (fstr[index] != ',' && fstr[index] != '}' && fstr[index] != ']')
            {
                tstr += fstr[index];
                index++;
            }
            tstr = tstr.Trim();

            if (tstr == "true")
                variable = true;
            else if (tstr == "false")
                variable = false;
            else return false;

            return true;
        }

        internal bool EliminateNextNull(ref string fstr, ref int index)
        {
            // Moves four characters past "null" without checking the letters.
            index+=4;
            return true;
        }

        //change " to \"
        private string EncodeString(string fstr)
        {
            // The backslash is escaped first, then the double quote. Control characters are
            // written out unchanged.
            fstr = fstr.Replace("\\", "\\\\");
            if (fstr.IndexOf("\"") >= 0)
            {
                fstr = fstr.Replace("\"", "\\\"");
            }
            return fstr;
        }

        //change of \" to " and of the other JSON escapes
        private string DecodeString(string fstr)
        {
            // Reverses EncodeString and the other standard escapes such as \n, \\ or \u0105, in
            // one pass.
            if (fstr.IndexOf("\\") >= 0)
            {
                fstr = System.Text.RegularExpressions.Regex.Unescape(fstr);
            }
            return fstr;
        }

    }
}
