/*
 * Caches two columns of USTAWIENIA, the card name and the mobile server address, in static fields.
 * Load has to run first; until then both getters return null. Each setter updates its cached field
 * and immediately writes the value to the database.
 */
using System;
using System.Data.SQLite;

namespace CyvoNo
{
    /// <summary>
    /// Connection settings from the USTAWIENIA row. Each setter writes its own column at once.
    /// </summary>
    class KonfiguracjaPolaczen
    {
        private static string KartaWiFi;
        private static string SerwerMobile;

        public static void Load()
        {
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "select CARD_NAME, SERVER_MOBILE from USTAWIENIA";
            SQLiteDataReader reader = cmd.ExecuteReader();
            // Only the first row read is used.
            reader.Read();
            KartaWiFi = Convert.ToString(reader["CARD_NAME"]);
            SerwerMobile = Convert.ToString(reader["SERVER_MOBILE"]);
            reader.Close();
        }

        public static string GetKartaWiFi()
        {
            return KartaWiFi;
        }

        public static void SetKartaWiFi(string fKartaWiFi)
        {
            KartaWiFi = fKartaWiFi;
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            // The update has no where clause, so it writes every row of USTAWIENIA.
            cmd.CommandText = "update USTAWIENIA set CARD_NAME = @card_name";
            cmd.Parameters.AddWithValue("@card_name", fKartaWiFi);
            cmd.ExecuteNonQuery();
        }

        public static string GetSerwerMobile()
        {
            return SerwerMobile;
        }

        public static void SetSerwerMobile(string fSerwerMobile)
        {
            SerwerMobile = fSerwerMobile;
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            // As with the card name, every row of USTAWIENIA is written.
            cmd.CommandText = "update USTAWIENIA set SERVER_MOBILE = @server_mobile";
            cmd.Parameters.AddWithValue("@server_mobile", fSerwerMobile);
            cmd.ExecuteNonQuery();
        }
    }
}
