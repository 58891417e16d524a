/*
 * Tests settling, splitting and the waiter's total, all reached from the bills window, each
 * starting from a rebuilt restaurant and a logged-in user. Rachunki shows the bills window with
 * one bill's row picked by its id. Pozycje reads a bill's saved lines back through Bill.Load.
 * Wiersze renders a list the way it is shown on screen. The tests compare these strings before and
 * after a step. Steps that open Rozliczenie, Podzial or the totals window run in Okna.Wykonaj with
 * one answer that reads the dialog and presses its buttons. Windows built directly are shown
 * non-modally and clicked step by step instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CyvoNo.Tests
{
    public class RozliczenieTests
    {
        /// <summary>
        /// Rachunki shown, with the row of bill fIdR picked.
        /// </summary>
        static Rachunki Rachunki(int fIdR)
        {
            Rachunki r = new Rachunki();
            r.Show();
            ListView lista = Okna.Znajdz<ListView>(r, "listView1");
            // Column 4 holds the bill id as text. Single fails the test when no row, or more than
            // one row, carries fIdR.
            Okna.Wybierz(lista, lista.Items.Cast<ListViewItem>().Single(w => w.SubItems[4].Text == fIdR.ToString()).Index);
            return r;
        }

        /// <summary>
        /// The bill's lines as saved, e.g. "KAWA 2 HERBATA 1".
        /// </summary>
        static string Pozycje(int fIdR)
        {
            Bill b = new Bill();
            b.Load(fIdR);
            // Pairs are joined with single spaces, so a bill with no lines gives an empty string.
            return string.Join(" ", b.GetItems().Select(p => p.GetShortcut() + " " + p.GetQuantity()));
        }

        /// <summary>
        /// The rows of a list as shown: name and quantity.
        /// </summary>
        static string Wiersze(ListView fLista)
        {
            // The name loses its indent, and the pair is trimmed again. A row with an empty name,
            // such as a comment row, therefore gives just its quantity column, e.g. "* Bez
            // cebuli".
            return string.Join(" ", fLista.Items.Cast<ListViewItem>().Select(w => (w.SubItems[1].Text.Trim() + " " + w.SubItems[2].Text).Trim()));
        }

        [Fact]
        public void RozliczenieGotowkaPoRachunkuProbnymUsuwaRachunek()
        {
            Baza.Restauracja().Dispose();
            Baza.Zaloguj(1);
            // HOTEL is set in USTAWIENIA and reread through Konfiguracja.Load. With it set, all
            // seven buttons of the settlement window count as visible and enabled.
            Baza.Sql("update USTAWIENIA set HOTEL = 1");
            Konfiguracja.Load();
            int id = Baza.Rachunek(1, 0, 1, 1, 2).GetId();
            Rachunki r = Rachunki(id);

            string stolik = null, suma = null;
            bool[] dostepne = null;
            object probny = null;
            // The answer reads the labels and buttons before pressing anything. It then prints a
            // proof bill, reads PROBNY from the database between the two clicks, and pays in cash,
            // which ends the dialog.
            var komunikaty = Okna.Wykonaj(() => Okna.Klik(r, "Rozlicz"), f =>
            {
                stolik = Okna.Znajdz<Label>(f, "labelStolik").Text;
                suma = Okna.Znajdz<Label>(f, "labelSuma").Text;
                dostepne = Okna.Przyciski(f).Select(p => p.Visible && p.Enabled).ToArray();
                Okna.Klik(f, "Rach. próbny");
                probny = Baza.Sql("select PROBNY from RACHUNKI where ID_R = @p0", id);
                Okna.Klik(f, "Gotówka");
            });

            Assert.Empty(komunikaty);
            Assert.Equal("Stolik nr 1(11)", stolik);
            Assert.Equal("Do zapłaty: 23,00", suma);
            Assert.Equal(7, dostepne.Length);
            Assert.All(dostepne, Assert.True);
            Assert.Equal(1L, probny);
            // Paying in cash after the proof print removes the bill and its lines from both tables
            // and its row from the list.
            Assert.Equal(0L, Baza.Sql("select count(*) from RACHUNKI"));
            Assert.Equal(0L, Baza.Sql("select count(*) from POZRACH"));
            Assert.Empty(Okna.Znajdz<ListView>(r, "listView1").Items);
            r.Dispose();
        }

        [Fact]
        public void KelnerBezUprawnienNieMaFormPlatnosciAHotelBezProgramuHotelowego()
        {
            Baza.Restauracja().Dispose();
            // For user 2 no payment button is enabled and only Anuluj works. The hotel button is
            // also hidden, since this test does not set HOTEL.
            Baza.Zaloguj(2);
            // Rozliczenie is built and shown directly, not modally, so its buttons can be read
            // without Okna.Wykonaj.
            Rozliczenie f = new Rozliczenie(Baza.Rachunek(1, 0, 1));
            f.Show();

            foreach (string n in new[] { "buttonGotowka", "buttonPrzelew", "buttonKarta", "buttonHotel", "buttonKosztFirmy" })
                Assert.False(Okna.Znajdz<Button>(f, n).Enabled, n);
            Assert.False(Okna.Znajdz<Button>(f, "buttonHotel").Visible);
            Assert.True(Okna.Znajdz<Button>(f, "buttonAnuluj").Enabled);
            f.Dispose();
        }

        [Fact]
        public void PodzialZMenuZapisujeObaRachunkiZeStatusem4()
        {
            Baza.Restauracja().Dispose();
            Baza.Zaloguj(1);
            int id = Baza.Rachunek(1, 0, 1, 2, 3).GetId();
            Rachunki r = Rachunki(id);

            // Row 0 of list 1 is picked twice, because a moved line leaves list 1. The second
            // moved line is then sent back from row 1 of list 2, so only the first line, KAWA, is
            // split off.
            var komunikaty = Okna.Wykonaj(() => Okna.Menu(Okna.Znajdz<ListView>(r, "listView1").ContextMenu, "Podziel"), f =>
            {
                ListView l1 = Okna.Znajdz<ListView>(f, "listView1"), l2 = Okna.Znajdz<ListView>(f, "listView2");
                Okna.Wybierz(l1, 0);
                Okna.Klik(f, ">>");
                Okna.Wybierz(l1, 0);
                Okna.Klik(f, ">>");
                Okna.Wybierz(l2, 1);
                Okna.Klik(f, "<<");
                Okna.Klik(f, "Podziel");
            });

            Assert.Empty(komunikaty);
            // The split part is the last bill created. It is numbered 1(12), after the original's
            // 1(11), and it is worth 8,50. Both bills go to status 4, and both list rows show the
            // marker /.
            int nowy = Bills.IdentyfikatorOstatniegoRach();
            Assert.NotEqual(id, nowy);
            Assert.Equal("SCHABOWY 1 HERBATA 1", Pozycje(id));
            Assert.Equal("KAWA 1", Pozycje(nowy));
            Assert.Equal(4, Bills.GetStatus(id));
            Assert.Equal(4, Bills.GetStatus(nowy));
            Assert.Equal("1(12)", Baza.Sql("select CALY_NR from RACHUNKI where ID_R = @p0", nowy));
            Assert.Equal(8.5, System.Convert.ToDouble(Baza.Sql("select WART_BU from RACHUNKI where ID_R = @p0", nowy)));
            Assert.Equal(new[] { "/", "/" }, Okna.Znajdz<ListView>(r, "listView1").Items.Cast<ListViewItem>().Select(w => w.SubItems[3].Text));
            r.Dispose();
        }

        [Fact]
        public void PodzialPrzenosiJednostkeResztePonizejJednejIWracaBezZapisu()
        {
            Baza.Restauracja().Dispose();
            Baza.Zaloguj(1);
            Bill b = Baza.Rachunek(1, 0, 4, 1);
            b.GetItem(1).SetQuantity(1.5);
            b.GetItem(2).SetQuantity(2);
            b.GetItem(2).AddComment("Bez cebuli");
            b.Update();
            int id = b.GetId();
            // Status 0 is set here so the check after Anuluj can show the split left it unchanged.
            Bills.SetShipmentStatus(id, 0);
            // Podzial is shown non-modally for the bill id. Its buttons are clicked one by one,
            // and Wykonaj only collects the message boxes each click raises.
            Podzial f = new Podzial(id);
            f.Show();
            ListView l1 = Okna.Znajdz<ListView>(f, "listView1"), l2 = Okna.Znajdz<ListView>(f, "listView2");
            // Picks row w of list l, clicks the button captioned p, and returns the messages that
            // click raised.
            System.Func<ListView, int, string, List<string>> klik = (l, w, p) =>
            {
                Okna.Wybierz(l, w);
                return Okna.Wykonaj(() => Okna.Klik(f, p));
            };

            // A comment row, and nothing moved yet.
            Assert.Equal(new[] { "Musisz wybrać pozycję !" }, klik(l1, 2, ">>"));
            Assert.Equal(new[] { "Nie przeniesiono żadnej pozycji !" }, Okna.Wykonaj(() => Okna.Klik(f, "Podziel")));
            // One unit, then the rest under 1 onto the twin; the emptied line goes.
            Assert.Empty(klik(l1, 0, ">>"));
            Assert.Equal("PSTRAG 0,5x KAWA 2x * Bez cebuli", Wiersze(l1));
            Assert.Equal("PSTRAG 1x", Wiersze(l2));
            Assert.Empty(klik(l1, 0, ">>"));
            Assert.Equal("KAWA 2x * Bez cebuli", Wiersze(l1));
            Assert.Equal("PSTRAG 1,5x", Wiersze(l2));
            // Back: a copy of the deleted line, then its twin grows; the new line at 0 goes.
            Assert.Empty(klik(l2, 0, "<<"));
            Assert.Equal("KAWA 2x * Bez cebuli PSTRAG 1x", Wiersze(l1));
            Assert.Equal("PSTRAG 0,5x", Wiersze(l2));
            Assert.Empty(klik(l2, 0, "<<"));
            Assert.Equal("KAWA 2x * Bez cebuli PSTRAG 1,5x", Wiersze(l1));
            Assert.Empty(l2.Items);
            Assert.Equal(new[] { "Nie przeniesiono żadnej pozycji !" }, Okna.Wykonaj(() => Okna.Klik(f, "Podziel")));

            // One unit is moved again before Anuluj, yet nothing is saved: RACHUNKI still holds
            // one bill, with its original lines and status 0.
            Assert.Empty(klik(l1, 0, ">>"));
            Okna.Klik(f, "Anuluj");
            Assert.Equal(1L, Baza.Sql("select count(*) from RACHUNKI"));
            Assert.Equal("PSTRAG 1,5 KAWA 2", Pozycje(id));
            Assert.Equal(0, Bills.GetStatus(id));
            f.Dispose();
        }

        [Fact]
        public void PodliczenieKelneraPokazujeJegoRachunkiIchLiczbeISume()
        {
            Baza.Restauracja().Dispose();
            Baza.Zaloguj(2);
            // A bill made while user 2 is logged in stays out of user 1's totals. The totals count
            // 2 bills and add 8,50 + 32,00 = 40,50.
            Baza.Rachunek(2, 0, 3);
            Baza.Zaloguj(1);
            Baza.Rachunek(3, 0, 3);
            Baza.Rachunek(1, 0, 1);
            Rachunki r = new Rachunki();
            r.Show();

            string[] wiersze = null;
            string ilosc = null, suma = null;
            // The Podliczenie kelnera item sits under the first entry of the window's main menu.
            var komunikaty = Okna.Wykonaj(() => Okna.Menu(r.Menu.MenuItems[0], "Podliczenie kelnera"), f =>
            {
                wiersze = Okna.Znajdz<ListView>(f, "listView1").Items.Cast<ListViewItem>().Select(w => w.Text + " " + w.SubItems[1].Text).ToArray();
                ilosc = Okna.Znajdz<Label>(f, "labelIlosc").Text;
                suma = Okna.Znajdz<Label>(f, "labelSuma").Text;
                Okna.Klik(f, "Zamknij");
            });

            Assert.Empty(komunikaty);
            Assert.Equal(new[] { "1(11) 8,50", "3(11) 32,00" }, wiersze);
            Assert.Equal("Liczba rachunków: 2", ilosc);
            Assert.Equal("Razem: 40,50", suma);
            r.Dispose();
        }
    }
}
