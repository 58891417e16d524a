using System;
using System.IO;
using System.Windows.Forms;
using OrderServer;

namespace CyvoNo.Tests
{
    /// <summary>
    /// The terminal's database file beside the program, as each test needs it.
    /// </summary>
    static class Baza
    {
        public static readonly string Plik = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bonownik.db");
        static readonly string Wzor = Plik + ".wzor";
        static Serwer serwer;

        /// <summary>
        /// The main window on a database file that does not exist yet, with the server setting
        /// pointed at this machine.
        /// </summary>
        public static Okno_gl Nowa()
        {
            Zamknij();
            File.Delete(Plik);
            Okno_gl okno = new Okno_gl();
            KonfiguracjaPolaczen.SetSerwerMobile("127.0.0.1");
            return okno;
        }

        /// <summary>
        /// The stand-in ordering server, started once for all tests.
        /// </summary>
        public static void Serwer()
        {
            if (serwer == null)
            {
                serwer = new Serwer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "restauracja.sql"));
                serwer.Start(System.Net.IPAddress.Loopback, 2924);
            }
        }

        /// <summary>
        /// The main window on the restaurant's settings, downloaded once per run from the
        /// stand-in server through "Pobierz ustawienia".
        /// </summary>
        public static Okno_gl Restauracja()
        {
            if (serwer == null)
            {
                Serwer();
                Okno_gl okno = Nowa();
                okno.Show();
                Okna.Wykonaj(() => Okna.Klik(okno, "Pobierz ustawienia"));
                okno.Dispose();
                Zamknij();
                File.Copy(Plik, Wzor, true);
            }
            Zamknij();
            File.Copy(Wzor, Plik, true);
            return new Okno_gl();
        }

        /// <summary>
        /// Waiter 1 has every permission, waiter 2 none.
        /// </summary>
        public static void Zaloguj(int fIdUz)
        {
            Sesja.SetIdUz(fIdUz);
            Uprawnienia.Load();
        }

        /// <summary>
        /// A bill at table fNrStolika with one line of each article, saved as Rachunki saves it,
        /// then given fStatus.
        /// </summary>
        public static Bill Rachunek(int fNrStolika, int fStatus, params int[] fArtykuly)
        {
            Bill bill = new Bill();
            bill.InitNew(Tables.GetTableId(fNrStolika));
            foreach (int art in fArtykuly)
                bill.AddItem(art);
            bill.Update();
            Bills.SetShipmentStatus(bill.GetId(), fStatus);
            return bill;
        }

        /// <summary>
        /// Runs fTekst on the program's database with the values as @p0, @p1...; gives the first
        /// column of the first row.
        /// </summary>
        public static object Sql(string fTekst, params object[] fWartosci)
        {
            System.Data.SQLite.SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = fTekst;
            for (int i = 0; i < fWartosci.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, fWartosci[i]);
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Closes the program's connection for good: the program leaves readers open, which keep
        /// the file locked until they are collected.
        /// </summary>
        public static void Zamknij()
        {
            if (glob.bazalite != null)
                glob.bazalite.Close();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
