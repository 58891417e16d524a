/*
 * Reads users' permission values from BLOKADA_FORMY (per payment form id) and from BLOKADA (per
 * operation name). Load caches the current session user's values for five payment form ids in
 * static fields. It therefore has to run once Sesja knows the user, and again after the user
 * changes. A missing row gives 0 in every lookup.
 */
using System.Data.SQLite;
using System;

namespace CyvoNo
{
    public class Uprawnienia
    {
        public static int pl_gotowka;
        public static int pl_przelew;
        public static int pl_karta;
        public static int pl_koszt_firmy;
        public static int pl_hotel;

        public static void Load()
        {
            pl_koszt_firmy = GetForPayform(99);
            pl_hotel = GetForPayform(49);
            pl_karta = GetForPayform(3);
            pl_gotowka = GetForPayform(1);
            pl_przelew = GetForPayform(2);
        }

        public static int GetForPayform(int fUserId, int fForm)
        {
            using (SQLiteCommand Komenda = glob.bazalite.CreateCommand())
            {
                Komenda.CommandText = "select UPR from BLOKADA_FORMY where (ID_UZ = @id_uz) and (ID_FO = @id_fo)";
                Komenda.Parameters.AddWithValue("@id_uz", fUserId);
                Komenda.Parameters.AddWithValue("@id_fo", fForm);
                using (SQLiteDataReader Czytnik = Komenda.ExecuteReader())
                    if (Czytnik.Read()) return Czytnik.GetInt32(0);
            }
            return 0;
        }

        public static int GetForPayform(int fForm)
        {
            return GetForPayform(Sesja.GetIdUz(), fForm);
        }

        public static int Get(int fUserId, string fOper)
        {
            using (SQLiteCommand Komenda = glob.bazalite.CreateCommand())
            {
                Komenda.CommandText = "select UPR from BLOKADA where (ID_UZ = @id_uz) and (OPER = @oper)";
                Komenda.Parameters.AddWithValue("@id_uz", fUserId);
                Komenda.Parameters.AddWithValue("@oper", fOper);
                using (SQLiteDataReader Czytnik = Komenda.ExecuteReader())
                    if (Czytnik.Read()) return Czytnik.GetInt32(0);
            }
            return 0;
        }

        public static int GetInt(string fOper)
        {
            return Get(Sesja.GetIdUz(), fOper);
        }
 
        public static bool Get(string fOper)
        {
            // Convert.ToBoolean returns true for any non-zero value, so 2 or -1 also give true,
            // while a missing row gives false.
            return System.Convert.ToBoolean(GetInt(fOper));
        }
    }
}
