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
        static readonly string Adres = System.Environment.GetEnvironmentVariable("SERWER_TESTOW") ?? "127.0.0.1";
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
            KonfiguracjaPolaczen.SetSerwerMobile(Adres);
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
                serwer.Start(System.Net.IPAddress.Parse(Adres), 2924);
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

        static void Zamknij()
        {
            if (glob.bazalite != null)
                glob.bazalite.Close();
        }
    }
}
