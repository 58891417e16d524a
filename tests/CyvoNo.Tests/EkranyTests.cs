/*
 * Drives the order screens end to end through the Okna helpers, with waiter 1 logged in. The
 * database is a fresh copy that Baza makes from its template, so SQL changes one test makes don't
 * reach the next. The tests cover adding articles from the group list and from screens laid out
 * like the POS, and the price shown and charged per price level and during happy hours. They also
 * cover whether Ekrany closes itself after an addition, and comments on a line and on a set
 * component.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CyvoNo.Tests
{
    public class EkranyTests
    {
        /// <summary>
        /// The order of a new bill at table 1, as Rachunki opens it.
        /// </summary>
        static Zamowienie NowyRachunek(out Bill fRach)
        {
            Baza.Restauracja();
            Baza.Zaloguj(1);
            fRach = new Bill();
            fRach.InitNew(Tables.GetTableId(1));
            Zamowienie z = new Zamowienie(fRach);
            z.Show();
            return z;
        }

        static int Wiersz(ListView fLista, string fTekst)
        {
            // First throws InvalidOperationException when no row has the text, so a missing
            // article fails the test at once.
            return fLista.Items.Cast<ListViewItem>().First(i => i.Text == fTekst).Index;
        }

        static void Aktywuj(ListView fLista, string fTekst)
        {
            Okna.Dotknij(fLista, Wiersz(fLista, fTekst));
        }

        /// <summary>
        /// The form's result as it was; closes it with "Zamknij" when it stayed open.
        /// </summary>
        static DialogResult Zamknij(Form f)
        {
            // Read before any click, so None tells the caller that the form was still open after
            // the step it ran.
            DialogResult r = f.DialogResult;
            if (r == DialogResult.None)
                Okna.Klik(f, "Zamknij");
            return r;
        }

        static string[] Skladniki(BillItem fPozycja)
        {
            return fPozycja.GetItems().Select(s => s.GetArtId() + "/" + s.GetLevel() + "/" + s.GetQuantity()).ToArray();
        }

        [Fact]
        public void NowaPozycjaDodajeArtykulyZListyIZEkranow()
        {
            Bill rach;
            Zamowienie z = NowyRachunek(out rach);
            Konfiguracja.SetBackToOrder(false);
            Konfiguracja.SetArticlesLikeOnPOS(false);
            // The first pass adds through the group list, the second below through the screen
            // layout.
            Okna.Wykonaj(() => Okna.Klik(z, "Nowa pozycja"), f =>
            {
                ListView lista = Okna.Znajdz<ListView>(f, "listView1");
                Aktywuj(lista, "Pizze i zestawy");
                Aktywuj(lista, "Zestaw obiadowy");
                Aktywuj(lista, "Pizza Margherita");
                Okna.Klik(f, "Wstecz");
                Aktywuj(lista, "Napoje");
                Aktywuj(lista, "Kawa czarna");
                Okna.Klik(f, "Zamknij");
            });

            Konfiguracja.SetArticlesLikeOnPOS(true);
            bool miesciSie = false;
            Okna.Wykonaj(() => Okna.Klik(z, "Nowa pozycja"), f =>
            {
                Okna.Klik(f, "Dania");
                Panel ekran = Okna.Znajdz<Panel>(f, "panel1");
                // True only if every button of the screen lies wholly inside the panel's client
                // area.
                miesciSie = ekran.Controls.Cast<Control>().All(b => ekran.ClientRectangle.Contains(b.Bounds));
                Okna.Klik(f, "Schabowy");
                Okna.Klik(f, "Wstecz");
                Okna.Klik(f, "Herbata");
                Okna.Klik(f, "Zamknij");
            });

            Assert.True(miesciSie);
            // The ids follow the order of the taps: set and pizza, then coffee from the list, then
            // the two screen articles.
            Assert.Equal(new[] { 10, 20, 1, 3, 2 }, rach.GetItems().Select(i => i.GetArtId()));
            // The set: the first option of each level, priced from its components (9 + 21).
            Assert.Equal(new[] { "11/1/1", "13/2/1" }, Skladniki(rach.GetItem(1)));
            Assert.Equal(30m, rach.GetItem(1).GetGross());
            Assert.Equal(new[] { "32/0/1", "30/1/1", "31/1/1" }, Skladniki(rach.GetItem(2)));
            Assert.Equal("101,50", Okna.Znajdz<Label>(z, "label3").Text);
            z.Dispose();
        }

        [Fact]
        public void CenaWedlugPoziomuTerminalaLubHappyHours()
        {
            Bill rach;
            NowyRachunek(out rach).Dispose();
            Konfiguracja.SetBackToOrder(true);
            Konfiguracja.SetArticlesLikeOnPOS(false);
            // With no happy-hour rows, the first checks use the terminal's own price level.
            Baza.Sql("delete from HAPPY_HOURS");
            Func<string> kawa = () =>
            {
                string cena = "";
                // Opens Ekrany modally, reads the price the list shows for the coffee, adds it and
                // returns that price next to the bill line's unit price, so each assertion checks
                // that list and bill agree.
                Okna.Wykonaj(() => new Ekrany(rach).ShowDialog(), f =>
                {
                    ListView lista = Okna.Znajdz<ListView>(f, "listView1");
                    Aktywuj(lista, "Napoje");
                    cena = lista.Items[Wiersz(lista, "Kawa czarna")].SubItems[1].Text;
                    Aktywuj(lista, "Kawa czarna");
                    Zamknij(f);
                });
                return cena + " " + rach.GetItems().Last().GetUnitGrossPrice().ToString("#0.00");
            };

            Assert.Equal("8,50 8,50", kawa());
            Baza.Sql("update TEMP set POZIOM_CEN = 2");
            Konfiguracja.Load();
            Assert.Equal("6,50 6,50", kawa());
            // Happy hours replace the terminal's level; no row for this hour gives level 1.
            Baza.Sql("update SYSTEM set ZMIANA_POZIOMU_CEN = 1");
            Konfiguracja.Load();
            Assert.Equal("8,50 8,50", kawa());
            // DayOfWeek counts Sunday as 0; the row matches the current weekday and hour and sets
            // level 3.
            Baza.Sql("insert into HAPPY_HOURS (DT, GODZ, POZIOM) values (@p0, @p1, 3)", (int)DateTime.Today.DayOfWeek, DateTime.Now.Hour);
            Assert.Equal("6,00 6,00", kawa());
        }

        [Fact]
        public void PowrotDoZamowieniaPoDodaniuLubPozostanie()
        {
            Bill rach;
            NowyRachunek(out rach).Dispose();
            Konfiguracja.SetArticlesLikeOnPOS(true);
            Func<Action<Form>, string> otworz = krok =>
            {
                DialogResult wynik = DialogResult.None;
                Okna.Wykonaj(() => wynik = new Ekrany(rach).ShowDialog(), krok);
                return wynik.ToString();
            };
            DialogResult poDodaniu = DialogResult.None;
            // poDodaniu records the result right after the tap, before Zamknij clicks anything.
            Action<Form> kawa = f => { Okna.Klik(f, "Kawa"); poDodaniu = Zamknij(f); };

            Konfiguracja.SetBackToOrder(true);
            Assert.Equal("OK", otworz(kawa));
            Assert.Equal(DialogResult.OK, poDodaniu);
            Konfiguracja.SetBackToOrder(false);
            Assert.Equal("OK", otworz(kawa));
            // With BackToOrder off the dialog stays open after the tap, and closing it afterwards
            // still gives OK.
            Assert.Equal(DialogResult.None, poDodaniu);
            // Closing with nothing added gives Cancel, and the bill holds just the two coffees.
            Assert.Equal("Cancel", otworz(f => Okna.Klik(f, "Zamknij")));
            Assert.Equal(2, rach.GetItems().Count);
        }

        [Fact]
        public void KomentarzeDoPozycjiISkladnika()
        {
            Bill rach;
            Zamowienie z = NowyRachunek(out rach);
            // Lines go onto the bill directly, one of them with a component, and RefreshGrid shows
            // them.
            rach.AddItem(1);
            rach.AddItem(10).AddItem(11);
            z.RefreshGrid();
            ListView grid = Okna.Znajdz<ListView>(z, "listView1");

            // Wykonaj hands back the messages the dialog showed; only the blank comment is
            // rejected.
            var komunikaty = Okna.Wykonaj(() => Okna.Klik(z, "Info"), f =>
            {
                Aktywuj(Okna.Znajdz<ListView>(f, "listView1"), "Na wynos");
                Okna.Znajdz<TextBox>(f, "textBox1").Text = "Bez lodu";
                Okna.Klik(f, "Dodaj");
                Okna.Znajdz<TextBox>(f, "textBox1").Text = "  ";
                Okna.Klik(f, "Dodaj");
                Okna.Klik(f, "OK");
            });
            Assert.Equal(new[] { "Wpisz treść komentarza !" }, komunikaty);
            Assert.Equal(new[] { "Bez lodu", "Na wynos" }, rach.GetItem(1).GetComments());

            // Selects the component's row, whose name is indented by two spaces in the grid.
            Okna.Wybierz(grid, grid.Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text == "  POMIDOROWA").Index);
            int bylo = -1;
            Okna.Wykonaj(() => Okna.Klik(z, "Info"), f =>
            {
                ListView komentarze = Okna.Znajdz<ListView>(f, "listView2");
                bylo = komentarze.Items.Count;
                Aktywuj(Okna.Znajdz<ListView>(f, "listView1"), "Bez cebuli");
                Okna.Znajdz<TextBox>(f, "textBox1").Text = "Gorąca";
                Okna.Klik(f, "Dodaj");
                Okna.Wybierz(komentarze, Wiersz(komentarze, "Bez cebuli"));
                Okna.Klik(f, "Usuń");
                Okna.Klik(f, "OK");
            });
            Assert.Equal(0, bylo);
            Assert.Equal(new[] { "Gorąca" }, rach.GetItem(2).GetItem(1).GetComments());
            // A component's comment appears in the grid as a row of its own marked with " * ".
            Assert.Contains(grid.Items.Cast<ListViewItem>(), i => i.SubItems[1].Text == " * Gorąca");

            Okna.Wybierz(grid, 0);
            // Wyczyść clears only the selected first line; the component keeps its comment.
            Okna.Wykonaj(() => Okna.Klik(z, "Info"), f => { Okna.Klik(f, "Wyczyść"); Okna.Klik(f, "OK"); });
            Assert.Empty(rach.GetItem(1).GetComments());
            Assert.Equal(new[] { "Gorąca" }, rach.GetItem(2).GetItem(1).GetComments());
            z.Dispose();
        }
    }
}
