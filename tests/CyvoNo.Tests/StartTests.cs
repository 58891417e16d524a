/*
 * Covers the program's start window, database version handling, settings download, JSON messages,
 * saved settings, login and the WiFi card. Each test prepares the local database through Baza,
 * either as a new one or as a rebuilt restaurant, and then creates Okno_gl and checks its buttons
 * and labels. Steps that raise message boxes run through Okna.Wykonaj. Baza.Zamknij is called
 * before a second Okno_gl is built, so that window reads the database file afresh and sees what
 * the previous steps wrote.
 */
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CyvoNo.Tests
{
    public class StartTests
    {
        [Fact]
        public void PierwszyStartTworzyBazeIPokazujeOknoGlowne()
        {
            // Baza.Nowa starts with no database, and the test checks that the file exists once the
            // window is built.
            Okno_gl okno = Baza.Nowa();
            okno.Show();

            Assert.True(File.Exists(Baza.Plik));
            Assert.Equal("1.33", Wersja.GetVerBase());
            Assert.Equal(Wersja.NazwaProgramu() + " 1.33 z dnia 2013-02-25", Okna.Znajdz<Label>(okno, "labelWersja").Text);
            // Nothing downloaded yet: no login.
            Assert.False(Okna.Znajdz<Button>(okno, "buttonZaloguj").Enabled);
            Assert.True(Okna.Znajdz<Label>(okno, "labelDane").Visible);
            okno.Dispose();
        }

        [Fact]
        public void BazaInnejWersjiJestUaktualnianaLubBlokujeProgram()
        {
            Baza.Restauracja().Dispose();
            // The stored database version is set below the program's 1.33 to force the upgrade.
            // Zamknij makes the next Okno_gl reopen the database and read that version.
            Baza.Sql("update PROGRAM set VER_BASE = '1.32'");
            Baza.Zamknij();
            Okno_gl okno = null;

            Assert.Equal(new[] { "Uaktualniono lokalną bazę danych !" }, Okna.Wykonaj(() => okno = new Okno_gl()));
            // After an upgrade the settings must be downloaded again.
            Assert.False(Okna.Znajdz<Button>(okno, "buttonZaloguj").Enabled);
            Assert.True(Okna.Znajdz<Button>(okno, "buttonPobierz").Enabled);
            okno.Dispose();

            // A version above 1.33 blocks the program. Even with DANE_AKTUALNE set, both login and
            // download stay disabled.
            Baza.Sql("update PROGRAM set VER_BASE = '1.40', DANE_AKTUALNE = 1");
            Baza.Zamknij();
            Assert.Equal(new[] { "Wersja bazy danych bonownika jest nowsza niż używana aplikacja ! Zamknij aplikację i zainstaluj jej nowszą wersję !" },
                Okna.Wykonaj(() => okno = new Okno_gl()));
            Assert.False(Okna.Znajdz<Button>(okno, "buttonZaloguj").Enabled);
            Assert.False(Okna.Znajdz<Button>(okno, "buttonPobierz").Enabled);
            okno.Dispose();
        }

        [Fact]
        public void PobranieUstawienWypelniaTabeleIPozwalaSieZalogowac()
        {
            Baza.Serwer();
            Okno_gl okno = Baza.Nowa();
            okno.Show();

            // On a system whose numbers have a decimal point.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            var komunikaty = Okna.Wykonaj(() => Okna.Klik(okno, "Pobierz ustawienia"));
            // Set back to null right after the click, so later code runs under the default culture
            // again.
            CultureInfo.DefaultThreadCurrentCulture = null;

            Assert.Equal(new[] { "Ustawienia zostały zaimportowane !" }, komunikaty);
            // The imported price reads back as 8,5 even under the invariant culture, so numbers
            // from the download are not misread.
            Assert.Equal(8.5, System.Convert.ToDouble(Baza.Sql("select CENA_SP_B_1 from TOWARY where ID_TW = 1")));
            Assert.True(Okna.Znajdz<Button>(okno, "buttonZaloguj").Enabled);
            Assert.False(Wersja.CzyNowaBaza());
            Assert.Equal(16L, Baza.Sql("select count(*) from TOWARY"));
            // The stored comment keeps its quotation marks.
            Assert.Equal("Podać \"na ostro\"", Baza.Sql("select KOMENTARZ from KOMENTARZE where ID_KO = 3"));
            okno.Dispose();
        }

        [Fact]
        public void PobranieUstawienPrzerwanePrzezSerwerZostawiaDotychczasowe()
        {
            Okno_gl okno = Baza.Restauracja();
            okno.Show();
            // A server on another address of this machine that reads the request and hangs up.
            TcpListener serwer = new TcpListener(IPAddress.Parse("127.0.0.2"), 2924);
            serwer.Start();
            // The listener thread reads until the request's end marker has arrived. The using
            // block then closes the connection without sending any reply.
            new Thread(() =>
            {
                using (TcpClient klient = serwer.AcceptTcpClient())
                {
                    byte[] bufor = new byte[4096];
                    string zadanie = "";
                    while (!zadanie.Contains("\nEOT:\n"))
                        zadanie += Encoding.UTF8.GetString(bufor, 0, klient.GetStream().Read(bufor, 0, bufor.Length));
                }
            }).Start();
            // The program is pointed at the listener before the click. Stop after the click
            // releases port 2924.
            KonfiguracjaPolaczen.SetSerwerMobile("127.0.0.2");

            var komunikaty = Okna.Wykonaj(() => Okna.Klik(okno, "Pobierz ustawienia"));
            serwer.Stop();

            Assert.Equal(new[] { "Wystąpił błąd podczas importu danych !" }, komunikaty);
            // The two halls already in SALE are still there after the failed import.
            Assert.Equal(2L, Baza.Sql("select count(*) from SALE"));
            okno.Dispose();
        }

        [Fact]
        public void KomunikatyJsonZeZnakamiSpecjalnymi()
        {
            // The JSON escapes turn into one backslash, a line break and the letter ą.
            string odpowiedz = "{\n  \"TEKST\": \"C:\\\\dane\\n\\u0105\",\n  \"OK\": true\n}";
            JsonObject jo = new JsonObject();
            Assert.True(jo.Analysis(ref odpowiedz, JsonValue.JsonCodeType.jctNone));
            Assert.Equal("C:\\dane\ną", jo.GetAsString("TEKST"));
            Assert.True(jo.GetAsBoolean("OK"));

            // A comment that ends with a backslash goes out and comes back whole.
            JsonObject komentarz = new JsonObject();
            komentarz.AddPair(new JsonPair("UWAGI", new JsonStringValue("bez \"ostrego\" \\")));
            string tekst = "";
            // Synthesis writes the object into tekst and Analysis parses it back, so both escape
            // directions are covered for quotes and a trailing backslash.
            komentarz.Synthesis(ref tekst, JsonValue.JsonCodeType.jctNone);
            JsonObject odczyt = new JsonObject();
            odczyt.Analysis(ref tekst, JsonValue.JsonCodeType.jctNone);
            Assert.Equal("bez \"ostrego\" \\", odczyt.GetAsString("UWAGI"));
        }

        [Fact]
        public void UstawieniaZapisaneSaOdczytanePoPonownymStarcie()
        {
            Okno_gl okno = Baza.Nowa();
            okno.Show();
            TextBox serwer = Okna.Znajdz<TextBox>(okno, "textBoxSerwer");

            serwer.Text = "serwer.lokalny";
            Assert.Equal(new[] { "Nieprawidłowy adres serwera !" }, Okna.Wykonaj(() => Okna.Klik(okno, "Zapisz")));
            serwer.Text = "127.0.0.9";
            Assert.Empty(Okna.Wykonaj(() => Okna.Klik(okno, "Zapisz")));
            // The check boxes are changed after Zapisz, yet the checks after the restart expect
            // all four changes stored.
            Okna.Znajdz<CheckBox>(okno, "checkBoxWifiOn").Checked = true;
            Okna.Znajdz<CheckBox>(okno, "checkBoxBackToOrder").Checked = false;
            Okna.Znajdz<CheckBox>(okno, "checkBoxShowHalls").Checked = false;
            Okna.Znajdz<CheckBox>(okno, "checkBoxArticlesLikeOnPOS").Checked = true;
            okno.Dispose();
            // Zamknij before the new Okno_gl makes it read the settings from the file afresh.
            Baza.Zamknij();

            okno = new Okno_gl();
            Assert.Equal("127.0.0.9", Okna.Znajdz<TextBox>(okno, "textBoxSerwer").Text);
            Assert.True(Okna.Znajdz<CheckBox>(okno, "checkBoxWifiOn").Checked);
            Assert.False(Okna.Znajdz<CheckBox>(okno, "checkBoxBackToOrder").Checked);
            Assert.False(Okna.Znajdz<CheckBox>(okno, "checkBoxShowHalls").Checked);
            Assert.True(Okna.Znajdz<CheckBox>(okno, "checkBoxArticlesLikeOnPOS").Checked);
            okno.Dispose();
        }

        [Fact]
        public void LogowanieHaslemIWylogowanie()
        {
            Okno_gl okno = Baza.Restauracja();
            okno.Show();
            TextBox haslo = Okna.Znajdz<TextBox>(okno, "textBoxHaslo");

            haslo.Text = "9999";
            // A wrong password raises one message box and opens nothing.
            Assert.Equal(new[] { "Nieprawidłowe hasło !" }, Okna.Wykonaj(() => Okna.Klik(okno, "Zaloguj")));

            haslo.Text = "2222";
            string kelner = null;
            // With 2222 the login opens the bills window modally. Its Wyloguj closes it, resets
            // the session user to 0 and empties the password box.
            Okna.Wykonaj(() => Okna.Klik(okno, "Zaloguj"), rachunki =>
            {
                kelner = Okna.Znajdz<Label>(rachunki, "labelKelner").Text;
                Okna.Klik(rachunki, "Wyloguj");
            });

            Assert.Equal("Kelner - Jan Kowalski", kelner);
            Assert.Equal(0, Sesja.GetIdUz());
            Assert.Equal("", haslo.Text);
            okno.Dispose();
        }

        [Fact]
        public void KartaWiFiJestWlaczanaIWylaczanaPoNazwie()
        {
            Baza.Restauracja().Dispose();

            KonfiguracjaPolaczen.SetKartaWiFi("lo");
            // glob.ada is cleared, so Wifi.On has to find the card again from the stored name lo.
            glob.ada = null;
            Wifi.On();
            Assert.Equal("lo", glob.ada.Name);
            Wifi.Off();

            // The stored card name survives a new session.
            Sesja.Init();
            Assert.Equal("lo", KonfiguracjaPolaczen.GetKartaWiFi());

            // A link check in the background leaves the terminal's own connection open.
            Wifi.Connect(15, false, false);
            // The connection is opened before Sender is called and closed by Disconnect at the
            // end.
            Wifi.Connect(0, true, true);
            Assert.Contains("naglowek", MobileClient.Sender("{\"Import\":{\"Tabela\":\"SALE\"}}"));
            Wifi.Disconnect();
        }
    }
}
