/*
 * Replaces local configuration tables with copies fetched through MobileClient. Start shows the
 * import panel and connects over Wifi. If connected, it imports seventeen tables in a fixed order,
 * one progress step each, and then marks the data current. Whatever the outcome, it reinitialises
 * the session, hides the panel and disconnects. Importer sends a JSON request naming a table,
 * reads the reply's "naglowek" column names and "rekordy" rows, and rewrites that table in one
 * transaction. A failure skips the remaining tables, but tables already committed keep their new
 * rows.
 */
using System.Windows.Forms;

namespace CyvoNo
{
    class Import
    {
        /// <summary>
        /// Start assigns this form and Importer uses it for the label and progress bar, so Importer
        /// works only after Start has run.
        /// </summary>
        private static Okno_gl okno_gl;

        public static bool Start(Okno_gl f_okno_gl)
        {
            okno_gl = f_okno_gl;
            bool rv = false;
            // Refresh redraws the form at once, so the panel appears before the blocking connect
            // call.
            okno_gl.panel1.Visible = true;
            okno_gl.Refresh();
            Wifi.Connect(15, false, false);
            if (Wifi.IsConnected())
            {
                okno_gl.progressBar1.Visible = true;
                // The maximum of 17 matches the seventeen Importer calls below, each of which adds
                // 1.
                okno_gl.progressBar1.Maximum = 17;
                okno_gl.progressBar1.Value = 0;
                try
                {
                    Importer("SALE", "Sale");
                    Importer("STOLY", "Stoliki");
                    Importer("FORMY", "Formy płatności");
                    Importer("GRUPY", "Grupy artykułów");
                    Importer("TOWARY", "Artykuły");
                    Importer("KOMENTARZE", "Komentarze");
                    Importer("POZZEST", "Konfiguracja zestawów");
                    Importer("RECEPTURY", "Zestawy i pizze");
                    Importer("GRUPY_ZAMIANA", "Grupy zamienników");
                    Importer("ZAMIENNIKI", "Zamienniki");
                    Importer("EKRANY", "Wygląd menu");
                    Importer("HAPPY_HOURS", "Happy Hours");
                    Importer("UZYTKOWNICY", "Kelnerzy");
                    Importer("BLOKADA", "Uprawnienia");
                    Importer("BLOKADA_FORMY", "Uprawnienia");
                    Importer("SYSTEM", "Ustawienia");
                    Importer("TEMP", "Ustawienia lokalne");
                    Wersja.SetDaneAktualne(true);
                    Mess.DoInformation("Ustawienia zostały zaimportowane !");
                    rv = true;
                }
                catch (System.Exception)
                {
                    Mess.DoWarning("Wystąpił błąd podczas importu danych !");
                }              
            }
            // These cleanup steps run whether or not the connection or the import succeeded.
            Sesja.Init();
            okno_gl.progressBar1.Visible = false;
            okno_gl.panel1.Visible = false;
            Wifi.Disconnect();
            return rv;
        }

        private static void Importer(string tabela, string info)
        {
            okno_gl.labelImport.Text = "Importowanie -> " + info;
            okno_gl.labelImport.Refresh();

            JsonObject jo1 = new JsonObject();
            jo1.AddPair(new JsonPair("Tabela", new JsonStringValue(tabela)));
            JsonObject jo2 = new JsonObject();
            jo2.AddPair(new JsonPair("Import", jo1));
            string s1 = "";
            // Produces text such as {"Import":{"Tabela":"SALE"}} for the request.
            jo2.Synthesis(ref s1, JsonValue.JsonCodeType.jctNone);

            string s2 = MobileClient.Sender(s1);

            JsonObject jo3 = new JsonObject();
            jo3.Analysis(ref s2, JsonValue.JsonCodeType.jctNone);

            // The delete and all inserts share this transaction. An exception before Commit rolls
            // it back when it is disposed, so the old rows survive.
            using (System.Data.SQLite.SQLiteTransaction Transakcja = glob.bazalite.BeginTransaction())
            {
                System.Data.SQLite.SQLiteCommand Komenda = glob.bazalite.CreateCommand();
                Komenda.Transaction = Transakcja;
                Komenda.Parameters.Clear();
                Komenda.CommandText = "delete from " + tabela;
                Komenda.ExecuteNonQuery();
                string s_insert = "insert into " + tabela + " (";
                string s_values = " values (";
                JsonArray jh = jo3.GetAsArray("naglowek");
                for (int i = 0; i < jh.Size(); i++)
                {
                    JsonStringValue js = (JsonStringValue)jh.GetValue(i);
                    if (i != 0)
                    {
                        s_insert += ",";
                        s_values += ",";
                    }
                    // Column names are wrapped in double quotes, with embedded quotes doubled, and
                    // values become @p0, @p1 and so on. For columns A and B the text is insert
                    // into T ( "A", "B") values ( @p0, @p1).
                    s_insert += " \"" + js.GetValue().Replace("\"", "\"\"") + "\"";
                    s_values += " @p" + i;
                }
                s_insert += ")";
                s_values += ")";

                JsonArray jr = jo3.GetAsArray("rekordy");
                for (int i = 0; i < jr.Size(); i++)
                {
                    Komenda.Parameters.Clear();
                    Komenda.CommandText = "";
                    Komenda.CommandText += s_insert;
                    Komenda.CommandText += s_values;
                    JsonArray ix = (JsonArray)jr.GetValue(i);
                    for (int j = 0; j < ix.Size(); j++)
                    {
                        // Any value that is not a string is cast to JsonNumberValue, so a boolean
                        // or null cell throws InvalidCastException and this table's transaction
                        // rolls back.
                        if (ix.GetValue(j).GetValueType() == JsonValue.JsonValueType.jvtString)
                            Komenda.Parameters.AddWithValue("@p" + j, ((JsonStringValue)ix.GetValue(j)).GetValue());
                        else
                            Komenda.Parameters.AddWithValue("@p" + j, ((JsonNumberValue)ix.GetValue(j)).GetValue());
                    }
                    Komenda.ExecuteNonQuery();
                }

                Transakcja.Commit();
            }

            // The label and progress bar advance only after this table has committed.
            okno_gl.labelImport.Text = "";
            okno_gl.progressBar1.Value += 1;
            okno_gl.labelImport.Refresh();
        }
    }
}
