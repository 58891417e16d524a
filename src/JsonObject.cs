/*
 * JSON object kept as an ordered list of name/value pairs, used both to build requests and to read
 * replies. Analysis parses an object from a string starting at an index and appends the pairs it
 * finds. Synthesis appends the object's text to a string. The typed getters look up a name and
 * cast its value: a missing name throws ArgumentNullException and a value of another type throws
 * InvalidCastException. Reading and writing strings, spaces and nested values is done by helpers
 * of the JsonValue base class.
 */
using System.Collections.Generic;
using System;

namespace CyvoNo
{
    class JsonObject : JsonValue
    {
        /// <summary>
        /// Duplicate names are allowed, and pairs keep their insertion order.
        /// </summary>
        private List<JsonPair> pl = new List<JsonPair>();

        public JsonObject()
            : base(JsonValueType.jvtObject)
        {
        }

        public int Size()
        { 
            return pl.Count;
        }

        public JsonPair GetPair(int fx)
        {
            return pl[fx];
        }

        public JsonValue GetValueByName(string fname)
        {
            JsonValue tp = null;
            // The loop does not stop at the first match, so when a name appears more than once the
            // last pair wins. An absent name returns null.
            for (int i=0;i<pl.Count;i++)
            {
                if (pl[i].GetPairName() == fname)
                    tp=pl[i].GetPairValue();
            }
            return tp;
        }

        public JsonObject GetAsObject(string fname)
        {
            JsonValue jv = GetValueByName(fname);
            if (jv != null)
                return (JsonObject)jv;
            else
                throw (new System.ArgumentNullException("brak danych dla nazwy "+fname));
        }

        public JsonArray GetAsArray(string fname)
        {
            JsonValue jv = GetValueByName(fname);
            if (jv != null)
                return (JsonArray)jv;
            else
                throw (new System.ArgumentNullException("brak danych dla nazwy " + fname));
        }

        public string GetAsString(string fname)
        {
            JsonValue jv = GetValueByName(fname);
            if (jv != null)
                return ((JsonStringValue)jv).GetValue();
            else
                throw (new System.ArgumentNullException("brak danych dla nazwy " + fname));
        }

        public double GetAsNumber(string fname)
        {
            JsonValue jv = GetValueByName(fname);
            if (jv != null)
                return ((JsonNumberValue)jv).GetValue();
            else
                throw (new System.ArgumentNullException("brak danych dla nazwy " + fname));
        }

        public bool GetAsBoolean(string fname)
        {
            JsonValue jv = GetValueByName(fname);
            if (jv != null)
                return ((JsonBooleanValue)jv).GetValue();
            else
                throw (new System.ArgumentNullException("brak danych dla nazwy " + fname));
        }

        public void AddPair(JsonPair fjp)
        {
            pl.Add(fjp);
        }

        public bool Analysis(ref string fstr, JsonValue.JsonCodeType jct)
        {
            int index = 0;
            return Analysis(ref fstr, ref index, jct);
        }

        public bool Analysis(ref string fstr, ref int index, JsonValue.JsonCodeType jct)
        {
            // index must point at the opening brace. On failure the method returns false, keeps
            // the pairs parsed so far and leaves index in mid-text. Text that ends before the
            // closing brace, such as "{", makes the indexer throw IndexOutOfRangeException.
            if (fstr[index] != '{')
                return false;
            index++;
            while (fstr[index] != '}')
            {
                SkipSpaces(ref fstr, ref index);
                string sname = "";
                if (!ExtractNextString(ref fstr, ref index, ref sname))
                    return false;
                if (fstr[index] != ':')
                    return false;
                index++;
                SkipSpaces(ref fstr, ref index);
                JsonValue jv = GetNextValue(ref fstr, ref index, jct);
                if (jv != null)
                {
                    pl.Add(new JsonPair(sname, jv));
                }
                else
                    return false;
                SkipSpaces(ref fstr, ref index);
            }
            // Moves index past the closing brace, so a caller parsing nested text can continue
            // from there.
            index++;
            return true;
        }

        public bool Synthesis(ref string fstr, JsonValue.JsonCodeType jct)
        {
            // Appends to fstr instead of replacing it. Names go between quotes without escaping,
            // commas separate pairs but do not follow the last one, and the method always returns
            // true. One pair named "Tabela" yields {"Tabela": followed by the value's text and }.
            fstr += "{";
            int pl_pointer = 0;
            for (int i = 0; i < pl.Count; i++)
            {
                JsonPair jp = pl[i];
                fstr += "\"";
                fstr += jp.GetPairName();
                fstr += "\"";
                fstr += ":";
                PutNextValue(ref fstr, jp.GetPairValue(), jct);
                pl_pointer += 1;
                if (pl_pointer < pl.Count)
                    fstr += ",";
            }
            fstr += "}";
            return true;
        }
    }
}
