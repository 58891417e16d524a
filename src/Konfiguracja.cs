/*
 * Keeps program settings in static fields loaded from the SQLite connection glob.bazalite: five
 * on/off flags from USTAWIENIA and two price-level integers from SYSTEM and TEMP. Load must run
 * before the getters return stored values. Each setter changes one flag and at once writes all
 * five back through Save. The price-level fields are public and Save never writes them.
 */
using System;
using System.Data.SQLite;

namespace CyvoNo
{
    class Konfiguracja
    {
        private static bool HotelApp;
        private static bool WifiOn;
        private static bool BackToOrder;
        private static bool ShowHalls;
        private static bool ArticlesLikeOnPOS;

        public static int zmiana_poziomu_cen = 0;
        public static int poziom_cen = 0;

        public static void Load()
        {
            // Needs glob.bazalite to be an open connection.
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "select * from USTAWIENIA";
            SQLiteDataReader reader = cmd.ExecuteReader();
            // Only the first row of each table is read.
            reader.Read();

            // Convert.ToBoolean maps a stored 0 to false and any other number to true.
            HotelApp = Convert.ToBoolean(reader["HOTEL"]);
            WifiOn = Convert.ToBoolean(reader["WIFI_ON"]);
            BackToOrder = Convert.ToBoolean(reader["POWROT_DO_ZAMOW"]);
            ShowHalls = Convert.ToBoolean(reader["SALE_STOLY"]);
            ArticlesLikeOnPOS = Convert.ToBoolean(reader["LISTA_ART_JAK_POS"]);
            reader.Close();

            cmd.CommandText = "select * from SYSTEM";
            reader = cmd.ExecuteReader();
            reader.Read();
            zmiana_poziomu_cen = Convert.ToInt32(reader["ZMIANA_POZIOMU_CEN"]);
            reader.Close();

            cmd.CommandText = "select * from TEMP";
            reader = cmd.ExecuteReader();
            reader.Read();
            poziom_cen = Convert.ToInt32(reader["POZIOM_CEN"]);
            reader.Close();
        }

        public static void Save()
        {
            // Disposing the transaction rolls it back when the update throws before Commit.
            using (SQLiteTransaction st = glob.bazalite.BeginTransaction())
            {
                SQLiteCommand cmd = glob.bazalite.CreateCommand();
                cmd.Transaction = st;

                // There is no where clause, so every row of USTAWIENIA gets the same values.
                cmd.CommandText = "update USTAWIENIA";
                cmd.CommandText += " set HOTEL = @hotel";
                cmd.CommandText += ", WIFI_ON = @wifi_on";
                cmd.CommandText += ", POWROT_DO_ZAMOW = @powrot_do_zamow";
                cmd.CommandText += ", SALE_STOLY = @sale_stoly";
                cmd.CommandText += ", LISTA_ART_JAK_POS = @lista_art_jak_pos";

                // Each flag is stored as 1 or 0 through Convert.ToInt32(bool).
                cmd.Parameters.AddWithValue("@hotel", Convert.ToInt32(HotelApp));
                cmd.Parameters.AddWithValue("@wifi_on", Convert.ToInt32(WifiOn));
                cmd.Parameters.AddWithValue("@powrot_do_zamow", Convert.ToInt32(BackToOrder));
                cmd.Parameters.AddWithValue("@sale_stoly", Convert.ToInt32(ShowHalls));
                cmd.Parameters.AddWithValue("@lista_art_jak_pos", Convert.ToInt32(ArticlesLikeOnPOS));

                cmd.ExecuteNonQuery();
                st.Commit();
                cmd.Dispose();
            }
        }

        /// <summary>
        /// HotelApp has no setter, so Save writes back whatever Load read.
        /// </summary>
        public static bool GetHotelApp()
        {
            return HotelApp;
        }

        public static void SetWifiOn(bool fWifiOn)
        {
            WifiOn = fWifiOn;
            // Each setter persists immediately; if Save throws, the exception propagates after the
            // field has already changed.
            Save();
        }

        public static bool GetWifiOn()
        {
            return WifiOn;
        }

        public static void SetBackToOrder(bool fBackToOrder)
        {
            BackToOrder = fBackToOrder;
            Save();
        }

        public static bool GetBackToOrder()
        {
            return BackToOrder;
        }

        public static void SetArticlesLikeOnPOS(bool fArticlesLikeOnPOS)
        {
            ArticlesLikeOnPOS = fArticlesLikeOnPOS;
            Save();
        }

        public static bool GetArticlesLikeOnPOS()
        {
            return ArticlesLikeOnPOS;
        }

        public static void SetShowHalls(bool fShowHalls)
        {
            ShowHalls = fShowHalls;
            Save();
        }

        public static bool GetShowHalls()
        {
            return ShowHalls;
        }
    }
}
