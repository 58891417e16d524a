/*
 * Holds an ordered list of JSON values and converts between that list and JSON text. Analysis
 * parses the elements of a bracketed string through the parsing helpers inherited from JsonValue,
 * and Synthesis writes them back compactly, recursing through PutNextValue for nested values.
 */
using System;
using System.Collections.Generic;

namespace CyvoNo
{
    class JsonArray : JsonValue
    {
        private List<JsonValue> vl = new List<JsonValue>();

        public JsonArray()
            : base(JsonValueType.jvtArray)
        {
        }

        public int Size()
        {
            return vl.Count;
        }

        public JsonValue GetValue(int fx)
        {
            return vl[fx];
        }

        public void AddValue(JsonValue fjv)
        {
            vl.Add(fjv);
        }


        /// <summary>
        /// Expects index on the opening '[' and, on success, leaves it one past the matching ']'.
        /// Each GetNextValue call also consumes the comma after its value, so the loop needs no
        /// separator handling. Values parsed before a failure stay in the list.
        /// </summary>
        public bool Analysis(ref string fstr, ref int index, JsonCodeType jct)
        {
            if (fstr[index] != '[')
            {
                return false;
            }

            index += 1;

            while (fstr[index] != ']')
            {
                SkipSpaces(ref fstr, ref index);
                JsonValue jv = GetNextValue(ref fstr, ref index, jct);
                if (jv != null)
                {
                    vl.Add(jv);
                }
                else return false;
                SkipSpaces(ref fstr, ref index);
            }
            index += 1;

            return true;
        }

        /// <summary>
        /// Writes no whitespace and puts a comma after every element but the last: three numbers 1,
        /// 2 and 3 give [1,2,3].
        /// </summary>
        public bool Synthesis(ref string fstr, JsonCodeType jct)
        {
            fstr += "[";

            int j = 0;
            for (int i = 0; i < vl.Count; i++)
            {
                PutNextValue(ref fstr, vl[i], jct);
                j++;
                if (j < vl.Count)
                    fstr += ",";
            }

            fstr += "]";

            return true;
        }
    }
}
