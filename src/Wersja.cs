/*
 * Holds the program's version values in static fields and manages the local SQLite database's
 * one-row PROGRAM table, which stores the database version, a data-current flag, a new-database
 * flag and a license number. Inicjacja fills the version values and must run before
 * AktualizacjaBazy, which compares the stored VER_BASE with nr_wersji_bazy.
 * StworzLokalnaBazeDanych builds a new database. AktualizacjaBazy moves an existing one through
 * older version numbers, reloads the two flags from PROGRAM into static fields and marks the base
 * for deletion on a mismatch or error. The Czy* getters return only those cached fields, which the
 * Set* methods keep in step with the table.
 */
namespace CyvoNo
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Data;
    using System.Data.SQLite;


    /// <summary>
    /// Klasa z danymi o wersji programu
    /// </summary>
    public class Wersja
    {
        /// <summary>
        /// Nazwa programu
        /// </summary>
        private static string program;

        /// <summary>
        /// Numer wersji
        /// </summary>
        private static string nr_wersji;

        /// <summary>
        /// Numer wersji bazy danych
        /// </summary>
        private static string nr_wersji_bazy;

        /// <summary>
        /// Data wersji podstawowej
        /// </summary>
        private static string data_wersji_podstawowej;

        /// <summary>
        /// Wersja z dnia
        /// </summary>
        private static string wersja_z_dnia;

        /// <summary>
        /// Czy pobrane ustawienia są aktualne
        /// </summary>
        private static bool dane_aktualne;

        /// <summary>
        /// Czy baza lokalna do usunięcia, bo starsza od programu lub nowsza od programu
        /// </summary>
        private static bool baza_do_usuniecia;

        /// <summary>
        /// Czy pobrać nową pustą lokalną bazę danych
        /// </summary>
        private static bool nowa_baza;

        /// <summary>
        /// Inicjacja danych o wersji
        /// </summary>
        public static void Inicjacja()
        {
            // nazwa programu
            program = "SOGA";

            // wersja z dnia
            wersja_z_dnia = "2013-02-25";

            // data wersji podstawowej
            data_wersji_podstawowej = "2013-02-25";

            // nr wersji
            nr_wersji = "1.33";

            // nr wersji bazy danych
            nr_wersji_bazy = "1.33";

            // pobrane ustawienia są aktualne
            dane_aktualne = true;

            // baza lokalna do usunięcia, bo starsza od programu lub nowsza od programu
            baza_do_usuniecia = false;
        }

        /// <summary>
        /// Ustawienie dane_aktualne
        /// </summary>
        /// <param name="daneakt"></param>
        public static void SetDaneAktualne(bool daneakt)
        {
            // The static field is set before the database is written, so if ExecuteNonQuery
            // throws, CzyDaneAktualne already reports the new value while the table still holds
            // the old one.
            dane_aktualne = daneakt;
            SQLiteCommand c = glob.bazalite.CreateCommand();
            // There is no WHERE clause, so every PROGRAM row is updated; StworzLokalnaBazeDanych
            // inserts exactly one. The bool is stored as 1 or 0 because AktualizacjaBazy reads the
            // column back with a test for exactly 1.
            c.CommandText = "update PROGRAM set DANE_AKTUALNE = @dane_aktualne";
            c.Parameters.AddWithValue("@dane_aktualne", daneakt ? 1 : 0);
            c.ExecuteNonQuery();
        }

        /// <summary>
        /// Ustawienie nowa_baza
        /// </summary>
        /// <param name="nowabaz"></param>
        public static void SetNowaBaza(bool nowabaz)
        {
            // Same order and same whole-table update as SetDaneAktualne, here for the NOWA_BAZA
            // flag.
            nowa_baza = nowabaz;
            SQLiteCommand c = glob.bazalite.CreateCommand();
            c.CommandText = "update PROGRAM set NOWA_BAZA = @nowa_baza";
            c.Parameters.AddWithValue("@nowa_baza", nowabaz ? 1 : 0);
            c.ExecuteNonQuery();
        }

        /// <summary>
        /// Czy dane są aktualne
        /// </summary>
        /// <returns></returns>
        public static bool CzyDaneAktualne()
        {
            // Returns the cached field, not the database value. It is true right after Inicjacja
            // and follows PROGRAM only after AktualizacjaBazy, StworzLokalnaBazeDanych or
            // SetDaneAktualne has run.
            return dane_aktualne;
        }

        /// <summary>
        /// Czy baza do usunięcia
        /// </summary>
        /// <returns></returns>
        public static bool CzyBazaDoUsuniecia()
        {
            // Only AktualizacjaBazy sets this to true, when it returns -1; Inicjacja resets it to
            // false.
            return baza_do_usuniecia;
        }

        /// <summary>
        /// Czy nowa baza
        /// </summary>
        /// <returns></returns>
        public static bool CzyNowaBaza()
        {
            // Inicjacja leaves this field untouched, so it stays false until
            // StworzLokalnaBazeDanych, SetNowaBaza or AktualizacjaBazy sets it.
            return nowa_baza;
        }

        /// <summary>
        /// Nazwa programu
        /// </summary>
        public static string NazwaProgramu()
        {
            // Returns null until Inicjacja has run, as do the other version getters below.
            return program;
        }

        /// <summary>
        /// Numer wersji
        /// </summary>
        /// <returns></returns>
        public static string NrWersji()
        {
            return nr_wersji;
        }

        /// <summary>
        /// Data wersji programu
        /// </summary>
        /// <returns></returns>
        public static string DataWersjiPodstawowej()
        {
            return data_wersji_podstawowej;
        }

        /// <summary>
        /// Data wersji programu w formacie RRRR-MM-DD
        /// </summary>
        /// <returns></returns>
        public static string WersjaZDnia()
        {
            return wersja_z_dnia;
        }

        /// <summary>
        /// Nr wersji bazy danych programu
        /// </summary>
        /// <returns></returns>
        public static string NrWersjiBazy()
        {
            return nr_wersji_bazy;
        }

        /// <summary>
        /// Stworzenie lokalnej bazy danych
        /// </summary>
        public static int StworzLokalnaBazeDanych()
        {
            // One command object is reused for every statement by replacing CommandText, and the
            // statements run strictly in order. The create table statements have no existence
            // check, so on a database that already has these tables the first one throws and the
            // rest are never created.
            SQLiteCommand c = glob.bazalite.CreateCommand();

            // USTAWIENIA is created and then given one row of default values by the insert that
            // follows, so it is not empty before any settings are stored.
            c.CommandText = "create table USTAWIENIA (SERVER_NAME national character varying(20)," +
                                                      "CARD_NAME national character varying(20), " +
                                                      "BASE_PATH national character varying(200), " + 
                                                      "HOTEL_PATH national character varying(200), " +
                                                      "HOTEL_SERVER_NAME national character varying(20), " +
                                                      "HOTEL integer, " +
                                                      "WIFI_ON integer, " + 
                                                      "SERVER_MOBILE national character varying(20), " +
                                                      "POWROT_DO_ZAMOW integer, " +
                                                      "SALE_STOLY integer, " +
                                                      "LISTA_ART_JAK_POS integer)";
            c.ExecuteNonQuery();
            c.CommandText = "insert into USTAWIENIA (SERVER_NAME, CARD_NAME, BASE_PATH, HOTEL_PATH, HOTEL_SERVER_NAME, HOTEL, WIFI_ON, SERVER_MOBILE, POWROT_DO_ZAMOW, SALE_STOLY, LISTA_ART_JAK_POS) values('192.168.1.1', '', 'c:\\Program Files\\Lorrerio\\SOGA\\Baza\\gastro.fdb', 'c:\\Program Files\\Lorrerio\\SOHO\\Baza\\hotel.fdb', '192.168.1.1', 0, 0, '192.168.1.1', 1, 1, 0)";
            c.ExecuteNonQuery();

            // SYSTEM and TEMP are also single-row tables, seeded with 0 and 1 respectively.
            c.CommandText = "create table SYSTEM (ZMIANA_POZIOMU_CEN integer)";
            c.ExecuteNonQuery();
            c.CommandText = "insert into SYSTEM (ZMIANA_POZIOMU_CEN) values(0)";
            c.ExecuteNonQuery();

            c.CommandText = "create table TEMP (POZIOM_CEN integer)";
            c.ExecuteNonQuery();
            c.CommandText = "insert into TEMP (POZIOM_CEN) values(1)";
            c.ExecuteNonQuery();

            // SALE and the tables after it up to EKRANY are created empty; only USTAWIENIA,
            // SYSTEM, TEMP and PROGRAM receive rows here.
            c.CommandText = "create table SALE (ID_SA integer not null primary key, NAZWA_SA national character varying(50), KOLOR_SA integer not null, NR_SA integer not null)";
            c.ExecuteNonQuery();

            c.CommandText = "create table STOLY (ID_ST integer not null primary key, ID_SA integer not null, NR_ST integer, X_ST integer, Y_ST integer, KOLOR_ST integer not null, NAZWA_ST national character varying(20))";
            c.ExecuteNonQuery();

            // RACHUNKI and POZRACH use autoincrement keys, so SQLite assigns ID_R and ID_POZRACH
            // itself. POZRACH also carries ID_R, indexed by IN_POZRACH_ID_R for lookups on that
            // column.
            c.CommandText = "create table RACHUNKI (ID_R integer primary key autoincrement, ID_RACH integer default 0, ID_FO integer default 0, NR integer, CALY_NR national character varying(14), ID_ST integer, POZ_ST integer, ID_UZ integer, WART_BU numeric(10,2) default 0, STATUS integer default 0, PROBNY integer default 0, POP_ID_ST integer default 0, POP_POZ_ST integer default 0)";
            c.ExecuteNonQuery();

            c.CommandText = "create table FORMY (ID_FO integer not null primary key, NAZWA_FO national character varying(14), TYP_FO integer default 0 not null, ID_WL integer default 0 not null, POS integer not null)";
            c.ExecuteNonQuery();

            c.CommandText = "create table GRUPY (ID_GR integer not null primary key, NAZWA_GR national character varying(20))";
            c.ExecuteNonQuery();

            c.CommandText = "create table KOMENTARZE (ID_KO integer not null primary key, KOMENTARZ national character varying(20))";
            c.ExecuteNonQuery();

            c.CommandText = "create table POZRACH (ID_POZRACH integer primary key autoincrement, ID_R integer not null, NR_POZ integer, NR_POZ_KOR integer, DOD integer default 1, POZIOM integer default 0, ID_TW integer default 0, ID_TW_POP integer default 0, ILOSC numeric(10,3) default 0, WART_JN numeric(10,2) default 0, KOD_VAT national character varying(1), WART_JB numeric(10,2) default 0, VAT_P numeric(10,2) default 0, UPUST_P numeric(10,2) default 0, WART_NU numeric(10,2) default 0, WART_BU numeric(10,2) default 0, WART_VU numeric(10,2) default 0, UWAGI_POZ national character varying(40), UPUST_KW numeric(10,2) default 0, ZN_WAGA integer default 0, ZN_CENA integer default 0, PRIORYTET integer default 0, ILOSC_POP numeric(10,3) default 0, WART_JB_POP numeric(10,2) default 0, STR national character varying(1), POM integer default 0)";
            c.ExecuteNonQuery();
            c.CommandText = "create index IN_POZRACH_ID_R on POZRACH (ID_R)";
            c.ExecuteNonQuery();

            // TOWARY holds five sale-price columns CENA_SP_B_1 to CENA_SP_B_5 and is indexed on
            // ID_TW, ID_GR, KOD_TW and TYP_TW by the statements below.
            c.CommandText = "create table TOWARY (ID_TW integer not null primary key, TYP_TW national character varying(1), NAZWA_TW national character varying(40), KOD_TW national character varying(20), KOD_VAT national character varying(1), VAT_P numeric(10,2), ID_GR integer not null, ZN_WAGA integer default 0 not null, ZN_CENA integer default 0 not null, PRIORYTET integer default 0, CENA_SP_B_1 numeric(10,2) default 0 not null, CENA_SP_B_2 numeric(10,2) default 0 not null, CENA_SP_B_3 numeric(10,2) default 0 not null, CENA_SP_B_4 numeric(10,2) default 0 not null, CENA_SP_B_5 numeric(10,2) default 0 not null, ID_GRZA integer default 0, ID_DR integer not null, PLU integer)";
            c.ExecuteNonQuery();
            c.CommandText = "create index IN_TOWARY_ID_TW on TOWARY (ID_TW)";
            c.ExecuteNonQuery();
            c.CommandText = "create index IN_TOWARY_ID_GR on TOWARY (ID_GR)";
            c.ExecuteNonQuery();
            c.CommandText = "create index IN_TOWARY_KOD_TW on TOWARY (KOD_TW)";
            c.ExecuteNonQuery();
            c.CommandText = "create index IN_TOWARY_TYP_TW on TOWARY (TYP_TW)";
            c.ExecuteNonQuery();

            c.CommandText = "create table UZYTKOWNICY (ID_UZ integer not null primary key, KOD_UZ national character varying(3), NAME national character varying(30), PASS_POCKET national character varying(20), STATUS national character varying(20))";
            c.ExecuteNonQuery();

            c.CommandText = "create table BLOKADA (ID_UZ integer, OPER national character varying(8), UPR integer default 0)";
            c.ExecuteNonQuery();

            c.CommandText = "create table BLOKADA_FORMY (ID_UZ integer, ID_FO integer, UPR integer default 0)";
            c.ExecuteNonQuery();

            c.CommandText = "create table HAPPY_HOURS (DT integer default 1 not null, GODZ integer default 0 not null, POZIOM integer default 1 not null)";
            c.ExecuteNonQuery();

            c.CommandText = "create table POZZEST (ID_TW integer not null, POZIOM integer not null, POMIN integer default 0 not null, KONIEC integer default 0 not null)";
            c.ExecuteNonQuery();

            c.CommandText = "create table RECEPTURY (ID_ASORT integer not null, ID_SKLAD integer not null, NR_POZ integer not null, ILOSC numeric(10,3) default 0 not null, POZIOM integer default 0 not null)";
            c.ExecuteNonQuery();

            c.CommandText = "create table GRUPY_ZAMIANA (ID_GRZA integer not null primary key, TYP_GRZA nvarchar(1), SPOS_DOPL integer not null, WART_DOPL numeric(10,2) default 0 not null)";
            c.ExecuteNonQuery();
            c.CommandText = "create table ZAMIENNIKI (ID_GRZA integer not null, ID_TW integer not null)";
            c.ExecuteNonQuery();

            c.CommandText = "create table EKRANY (NR_EK integer not null, X_KL integer not null, Y_KL integer not null, NAZWA_KL national character varying(20), FUN integer not null, PAR_1 integer not null, PAR_2 integer not null)";
            c.ExecuteNonQuery();

            // PROGRAM is created last. Its single row is what GetVerBase, GetNrLic, SetNrLic, the
            // Set* methods and AktualizacjaBazy read and update without a WHERE clause.
            c.CommandText = "create table PROGRAM (VER_BASE national character varying(10), DANE_AKTUALNE integer, NOWA_BAZA integer, NR_LIC national character varying(20))";
            c.ExecuteNonQuery();
            // The version is written as the numeric literal 1.33. The column's declared type
            // contains CHAR, so SQLite's text affinity stores it as the text '1.33', which
            // GetVerBase then reads with GetString. The row starts with DANE_AKTUALNE 0 and
            // NOWA_BAZA 1.
            c.CommandText = "insert into PROGRAM (VER_BASE, DANE_AKTUALNE, NOWA_BAZA, NR_LIC) values(1.33, 0, 1, 'X0000-00001')";
            c.ExecuteNonQuery();

            // Mirrors the flags just inserted into PROGRAM, so the Czy* getters agree with the
            // table without a reload.
            dane_aktualne = false;
            nowa_baza = true;

            // Always returns 1; a failure shows up as an exception from ExecuteNonQuery, not as a
            // return code.
            return 1;
        }

        /// <summary>
        /// Pobranie numeru licencji
        /// </summary>
        /// <returns></returns>
        public static string GetNrLic()
        {
            // Reads only the first row of PROGRAM. The result of Read is not checked, so an empty
            // table makes GetString throw rather than return null.
            SQLiteCommand c = glob.bazalite.CreateCommand();
            c.CommandText = "select NR_LIC from PROGRAM";
            SQLiteDataReader rdr = c.ExecuteReader();
            rdr.Read();
            string nr_lic = rdr.GetString(0);
            rdr.Close();
            return nr_lic;
        }

        /// <summary>
        /// Ustawienie numeru licencji
        /// </summary>
        /// <param name="nr_lic"></param>
        public static void SetNrLic(string nr_lic)
        {
            // Sets NR_LIC on every PROGRAM row. The value is bound as a parameter, so quotes
            // inside nr_lic reach the column unchanged.
            SQLiteCommand c = glob.bazalite.CreateCommand();
            c.Parameters.Clear();
            c.CommandText = "update PROGRAM set NR_LIC = @nr_lic";
            c.Parameters.AddWithValue("@nr_lic", nr_lic);
            c.ExecuteNonQuery();
        }

        /// <summary>
        /// Pobranie wersji bazy danych
        /// </summary>
        /// <returns></returns>
        public static string GetVerBase()
        {
            // Same single-row read as GetNrLic. AktualizacjaBazy relies on any exception thrown
            // here, for example from a missing PROGRAM table, to reach its catch branch.
            SQLiteCommand c = glob.bazalite.CreateCommand();
            c.CommandText = "select VER_BASE from PROGRAM";
            SQLiteDataReader rdr = c.ExecuteReader();
            rdr.Read();
            string ver_base = rdr.GetString(0);
            rdr.Close();
            return ver_base;
        }

        /// <summary>
        /// Aktualizacja lokalnej bazy danych
        /// </summary>
        /// <returns></returns>
        public static int AktualizacjaBazy()
        {
            // Result code: 0 when no migration step ran and the versions match, 1 when at least
            // one step ran and the final version matches, and -1 on a version mismatch or any
            // exception.
            int res_akt = 0;

            try
            {
                // Inicjacja must already have set nr_wersji_bazy, because the comparisons at the
                // end of this block read it.
                string ver_base = GetVerBase();
                SQLiteCommand c;

                // 1.29 --> 1.32
                if (string.Compare(ver_base, "1.29") == 0)
                {
                    c = glob.bazalite.CreateCommand();
                    c.Parameters.Clear();
                    // Each step rewrites the version and resets both flags to 0, so the reload
                    // below leaves CzyDaneAktualne and CzyNowaBaza false after any migration.
                    c.CommandText = "update PROGRAM set VER_BASE = 1.32, DANE_AKTUALNE = 0, NOWA_BAZA = 0";
                    c.ExecuteNonQuery();
                    // The local variable advances too, so the next if sees "1.32". A 1.29 base
                    // therefore passes through both steps in one call: "1.29" becomes "1.32", then
                    // "1.33", and res_akt is 1.
                    ver_base = "1.32";
                    res_akt = 1;
                }

                // 1.32 --> 1.33
                if (string.Compare(ver_base, "1.32") == 0)
                {
                    c = glob.bazalite.CreateCommand();
                    c.Parameters.Clear();
                    c.CommandText = "update PROGRAM set VER_BASE = 1.33, DANE_AKTUALNE = 0, NOWA_BAZA = 0";
                    c.ExecuteNonQuery();
                    ver_base = "1.33";
                    res_akt = 1;
                }

                // The information message appears only when at least one migration step ran.
                if (res_akt == 1)
                {
                    Mess.DoInformation("Uaktualniono lokalną bazę danych !");
                }

                // The flags are read after the migrations, so the static fields receive the values
                // the updates above reset. Any stored value other than 1 counts as false.
                c = glob.bazalite.CreateCommand();
                c.Parameters.Clear();
                c.CommandText = "select DANE_AKTUALNE, NOWA_BAZA from PROGRAM";
                SQLiteDataReader rdr = c.ExecuteReader();
                rdr.Read();
                dane_aktualne = rdr.GetInt32(0) == 1;
                nowa_baza = rdr.GetInt32(1) == 1;
                rdr.Close();

                // string.Compare is a culture-sensitive text comparison, not a numeric one; for
                // equal-length values like these it orders character by character. For example,
                // "1.20" against "1.33" is negative, which gives the older-base warning and
                // overwrites res_akt even if a migration step ran.
                if (string.Compare(ver_base, nr_wersji_bazy) < 0)
                {
                    Mess.DoWarning("Wersja bazy danych bonownika jest starsza niż używana aplikacja ! Zamknij aplikację, usuń plik bazy danych bonownika, a następnie ponownie uruchom program SOGA mobile i pobierz ustawienia !");
                    res_akt = -1;
                }

                // A stored version above the program's, such as "1.34", gives the newer-base
                // warning. An exact match leaves res_akt unchanged.
                if (string.Compare(ver_base, nr_wersji_bazy) > 0)
                {
                    Mess.DoWarning("Wersja bazy danych bonownika jest nowsza niż używana aplikacja ! Zamknij aplikację i zainstaluj jej nowszą wersję !");
                    res_akt = -1;
                }

            }
            catch (Exception)
            {
                // Any exception in the block, including one from GetVerBase on a missing PROGRAM
                // table or row, gets the same older-base message as a version below
                // nr_wersji_bazy.
                Mess.DoWarning("Wersja bazy danych bonownika jest starsza niż używana aplikacja ! Zamknij aplikację, usuń plik bazy danych bonownika, a następnie ponownie uruchom program SOGA mobile i pobierz ustawienia !");
                res_akt = -1;
            }

            // On -1 the cached flags are forced to delete-base, not-new and not-current, whatever
            // was just read from PROGRAM. These values stay in memory and are not written back to
            // the table.
            if (res_akt == -1)
            {
                baza_do_usuniecia = true;
                nowa_baza = false;
                dane_aktualne = false;
            }

            return res_akt;
        }

    }

}
