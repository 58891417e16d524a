using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace CyvoNo.Tests
{
    public class StartTests
    {
        [Fact]
        public void PierwszyStartTworzyBazeIPokazujeOknoGlowne()
        {
            Okno_gl okno = Baza.Nowa();
            okno.Show();

            Assert.True(File.Exists(Baza.Plik));
            Assert.Equal("1.33", Wersja.GetVerBase());
            Assert.Equal("SOGA 1.33 z dnia 2013-02-25", Okna.Znajdz<Label>(okno, "labelWersja").Text);
            // Nothing downloaded yet: no login.
            Assert.False(Okna.Znajdz<Button>(okno, "buttonZaloguj").Enabled);
            Assert.True(Okna.Znajdz<Label>(okno, "labelDane").Visible);
            okno.Dispose();
        }

        [Fact]
        public void PobranieUstawienWypelniaTabeleIPozwalaSieZalogowac()
        {
            Baza.Serwer();
            Okno_gl okno = Baza.Nowa();
            okno.Show();

            var komunikaty = Okna.Wykonaj(() => Okna.Klik(okno, "Pobierz ustawienia"));

            Assert.Equal(new[] { "Ustawienia zostały zaimportowane !" }, komunikaty);
            Assert.True(Okna.Znajdz<Button>(okno, "buttonZaloguj").Enabled);
            Assert.False(Wersja.CzyNowaBaza());
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "select count(*) from TOWARY";
            Assert.Equal(16L, cmd.ExecuteScalar());
            cmd.CommandText = "select KOMENTARZ from KOMENTARZE where ID_KO = 3";
            Assert.Equal("Podać \"na ostro\"", cmd.ExecuteScalar());
            okno.Dispose();
        }
    }
}
