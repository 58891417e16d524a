/*
 * Sends bills held in a local SQLite database to a server as JSON requests over a socket, and asks
 * that server to print test receipts and settle bills. Send first checks for queued bills and the
 * licence. It then walks three queues picked by RACHUNKI.STATUS and builds one request per bill,
 * using AddJsonItems for its rows. Each request goes through Sender, and Send maps the reply's
 * ERROR and STATUS fields to calls on Bills or warnings through Mess.DoWarning. Sender frames the
 * text with a "JSON:" prefix and a "\nEOT:\n" suffix and reads until that marker comes back. Any
 * socket or other failure becomes a reply with STATUS 0 and ERROR 99 or 98, so callers handle it
 * like a server reply. All queries share the glob.bazalite connection, and all network access goes
 * through Wifi.Connect, Wifi.IsConnected and Wifi.Disconnect.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using OpenNETCF.Net.NetworkInformation;
using OpenNETCF.Net;
using System.Data.SQLite;

namespace CyvoNo
{
    /// <summary>
    /// Holds static methods only and no fields, so every call works on the shared glob.bazalite
    /// connection and the connection state held by Wifi.
    /// </summary>
    class MobileClient
    {
        #region Methods
        /// <summary>
        /// Counts RACHUNKI rows with STATUS 1, 2, 4 or 7, the union of the three queues Send walks
        /// (7 for Przenies, 1 and 2 for Rachunek, 4 for Podzial). A selected_idr of 0 or below
        /// counts every bill, and a positive value counts only rows with that ID_R. Unlike the
        /// queries in Send, this count has no join with STOLY.
        /// </summary>
        private static bool AreBillsToSend(int selected_idr)
        {
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "select COUNT(*) from RACHUNKI where (STATUS in (1, 2, 4, 7))";
            // The parameter is added only when the filter text is added, so the command never
            // carries an unused @id_r.
            if (selected_idr > 0)
            {
                cmd.CommandText += " and (ID_R = @id_r)";
                cmd.Parameters.AddWithValue("@id_r", selected_idr);
            }

            // COUNT(*) always yields exactly one row, even for an empty table, so a single Read
            // without checking its result is enough and GetInt32(0) gets 0 when nothing matches.
            SQLiteDataReader rdr = cmd.ExecuteReader();
            rdr.Read();
            bool rv = rdr.GetInt32(0) > 0;
            rdr.Close();

            return rv;
        }

        /// <summary>
        /// Adds a "pozycje" array to bill holding one object per top-level row of bill id_r (NR_POZ
        /// above 0, NR_POZ_KOR 0, ID_TW not 0), joined with TOWARY for its product fields. Rows
        /// with ID_TW 0 are not sent as items. Their UWAGI_POZ text becomes the "komentarze"
        /// strings of the item that has the same NR_POZ and NR_POZ_KOR. For products of TYP_TW S, V
        /// or G, rows with the same NR_POZ and NR_POZ_KOR above 0 become a nested "pozycje" array.
        /// Only AddPair is called on bill.
        /// </summary>
        private static void AddJsonItems(int id_r, ref JsonObject bill)
        {
            JsonArray items = new JsonArray();

            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            // The column order matters: GetString(15) below reads TW.TYP_TW by position, so adding
            // or moving a column before it changes which field is tested.
            cmd.CommandText = "select POZ.NR_POZ, POZ.NR_POZ_KOR, POZ.DOD, POZ.POZIOM, POZ.ID_TW, POZ.ID_TW_POP, POZ.ILOSC, POZ.KOD_VAT, POZ.WART_JB, POZ.VAT_P, POZ.UPUST_P, POZ.ILOSC_POP, POZ.PRIORYTET, POZ.ZN_WAGA, POZ.ZN_CENA, TW.TYP_TW, TW.NAZWA_TW, TW.KOD_TW, TW.ID_DR, TW.PLU";
            cmd.CommandText += " from POZRACH POZ inner join TOWARY TW on POZ.ID_TW = TW.ID_TW";
            cmd.CommandText += " where (POZ.ID_R = @id_r)";
            // The inner join drops any row whose ID_TW has no TOWARY match, so such an item is not
            // sent at all.
            cmd.CommandText += " and (POZ.NR_POZ > 0) and (POZ.NR_POZ_KOR = 0) and (POZ.ID_TW <> 0)";
            cmd.Parameters.AddWithValue("@id_r", id_r);

            // This reader stays open while the comment and nested-row queries run on the same
            // connection, and each of those inner readers is closed before the next outer Read.
            SQLiteDataReader rdr_poz = cmd.ExecuteReader();
            while (rdr_poz.Read())
            {
                JsonObject item = new JsonObject();
                // Convert.ToInt32 and Convert.ToDecimal throw InvalidCastException on a DBNull
                // value. A NULL in any of these columns therefore aborts the whole bill, and the
                // exception reaches the catch of the queue in Send that asked for it.
                item.AddPair(new JsonPair("NR_POZ", new JsonNumberValue(System.Convert.ToInt32(rdr_poz["NR_POZ"]))));
                item.AddPair(new JsonPair("DOD", new JsonNumberValue(System.Convert.ToInt32(rdr_poz["DOD"]))));
                item.AddPair(new JsonPair("POZIOM", new JsonNumberValue(System.Convert.ToInt32(rdr_poz["POZIOM"]))));
                item.AddPair(new JsonPair("ID_TW", new JsonNumberValue(System.Convert.ToInt32(rdr_poz["ID_TW"]))));
                item.AddPair(new JsonPair("TYP_TW", new JsonStringValue(System.Convert.ToString(rdr_poz["TYP_TW"]))));
                item.AddPair(new JsonPair("NAZWA_TW", new JsonStringValue(System.Convert.ToString(rdr_poz["NAZWA_TW"]))));
                item.AddPair(new JsonPair("KOD_TW", new JsonStringValue(System.Convert.ToString(rdr_poz["KOD_TW"]))));
                item.AddPair(new JsonPair("ID_TW_POP", new JsonNumberValue(System.Convert.ToInt32(rdr_poz["ID_TW_POP"]))));
                // Quantities, VAT and prices go through ToDecimal, so fractional values such as
                // 0.5 keep their fraction in the JSON number.
                item.AddPair(new JsonPair("ILOSC", new JsonNumberValue(System.Convert.ToDecimal(rdr_poz["ILOSC"]))));
                item.AddPair(new JsonPair("ILOSC_POP", new JsonNumberValue(System.Convert.ToDecimal(rdr_poz["ILOSC_POP"]))));
                item.AddPair(new JsonPair("KOD_VAT", new JsonStringValue(System.Convert.ToString(rdr_poz["KOD_VAT"]))));
                item.AddPair(new JsonPair("VAT_P", new JsonNumberValue(System.Convert.ToDecimal(rdr_poz["VAT_P"]))));
                item.AddPair(new JsonPair("WART_JB", new JsonNumberValue(System.Convert.ToDecimal(rdr_poz["WART_JB"]))));
                item.AddPair(new JsonPair("UPUST_P", new JsonNumberValue(System.Convert.ToDecimal(rdr_poz["UPUST_P"]))));
                item.AddPair(new JsonPair("PRIORYTET", new JsonNumberValue(System.Convert.ToInt32(rdr_poz["PRIORYTET"]))));
                item.AddPair(new JsonPair("ZN_WAGA", new JsonNumberValue(System.Convert.ToInt32(rdr_poz["ZN_WAGA"]))));
                item.AddPair(new JsonPair("ZN_CENA", new JsonNumberValue(System.Convert.ToInt32(rdr_poz["ZN_CENA"]))));
                item.AddPair(new JsonPair("ID_DR", new JsonNumberValue(System.Convert.ToInt32(rdr_poz["ID_DR"]))));
                item.AddPair(new JsonPair("PLU", new JsonNumberValue(System.Convert.ToInt32(rdr_poz["PLU"]))));

                // Selects the comment rows of this item: same ID_R and NR_POZ, NR_POZ_KOR 0 and
                // ID_TW 0. For example, item NR_POZ 3 with two rows (ID_R, 3, 0, ID_TW 0) gets two
                // strings, in the order the reader returns them.
                SQLiteCommand cmdt = glob.bazalite.CreateCommand();
                cmdt.CommandText = "select UWAGI_POZ from POZRACH";
                cmdt.CommandText += " where (ID_R = @id_r)";
                cmdt.CommandText += " and (NR_POZ = @nr_poz)";
                cmdt.CommandText += " and (NR_POZ_KOR = 0)";
                cmdt.CommandText += " and (ID_TW = 0)";
                cmdt.Parameters.AddWithValue("@id_r", id_r);
                cmdt.Parameters.AddWithValue("@nr_poz", System.Convert.ToInt32(rdr_poz["NR_POZ"]));

                SQLiteDataReader rdr_poz_comments = cmdt.ExecuteReader();

                JsonArray items_comments = new JsonArray();
                while (rdr_poz_comments.Read())
                {
                    items_comments.AddValue(new JsonStringValue(System.Convert.ToString(rdr_poz_comments["UWAGI_POZ"])));
                }
                rdr_poz_comments.Close();
                // "komentarze" is added on every item, as an empty array when no comment rows
                // match.
                item.AddPair(new JsonPair("komentarze", items_comments));

                // The item goes into items before its nested "pozycje" pair exists; that pair is
                // added to the same object afterwards.
                items.AddValue(item);

                // Index 15 is TW.TYP_TW in the select list above. Only these three values get a
                // nested "pozycje" key; every other item has no such key at all, not even an empty
                // one.
                if ((rdr_poz.GetString(15) == "S") || (rdr_poz.GetString(15) == "V") || (rdr_poz.GetString(15) == "G"))
                {
                    JsonArray items_mod = new JsonArray();

                    // Selects the nested rows of this item: same ID_R and NR_POZ, NR_POZ_KOR above
                    // 0 and a non-zero ID_TW, with the same column list as the outer query.
                    SQLiteCommand cmd1 = glob.bazalite.CreateCommand();
                    cmd1.CommandText = "select POZ.NR_POZ, POZ.NR_POZ_KOR, POZ.DOD, POZ.POZIOM, POZ.ID_TW, POZ.ID_TW_POP, POZ.ILOSC, POZ.KOD_VAT, POZ.WART_JB, POZ.VAT_P, POZ.UPUST_P, POZ.ILOSC_POP, POZ.PRIORYTET, POZ.ZN_WAGA, POZ.ZN_CENA, TW.TYP_TW, TW.NAZWA_TW, TW.KOD_TW, TW.ID_DR, TW.PLU";
                    cmd1.CommandText += " from POZRACH POZ inner join TOWARY TW on POZ.ID_TW = TW.ID_TW";
                    cmd1.CommandText += " where (ID_R = @id_r)";
                    cmd1.CommandText += " and (POZ.NR_POZ = @nr_poz)";
                    cmd1.CommandText += " and (POZ.NR_POZ_KOR > 0) and (POZ.ID_TW <> 0)";
                    cmd1.Parameters.AddWithValue("@id_r", id_r);
                    cmd1.Parameters.AddWithValue("@nr_poz", System.Convert.ToInt32(rdr_poz["NR_POZ"]));

                    SQLiteDataReader rdr_poz_mod = cmd1.ExecuteReader();
                    while (rdr_poz_mod.Read())
                    {
                        JsonObject item_mod = new JsonObject();
                        // Nested objects carry NR_POZ_KOR where top-level items carry NR_POZ; the
                        // parent's NR_POZ is implied by nesting.
                        item_mod.AddPair(new JsonPair("NR_POZ_KOR", new JsonNumberValue(System.Convert.ToInt32(rdr_poz_mod["NR_POZ_KOR"]))));
                        item_mod.AddPair(new JsonPair("DOD", new JsonNumberValue(System.Convert.ToInt32(rdr_poz_mod["DOD"]))));
                        item_mod.AddPair(new JsonPair("POZIOM", new JsonNumberValue(System.Convert.ToInt32(rdr_poz_mod["POZIOM"]))));
                        item_mod.AddPair(new JsonPair("ID_TW", new JsonNumberValue(System.Convert.ToInt32(rdr_poz_mod["ID_TW"]))));
                        item_mod.AddPair(new JsonPair("TYP_TW", new JsonStringValue(System.Convert.ToString(rdr_poz_mod["TYP_TW"]))));
                        item_mod.AddPair(new JsonPair("NAZWA_TW", new JsonStringValue(System.Convert.ToString(rdr_poz_mod["NAZWA_TW"]))));
                        item_mod.AddPair(new JsonPair("KOD_TW", new JsonStringValue(System.Convert.ToString(rdr_poz_mod["KOD_TW"]))));
                        item_mod.AddPair(new JsonPair("ID_TW_POP", new JsonNumberValue(System.Convert.ToInt32(rdr_poz_mod["ID_TW_POP"]))));
                        item_mod.AddPair(new JsonPair("ILOSC", new JsonNumberValue(System.Convert.ToDecimal(rdr_poz_mod["ILOSC"]))));
                        item_mod.AddPair(new JsonPair("ILOSC_POP", new JsonNumberValue(System.Convert.ToDecimal(rdr_poz_mod["ILOSC_POP"]))));
                        item_mod.AddPair(new JsonPair("KOD_VAT", new JsonStringValue(System.Convert.ToString(rdr_poz_mod["KOD_VAT"]))));
                        item_mod.AddPair(new JsonPair("VAT_P", new JsonNumberValue(System.Convert.ToDecimal(rdr_poz_mod["VAT_P"]))));
                        item_mod.AddPair(new JsonPair("WART_JB", new JsonNumberValue(System.Convert.ToDecimal(rdr_poz_mod["WART_JB"]))));
                        item_mod.AddPair(new JsonPair("UPUST_P", new JsonNumberValue(System.Convert.ToDecimal(rdr_poz_mod["UPUST_P"]))));
                        item_mod.AddPair(new JsonPair("PRIORYTET", new JsonNumberValue(System.Convert.ToInt32(rdr_poz_mod["PRIORYTET"]))));
                        item_mod.AddPair(new JsonPair("ZN_WAGA", new JsonNumberValue(System.Convert.ToInt32(rdr_poz_mod["ZN_WAGA"]))));
                        item_mod.AddPair(new JsonPair("ZN_CENA", new JsonNumberValue(System.Convert.ToInt32(rdr_poz_mod["ZN_CENA"]))));
                        item_mod.AddPair(new JsonPair("ID_DR", new JsonNumberValue(System.Convert.ToInt32(rdr_poz_mod["ID_DR"]))));
                        item_mod.AddPair(new JsonPair("PLU", new JsonNumberValue(System.Convert.ToInt32(rdr_poz_mod["PLU"]))));

                        // Comments of a nested row must match both the parent's NR_POZ and this
                        // row's NR_POZ_KOR. A comment stored with NR_POZ_KOR 0 therefore goes to
                        // the parent item, not to its nested rows.
                        SQLiteCommand cmd2 = glob.bazalite.CreateCommand();
                        cmd2.CommandText = "select UWAGI_POZ from POZRACH";
                        cmd2.CommandText += " where (ID_R = @id_r)";
                        cmd2.CommandText += " and (NR_POZ = @nr_poz)";
                        cmd2.CommandText += " and (NR_POZ_KOR = @nr_poz_kor)";
                        cmd2.CommandText += " and (ID_TW = 0)";
                        cmd2.Parameters.AddWithValue("@id_r", id_r);
                        cmd2.Parameters.AddWithValue("@nr_poz", System.Convert.ToInt32(rdr_poz["NR_POZ"]));
                        cmd2.Parameters.AddWithValue("@nr_poz_kor", System.Convert.ToInt32(rdr_poz_mod["NR_POZ_KOR"]));

                        SQLiteDataReader rdr_poz_comments_mod = cmd2.ExecuteReader();

                        JsonArray items_comments_mod = new JsonArray();
                        while (rdr_poz_comments_mod.Read())
                        {
                            items_comments_mod.AddValue(new JsonStringValue(System.Convert.ToString(rdr_poz_comments_mod["UWAGI_POZ"])));
                        }
                        rdr_poz_comments_mod.Close();
                        // As on top-level items, "komentarze" is always present and may be empty.
                        item_mod.AddPair(new JsonPair("komentarze", items_comments_mod));
                        
                        items_mod.AddValue(item_mod);
                    }
                    rdr_poz_mod.Close();
                    // The nested array is added even when no nested rows exist, so an S, V or G
                    // item always has "pozycje", possibly empty.
                    item.AddPair(new JsonPair("pozycje", items_mod));
                }
            }
            rdr_poz.Close();
            // bill always receives "pozycje", empty when the bill has no matching rows.
            bill.AddPair(new JsonPair("pozycje", items));
        }

        /// <summary>
        /// Sends {"Licencja":{"KOMP":...}} with the value from Sesja.GetKomp and returns false,
        /// after a warning, only when the reply's STATUS is 12. Every other reply returns true.
        /// This includes the STATUS 0 reply Sender builds on a socket failure, so a check that
        /// could not reach the server lets Send go on. The decision rests on STATUS alone.
        /// </summary>
        private static bool CheckLicence()
        {
            JsonObject licence = new JsonObject();
            licence.AddPair(new JsonPair("KOMP", new JsonStringValue(Sesja.GetKomp())));

            JsonObject json0 = new JsonObject();
            json0.AddPair(new JsonPair("Licencja", licence));

            string jsonstr0 = "";
            // Synthesis writes the JSON text into jsonstr0 through the ref parameter, which is why
            // it starts as an empty string.
            json0.Synthesis(ref jsonstr0, JsonValue.JsonCodeType.jctNone);
            string jsonstr1 = Sender(jsonstr0);
            JsonObject json1 = new JsonObject();
            // Analysis parses the reply text, which still ends with the "\nEOT:\n" marker in both
            // server and locally built replies.
            json1.Analysis(ref jsonstr1, JsonValue.JsonCodeType.jctNone);

            int iStatus = Convert.ToInt32(json1.GetAsNumber("STATUS"));
            int iError = Convert.ToInt32(json1.GetAsNumber("ERROR"));

            if (iStatus == 12)
            {
                Mess.DoWarning("Przekroczono liczbę terminali przenośnych ! Ich liczba jest większa niż wynika to z wykupionej licencji !");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wysyła komunikat do bazy za pomocą gniazda
        /// </summary>
        /// <param name="str_in">Komunikat w formacie JSON</param>
        /// <returns>Odpowiedź bazy w formacie JSON, pomyślne dodanie komunikatu do bazy jest sygnalizowane
        /// przez jej pole STATUS, w przypadku niepowodzenia jest uzupełniane używając pól ERROR i ERROR_MSG.
        /// </returns>
        public static string Sender(string str_in)
        {
            /// wartość zwrotna
            string str_out = "";
            /// sformatowanie danych wejściowych przed transmisją
            str_in = "JSON:" + str_in + "\nEOT:\n";

            /// konwersja tekstu do tablicy kodów znaków
            byte[] msg = Encoding.UTF8.GetBytes(str_in);

            // The outer try catches anything that is not a SocketException, such as a failure in
            // Wifi.GetSocket or Wifi.SetTimeout, and turns it into an ERROR 98 reply instead of
            // letting it reach the caller.
            try
            {
                System.Threading.Thread receive_thread = null;
                Socket socket = Wifi.GetSocket();
                
                // The timeout grows with the framed request length: 30 plus 2 for each full 300
                // characters, using integer division. For example, a 1000-character request gives
                // 1000 / 300 = 3 and a timeout of 30 + 6 = 36. Length counts characters after
                // framing, not UTF-8 bytes.
                Wifi.SetTimeout(30 + 2 * (str_in.Length / 300));

                try
                {
                    // The whole framed message is passed to a single Send call.
                    socket.Send(msg);
                    // The thread returned here is aborted as soon as data starts arriving and
                    // again after the loop, whether the loop ended normally or through a
                    // SocketException.
                    receive_thread = Wifi.EnableControlReceive();
                    
                    ///odbiór do napotkania znacznika końca komunikatu
                    str_out = "";

                    // The end marker can be split across two reads, so the whole accumulated text
                    // is searched after each chunk, not just the chunk that was last received. The
                    // loop ends when the marker arrives or the socket throws; a connection closed
                    // before the marker counts as a socket failure.
                    Decoder decoder = Encoding.UTF8.GetDecoder();
                    while (str_out.IndexOf("\nEOT:\n") == -1)
                    {
                        // Each read takes at most 4096 bytes, and only the first count bytes are
                        // decoded. The decoder keeps the first half of a multi-byte UTF-8
                        // character split across two reads until the rest arrives.
                        byte[] received = new byte[4096];
                        int count = socket.Receive(received);
                        if (count == 0)
                            throw new SocketException((int)SocketError.ConnectionReset);
                        
                        // Runs after every received chunk, so later iterations call Abort again on
                        // the same thread.
                        receive_thread.Abort();

                        char[] chars = new char[decoder.GetCharCount(received, 0, count)];
                        str_out += new string(chars, 0, decoder.GetChars(received, 0, count, chars, 0));
                    }
                }
                catch (SocketException ex)
                {
                    // Builds a reply with STATUS 0, ERROR 99 and the exception text as ERROR_MSG,
                    // ending with the same marker a server reply has. Every caller tests ERROR
                    // before STATUS, so the STATUS 0 here is never taken as success.
                    str_out = "{\"STATUS\":0,\"ERROR\":99,\"ERROR_MSG\":\"" + ex.Message + "\"}\nEOT:\n";
                }

                // receive_thread is still null when socket.Send threw before
                // Wifi.EnableControlReceive was called.
                if (receive_thread != null)
                {
                    receive_thread.Abort();
                }
            }
            catch (Exception ex)
            {
                // ERROR 98 separates failures outside the socket read from the socket errors
                // reported as 99.
                str_out = "{\"STATUS\":0,\"ERROR\":98,\"ERROR_MSG\":\"" + ex.Message + "\"}\nEOT:\n";
            }

            // The reply is returned with its "\nEOT:\n" marker, plus any text that arrived in the
            // same chunk after the marker.
            return str_out;
        }

        /// <summary>
        /// Returns true at once when AreBillsToSend finds nothing, without connecting. Otherwise
        /// the result starts false and becomes true only after Wifi.IsConnected and CheckLicence
        /// both succeed. Any failed bill or queue then sets it back to false. The queues run in a
        /// fixed order: transfers (STATUS 7), then bills (STATUS 1 and 2), then splits (STATUS 4).
        /// A positive selected_idr limits every queue to that one bill. Wifi.Disconnect is called
        /// only when disconnect_after_send is true, even if the connection attempt failed.
        /// </summary>
        public static bool Send(int selected_idr, bool disconnect_after_send)
        {
            bool ok = true;

            if (AreBillsToSend(selected_idr))
            {
                // If the connection or the licence check fails, ok stays false and no queue is
                // processed.
                ok = false;
                /// łączenie z bazą
                Wifi.Connect(15, false, false);

                if (Wifi.IsConnected())
                {
                    if (CheckLicence())
                    {
                        /// obługa wymagań: transfery rachunków
                        ok = true;

                        // The do ... while (false) runs its body exactly once; nothing inside
                        // breaks out of it.
                        do
                        {
                            // Each of the three queues has its own try block, so an exception in
                            // one queue shows a warning and fails the result, and the later queues
                            // are still sent.
                            try
                            {
                                SQLiteCommand cmd = glob.bazalite.CreateCommand();
                                // The inner join with STOLY means a bill whose ID_ST has no STOLY
                                // row is not picked here, though AreBillsToSend counted it.
                                cmd.CommandText = "select RA.ID_R, RA.ID_ST, RA.POZ_ST, RA.POP_ID_ST, RA.POP_POZ_ST";
                                cmd.CommandText += " from RACHUNKI RA inner join STOLY ST on RA.ID_ST = ST.ID_ST";
                                cmd.CommandText += " where (RA.STATUS = 7)";
                                if (selected_idr > 0)
                                {
                                    cmd.CommandText += " and (RA.ID_R = @id_r)";
                                    cmd.Parameters.AddWithValue("@id_r", selected_idr);
                                }

                                // The queue reader stays open while Sender and the Bills calls run
                                // for each row.
                                SQLiteDataReader rdr = cmd.ExecuteReader();
                                while (rdr.Read())
                                {
                                    /// przygotowanie Json
                                    JsonObject transfer = new JsonObject();
                                    // The request carries the bill's current table (ID_ST, POZ_ST)
                                    // and its POP_ table fields, but not ID_R itself.
                                    transfer.AddPair(new JsonPair("ID_ST", new JsonNumberValue(System.Convert.ToInt32(rdr["ID_ST"]))));
                                    transfer.AddPair(new JsonPair("POZ_ST", new JsonNumberValue(System.Convert.ToInt32(rdr["POZ_ST"]))));
                                    transfer.AddPair(new JsonPair("POP_ID_ST", new JsonNumberValue(System.Convert.ToInt32(rdr["POP_ID_ST"]))));
                                    transfer.AddPair(new JsonPair("POP_POZ_ST", new JsonNumberValue(System.Convert.ToInt32(rdr["POP_POZ_ST"]))));
                                    transfer.AddPair(new JsonPair("KOMP", new JsonStringValue(Sesja.GetKomp())));

                                    JsonObject json0 = new JsonObject();
                                    json0.AddPair(new JsonPair("Przenies", transfer));

                                    /// wysyłka transferu
                                    string jsonstr0 = "";

                                    json0.Synthesis(ref jsonstr0, JsonValue.JsonCodeType.jctNone);

                                    string jsonstr1 = Sender(jsonstr0);

                                    JsonObject json1 = new JsonObject();

                                    json1.Analysis(ref jsonstr1, JsonValue.JsonCodeType.jctNone);

                                    int iStatus = Convert.ToInt32(json1.GetAsNumber("STATUS"));
                                    int iError = Convert.ToInt32(json1.GetAsNumber("ERROR"));
                                    string sError = json1.GetAsString("ERROR_MSG");

                                    // ERROR is tested first. Any positive ERROR, including 98 and
                                    // 99 from Sender, only warns and leaves the row's STATUS as it
                                    // was, so the same transfer is picked again by the next Send.
                                    if (iError > 0)
                                    {
                                        Mess.DoWarning("Podczas przenoszenia rachunku wystąpił błąd (" + iError.ToString() + ") !");
                                    }
                                    else if (iStatus == 0)
                                    {
                                        // STATUS 0, 2 and 3 are passed to SetShipmentStatus
                                        // unchanged, while STATUS 8 is passed as 3.
                                        Bills.SetShipmentStatus(Convert.ToInt32(rdr["ID_R"]), 0);
                                    }
                                    else if (iStatus == 2)
                                    {
                                        Bills.SetShipmentStatus(Convert.ToInt32(rdr["ID_R"]), 2);
                                    }
                                    else if (iStatus == 3)
                                    {
                                        Bills.SetShipmentStatus(Convert.ToInt32(rdr["ID_R"]), 3);
                                    }
                                    else if (iStatus == 8)
                                    {
                                        Bills.SetShipmentStatus(Convert.ToInt32(rdr["ID_R"]), 3);
                                    }
                                    else
                                    {
                                        Mess.DoWarning("Nieznany status !");
                                    }
                                    /// transfer nie udany lub koniec kontraktu
                                    if ((iError != 0) || (iStatus != 0))
                                    {
                                        ok = false;
                                    }
                                }
                                // This Close is skipped when an exception is thrown inside the
                                // loop.
                                rdr.Close();
                            }
                            catch (Exception ex)
                            {
                                // One warning covers the whole queue. Rows already handled before
                                // the exception keep their updates, and the rows after it are not
                                // sent in this call.
                                Mess.DoWarning("Nastąpił problem z przeniesieniem rachunku !");
                                ok = false;
                            }

                            /// obsługa wymagań: wysyłki rachunków
                            try
                            {
                                SQLiteCommand cmd = glob.bazalite.CreateCommand();
                                cmd.CommandText = "select RA.ID_R, RA.ID_ST, RA.POZ_ST, RA.PROBNY";
                                cmd.CommandText += " from RACHUNKI RA inner join STOLY ST on RA.ID_ST = ST.ID_ST";
                                // Both STATUS 1 and STATUS 2 bills are sent as "Rachunek" requests
                                // with the same content.
                                cmd.CommandText += " where (RA.STATUS in (1, 2))";
                                if (selected_idr > 0)
                                {
                                    cmd.CommandText += " and (RA.ID_R = @id_r)";
                                    cmd.Parameters.AddWithValue("@id_r", selected_idr);
                                }
                                SQLiteDataReader rdr = cmd.ExecuteReader();
                                while (rdr.Read())
                                {
                                    SQLiteCommand cmd1 = glob.bazalite.CreateCommand();
                                    // Sums ILOSC_POP and WART_JB_POP over every row of the bill,
                                    // including comment and nested rows, since there is no filter
                                    // on NR_POZ, NR_POZ_KOR or ID_TW. The sums are sent as
                                    // ROZNICA_IL and ROZNICA_WART.
                                    cmd1.CommandText = "select sum(ILOSC_POP) as IL_POP, sum(WART_JB_POP) as WART_POP";
                                    cmd1.CommandText += " from POZRACH where ID_R = @id_r";
                                    cmd1.Parameters.AddWithValue("@id_r", System.Convert.ToInt32(rdr["ID_R"]));

                                    SQLiteDataReader rdr1 = cmd1.ExecuteReader();
                                    // An aggregate without GROUP BY always returns one row, so
                                    // this Read always finds a row, holding NULLs when the bill
                                    // has no rows.
                                    rdr1.Read();

                                    /// przygotowanie Json
                                    JsonObject bill = new JsonObject();
                                    // ETAP 1 and IL_OSOB 2 are fixed in this request; the Podzial
                                    // request below sends IL_OSOB 1 and no ETAP.
                                    bill.AddPair(new JsonPair("ETAP", new JsonNumberValue(1)));
                                    bill.AddPair(new JsonPair("ID_ST", new JsonNumberValue(System.Convert.ToInt32(rdr["ID_ST"]))));
                                    bill.AddPair(new JsonPair("POZ_ST", new JsonNumberValue(System.Convert.ToInt32(rdr["POZ_ST"]))));
                                    bill.AddPair(new JsonPair("PROBNY", new JsonNumberValue(System.Convert.ToInt32(rdr["PROBNY"]))));
                                    // A bill with no line rows has no sums, sent as 0.
                                    bill.AddPair(new JsonPair("ROZNICA_IL", new JsonNumberValue(rdr1.IsDBNull(0) ? 0 : System.Convert.ToDecimal(rdr1["IL_POP"]))));
                                    bill.AddPair(new JsonPair("ROZNICA_WART", new JsonNumberValue(rdr1.IsDBNull(1) ? 0 : System.Convert.ToDecimal(rdr1["WART_POP"]))));
                                    // rdr1 is closed before AddJsonItems opens its own readers.
                                    rdr1.Close();
                                    bill.AddPair(new JsonPair("ID_UZ", new JsonNumberValue(Sesja.GetIdUz())));
                                    bill.AddPair(new JsonPair("KOMP", new JsonStringValue(Sesja.GetKomp())));
                                    bill.AddPair(new JsonPair("IL_OSOB", new JsonNumberValue(2)));
                                    // A NULL field in any row makes AddJsonItems throw, which ends
                                    // this whole queue in the catch below.
                                    AddJsonItems(System.Convert.ToInt32(rdr["ID_R"]), ref bill);

                                    JsonObject json0 = new JsonObject();
                                    json0.AddPair(new JsonPair("Rachunek", bill));

                                    /// wysyłka rachunku
                                    string jsonstr0 = "";

                                    json0.Synthesis(ref jsonstr0, JsonValue.JsonCodeType.jctNone);
                                    string jsonstr1 = Sender(jsonstr0);

                                    JsonObject json1 = new JsonObject();
                                    json1.Analysis(ref jsonstr1, JsonValue.JsonCodeType.jctNone);

                                    int iStatus = Convert.ToInt32(json1.GetAsNumber("STATUS"));
                                    int iError = Convert.ToInt32(json1.GetAsNumber("ERROR"));
                                    string sError = json1.GetAsString("ERROR_MSG");

                                    // As in the transfer queue, a positive ERROR leaves the bill's
                                    // STATUS unchanged, so it is sent again on the next call.
                                    if (iError > 0)
                                    {
                                        Mess.DoWarning("Podczas wysyłania rachunku wystąpił błąd (" + iError.ToString() + ") !");
                                    }
                                    else if (iStatus == 0)
                                    {
                                        // These five calls run only for STATUS 0 with no positive
                                        // ERROR, in this order, with SetShipmentStatus last.
                                        Bills.ClearDeletedItems(System.Convert.ToInt32(rdr["ID_R"]));
                                        Bills.AlignPriorQuantity(System.Convert.ToInt32(rdr["ID_R"]));
                                        Bills.AlignPriorUnitGrossPrice(System.Convert.ToInt32(rdr["ID_R"]));
                                        Bills.DeleteIfNoItems(System.Convert.ToInt32(rdr["ID_R"]));
                                        Bills.SetShipmentStatus(System.Convert.ToInt32(rdr["ID_R"]), 0);
                                    }
                                    else if (iStatus == 2)
                                    {
                                        Bills.SetShipmentStatus(System.Convert.ToInt32(rdr["ID_R"]), 2);
                                    }
                                    else if (iStatus == 3)
                                    {
                                        Bills.SetShipmentStatus(System.Convert.ToInt32(rdr["ID_R"]), 3);
                                    }
                                    else if (iStatus == 8)
                                    {
                                        // STATUS 8 maps to 3 here as in the transfer queue; the
                                        // split queue below uses 13 for that case instead.
                                        Bills.SetShipmentStatus(System.Convert.ToInt32(rdr["ID_R"]), 3);
                                    }
                                    else
                                    {
                                        Mess.DoWarning("Nieznany status !");
                                    }
                                    /// wysyłanie nie udane lub wysyłanie koniec kontraktu
                                    if ((iError != 0) || (iStatus != 0))
                                    {
                                        ok = false;
                                    }
                                }
                                rdr.Close();
                            }
                            catch (Exception ex)
                            {
                                Mess.DoWarning("Nastąpił problem z wysłaniem rachunku !");
                                ok = false;
                            }

                            /// obsługa wymagań: wysyłki podziału rachunków
                            try
                            {
                                // The third queue takes STATUS 4 bills and sends them as "Podzial"
                                // without the ROZNICA sums or ETAP.
                                SQLiteCommand cmd = glob.bazalite.CreateCommand();
                                cmd.CommandText = "select RA.ID_R, RA.ID_ST, RA.POZ_ST, RA.PROBNY";
                                cmd.CommandText += " from RACHUNKI RA inner join STOLY ST on RA.ID_ST = ST.ID_ST";
                                cmd.CommandText += " where (RA.STATUS = 4)";
                                if (selected_idr > 0)
                                {
                                    cmd.CommandText += " and (RA.ID_R = @id_r)";
                                    cmd.Parameters.AddWithValue("@id_r", selected_idr);
                                }
                                SQLiteDataReader rdr = cmd.ExecuteReader();
                                while (rdr.Read())
                                {
                                    /// przygotowanie Json
                                    JsonObject bill = new JsonObject();
                                    bill.AddPair(new JsonPair("ID_ST", new JsonNumberValue(System.Convert.ToInt32(rdr["ID_ST"]))));
                                    bill.AddPair(new JsonPair("POZ_ST", new JsonNumberValue(System.Convert.ToInt32(rdr["POZ_ST"]))));
                                    bill.AddPair(new JsonPair("PROBNY", new JsonNumberValue(System.Convert.ToInt32(rdr["PROBNY"]))));
                                    bill.AddPair(new JsonPair("ID_UZ", new JsonNumberValue(Sesja.GetIdUz())));
                                    bill.AddPair(new JsonPair("KOMP", new JsonStringValue(Sesja.GetKomp())));
                                    bill.AddPair(new JsonPair("IL_OSOB", new JsonNumberValue(1)));
                                    AddJsonItems(System.Convert.ToInt32(rdr["ID_R"]), ref bill);

                                    JsonObject json0 = new JsonObject();
                                    json0.AddPair(new JsonPair("Podzial", bill));

                                    /// wysyłka rachunku
                                    string jsonstr0 = "";

                                    json0.Synthesis(ref jsonstr0, JsonValue.JsonCodeType.jctNone);
                                    string jsonstr1 = Sender(jsonstr0);

                                    JsonObject json1 = new JsonObject();
                                    json1.Analysis(ref jsonstr1, JsonValue.JsonCodeType.jctNone);

                                    int iStatus = Convert.ToInt32(json1.GetAsNumber("STATUS"));
                                    int iError = Convert.ToInt32(json1.GetAsNumber("ERROR"));
                                    string sError = json1.GetAsString("ERROR_MSG");

                                    if (iError > 0)
                                    {
                                        Mess.DoWarning("Podczas podziału rachunku wystąpił błąd (" + iError.ToString() + ") !");
                                    }
                                    else if (iStatus == 0)
                                    {
                                        // On success only DeleteIfNoItems and SetShipmentStatus
                                        // run; none of the Clear or Align calls used for
                                        // "Rachunek" are made here.
                                        Bills.DeleteIfNoItems(System.Convert.ToInt32(rdr["ID_R"]));
                                        Bills.SetShipmentStatus(System.Convert.ToInt32(rdr["ID_R"]), 0);
                                    }
                                    else if (iStatus == 2)
                                    {
                                        Bills.SetShipmentStatus(System.Convert.ToInt32(rdr["ID_R"]), 2);
                                    }
                                    else if (iStatus == 3)
                                    {
                                        Bills.SetShipmentStatus(System.Convert.ToInt32(rdr["ID_R"]), 3);
                                    }
                                    else if (iStatus == 13)
                                    {
                                        Bills.SetShipmentStatus(System.Convert.ToInt32(rdr["ID_R"]), 3);
                                    }
                                    else
                                    {
                                        Mess.DoWarning("Nieznany status !");
                                    }
                                    /// wysyłanie nie udane lub wysyłanie koniec kontraktu
                                    if ((iError != 0) || (iStatus != 0))
                                    {
                                        ok = false;
                                    }
                                }
                                rdr.Close();
                            }
                            catch (Exception ex)
                            {
                                Mess.DoWarning("Nastąpił problem z podziałem rachunku !");
                                ok = false;
                            }
                        }
                        while (false);
                    }
                }
                // This runs after all three queues or after a failed connection or licence check,
                // but never when AreBillsToSend found nothing.
                if (disconnect_after_send)
                {
                    Wifi.Disconnect(); /// rozłączanie z bazą
                }
            }

            return ok;
        }

        /// <summary>
        /// Sends a "Probny" request for the bill's table (GetTableId, GetTablePos) with ID_UZ and
        /// KOMP. On STATUS 0 it calls bill.IncPreAccount and then bill.Update, and STATUS 3 or 13
        /// set shipment status 3. It returns nothing, so a caller sees the outcome only through
        /// bill and the warnings. It neither checks the licence nor looks at queued bills, and it
        /// calls Wifi.Disconnect whether or not the connection succeeded.
        /// </summary>
        public static void PrintReceipt(Bill bill)
        {
            /// łączenie z bazą
            Wifi.Connect(15, false, false);
            if (Wifi.IsConnected())
            {
                // The do ... while (false) runs once and is never left early.
                do
                {
                    try
                    {
                        JsonObject json = new JsonObject();
                        json.AddPair(new JsonPair("ID_ST", new JsonNumberValue(bill.GetTableId())));
                        json.AddPair(new JsonPair("POZ_ST", new JsonNumberValue(bill.GetTablePos())));
                        json.AddPair(new JsonPair("ID_UZ", new JsonNumberValue(Sesja.GetIdUz())));
                        json.AddPair(new JsonPair("KOMP", new JsonStringValue(Sesja.GetKomp())));

                        JsonObject json0 = new JsonObject();
                        json0.AddPair(new JsonPair("Probny", json));

                        /// wysyłka żądania
                        string jsonstr0 = "";

                        json0.Synthesis(ref jsonstr0, JsonValue.JsonCodeType.jctNone);

                        string jsonstr1 = Sender(jsonstr0);

                        JsonObject json1 = new JsonObject();

                        json1.Analysis(ref jsonstr1, JsonValue.JsonCodeType.jctNone);

                        int iStatus = Convert.ToInt32(json1.GetAsNumber("STATUS"));
                        int iError = Convert.ToInt32(json1.GetAsNumber("ERROR"));
                        string sError = json1.GetAsString("ERROR_MSG");

                        // A positive ERROR only warns; bill is not changed.
                        if (iError > 0)
                        {
                            Mess.DoWarning("Podczas wydruku rachunku próbnego wystąpił błąd (" + iError.ToString() + ") !");
                        }
                        else if (iStatus == 0)
                        {
                            // These run only on STATUS 0 with no positive ERROR, so a failed
                            // request leaves bill's stored values as they were.
                            bill.IncPreAccount();
                            bill.Update();
                        }
                        else if (iStatus == 3)
                        {
                            Bills.SetShipmentStatus(bill.GetId(), 3);
                        }
                        else if (iStatus == 13)
                        {
                            Bills.SetShipmentStatus(bill.GetId(), 3);
                        }
                        else
                        {
                            // STATUS 2 has no branch in this method and gets this warning.
                            Mess.DoWarning("Nieznany status !");
                        }
                    }
                    catch (Exception ex)
                    {
                        // The catch covers exceptions from building, sending or parsing and from
                        // bill.IncPreAccount and bill.Update. After it, the method still
                        // disconnects.
                        Mess.DoWarning("Nastąpił problem z wydrukiem rachunku próbnego !");
                    }
                }
                while (false);
            }
            // Disconnects unconditionally, even when Wifi.IsConnected was false.
            Wifi.Disconnect(); /// rozłączanie z bazą
        }

        /// <summary>
        /// Sends a "Rozlicz" request with the bill's table, ID_UZ, KOMP and fPayFormId as ID_FO. It
        /// returns true only when the connection succeeded, nothing threw, ERROR was not positive
        /// and STATUS was 0. STATUS 3 or 13 set the bill's shipment status to 3 and still return
        /// false. Like PrintReceipt, it skips the licence check and always disconnects.
        /// </summary>
        public static bool Account(Bill bill, int fPayFormId)
        {
            bool ok = false;

            /// łączenie z bazą
            Wifi.Connect(15, false, false);
            if (Wifi.IsConnected())
            {
                do
                {
                    try
                    {
                        JsonObject json = new JsonObject();
                        json.AddPair(new JsonPair("ID_ST", new JsonNumberValue(bill.GetTableId())));
                        json.AddPair(new JsonPair("POZ_ST", new JsonNumberValue(bill.GetTablePos())));
                        json.AddPair(new JsonPair("ID_UZ", new JsonNumberValue(Sesja.GetIdUz())));
                        json.AddPair(new JsonPair("KOMP", new JsonStringValue(Sesja.GetKomp())));
                        json.AddPair(new JsonPair("ID_FO", new JsonNumberValue(fPayFormId)));

                        JsonObject json0 = new JsonObject();
                        json0.AddPair(new JsonPair("Rozlicz", json));

                        /// wysyłka żądania
                        string jsonstr0 = "";

                        json0.Synthesis(ref jsonstr0, JsonValue.JsonCodeType.jctNone);

                        string jsonstr1 = Sender(jsonstr0);

                        JsonObject json1 = new JsonObject();

                        json1.Analysis(ref jsonstr1, JsonValue.JsonCodeType.jctNone);

                        int iStatus = Convert.ToInt32(json1.GetAsNumber("STATUS"));
                        int iError = Convert.ToInt32(json1.GetAsNumber("ERROR"));
                        string sError = json1.GetAsString("ERROR_MSG");

                        // A positive ERROR, including Sender's 98 and 99, gives the same warning
                        // as an exception, so the warning text alone does not show which one
                        // happened.
                        if (iError > 0)
                        {
                            Mess.DoWarning("Nastąpił problem z rozliczeniem rachunku !");
                        }
                        else if (iStatus == 0)
                        {
                            // Only this branch sets ok; every other outcome returns the initial
                            // false.
                            ok = true;
                        }
                        else if (iStatus == 3)
                        {
                            Bills.SetShipmentStatus(bill.GetId(), 3);
                        }
                        else if (iStatus == 13)
                        {
                            Bills.SetShipmentStatus(bill.GetId(), 3);
                        }
                        else
                        {
                            Mess.DoWarning("Nieznany status !");
                        }
                    }
                    catch (Exception ex)
                    {
                        Mess.DoWarning("Nastąpił problem z rozliczeniem rachunku !");
                    }
                }
                while (false);
            }
            // Disconnects after every attempt, so the next call to Send, PrintReceipt or Account
            // connects again.
            Wifi.Disconnect(); /// rozłączanie z bazą

            return ok;
        }
        #endregion
    }
}
