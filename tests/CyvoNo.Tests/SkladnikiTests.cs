/*
 * Tests replacing, adding and removing components of a set and a pizza in the order window,
 * checking the component lines, their fields and the prices that follow. Otworz rebuilds the
 * restaurant and optionally runs one SQL statement. It then opens Zamowienie for a new bill at
 * table 1 and adds both items through the article screens. Wiersz picks one component row and
 * presses a button. Wybierz's answer records the offered options in opcje, then either picks one
 * or cancels. The fields bill, zestaw, pizza, zamowienie and opcje carry state between these
 * helpers within one test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CyvoNo.Tests
{
    public class SkladnikiTests
    {
        Bill bill;
        BillItem zestaw;
        BillItem pizza;
        Zamowienie zamowienie;
        List<string> opcje;

        /// <summary>
        /// A bill at table 1 with set 10 (no 1, default components 11 and 13) and pizza 20 (no 2:
        /// dough 1, SER 2, SOS 3), added through Zamowienie's "Nowa pozycja".
        /// </summary>
        void Otworz(string fSql = null)
        {
            Baza.Restauracja().Dispose();
            Baza.Zaloguj(1);
            // The SQL runs after the rebuild and before the items are added, so a recipe change
            // reaches the components copied into the bill.
            if (fSql != null)
                Baza.Sql(fSql);
            bill = new Bill();
            bill.InitNew(Tables.GetTableId(1));
            zamowienie = new Zamowienie(bill);
            zamowienie.Show();
            // These settings are made before Nowa pozycja. The one answer then picks both articles
            // in a single visit to the screens and leaves them with Zamknij.
            Konfiguracja.SetArticlesLikeOnPOS(true);
            Konfiguracja.SetBackToOrder(false);
            Okna.Wykonaj(() => Okna.Klik(zamowienie, "Nowa pozycja"), ekrany =>
            {
                Okna.Klik(ekrany, "Zestaw");
                Okna.Klik(ekrany, "Margherita");
                Okna.Klik(ekrany, "Zamknij");
            });
            // The set is item 1 and the pizza item 2, in the order they were picked.
            zestaw = bill.GetItem(1);
            pizza = bill.GetItem(2);
        }

        ListView Lista(Control fOkno)
        {
            return Okna.Znajdz<ListView>(fOkno, "listView1");
        }

        /// <summary>
        /// Picks the order's row of component fSkladnik of item fNr (0: the item) and taps fPrzycisk.
        /// </summary>
        void Wiersz(int fNr, int fSkladnik, string fPrzycisk, params Action<Form>[] fOdpowiedzi)
        {
            ListView lista = Lista(zamowienie);
            // Column 5 holds the item number, column 6 the component number, and column 7 must be
            // 0. Single fails the test when no row matches, or more than one does.
            Okna.Wybierz(lista, lista.Items.Cast<ListViewItem>().Single(w =>
                w.SubItems[5].Text == fNr.ToString() && w.SubItems[6].Text == fSkladnik.ToString() && w.SubItems[7].Text == "0").Index);
            // The step must raise no message box, and Wykonaj also asserts that every answer was
            // used.
            Assert.Empty(Okna.Wykonaj(() => Okna.Klik(zamowienie, fPrzycisk), fOdpowiedzi));
        }

        /// <summary>
        /// Notes the dialog's options and taps fNazwa, or "Anuluj" when null.
        /// </summary>
        Action<Form> Wybierz(string fNazwa)
        {
            return okno =>
            {
                ListView lista = Lista(okno);
                opcje = lista.Items.Cast<ListViewItem>().Select(w => w.Text).ToList();
                // With null, the options are only read, and the dialog is left through Anuluj with
                // nothing changed.
                if (fNazwa == null)
                {
                    Okna.Klik(okno, "Anuluj");
                    return;
                }
                // fNazwa must be one of the listed options, since IndexOf gives -1 for any other
                // name.
                Okna.Dotknij(lista, opcje.IndexOf(fNazwa));
            };
        }

        [Fact]
        public void WymianaSkladnikaZestawu()
        {
            // Half a portion of broth, to see the recipe's quantity carried over.
            Otworz("update RECEPTURY set ILOSC = 0.5 where ID_ASORT = 10 and ID_SKLAD = 12");

            // Component 2 of the set offers only Gulasz. Cancelling leaves both components in
            // place.
            Wiersz(1, 2, " Wym.skł.", Wybierz(null));
            Assert.Equal(new[] { "Gulasz" }, opcje);
            Assert.Equal(2, zestaw.GetItems().Count);

            Wiersz(1, 1, " Wym.skł.", Wybierz("Rosół"));

            Assert.Equal(new[] { "Rosół" }, opcje);
            // The replaced component stays in the item, now with number -1 and quantity 0. The new
            // one takes its position as component 1 and keeps the replaced article id 11 as its
            // prior article.
            BillItem stary = zestaw.GetItems().Single(s => s.GetArtId() == 11);
            Assert.Equal(-1, stary.GetNo());
            Assert.Equal(0, stary.GetQuantity());
            BillItem nowy = zestaw.GetItem(1);
            Assert.Equal(12, nowy.GetArtId());
            Assert.Equal(3, nowy.GetAdditional());
            Assert.Equal(11, nowy.GetPriorArtId());
            Assert.Equal(1, nowy.GetLevel());
            Assert.Equal(0.5, nowy.GetQuantity());
            // 0.5 x 10 + 21, and the pizza's 25.
            Assert.Equal(26m, zestaw.GetUnitGrossPrice());
            Assert.Equal(51m, bill.GetGross());
            ListViewItem wiersz = Lista(zamowienie).Items[1];
            // The component row is indented by two spaces and shows the recipe quantity as 0,5x.
            Assert.Equal("  ROSOL", wiersz.SubItems[1].Text);
            Assert.Equal("0,5x", wiersz.SubItems[2].Text);
            zamowienie.Dispose();
        }

        [Fact]
        public void CenaPizzyPrzyDodaniuWymianieIUsunieciuSkladnika()
        {
            Otworz();

            // Dod.skł. on the pizza row itself (component 0) offers four ingredients. Cancelling
            // keeps the price at 25 and the pizza at three components.
            Wiersz(2, 0, "Dod.skł.", Wybierz(null));
            Assert.Equal(new[] { "Pieczarki", "Ser", "Sos pomidorowy", "Szynka" }, opcje);
            Assert.Equal(25m, pizza.GetUnitGrossPrice());
            Assert.Equal(3, pizza.GetItems().Count);

            // Replacing: 25 - SER 4,5 stays at the pizza's 25, + SZYNKA 4 + 1,5.
            Wiersz(2, 2, " Wym.skł.", Wybierz("Szynka"));
            // The options for a replacement leave out Ser, the component being replaced.
            Assert.Equal(new[] { "Pieczarki", "Sos pomidorowy", "Szynka" }, opcje);
            Assert.Equal(30.5m, pizza.GetUnitGrossPrice());
            BillItem ser = pizza.GetItems().Single(s => s.GetArtId() == 30);
            Assert.Equal(-1, ser.GetNo());
            Assert.Equal(0, ser.GetQuantity());
            BillItem szynka = pizza.GetItem(2);
            Assert.Equal(34, szynka.GetArtId());
            Assert.Equal(3, szynka.GetAdditional());
            Assert.Equal(30, szynka.GetPriorArtId());
            Assert.Equal(1, szynka.GetLevel());
            Assert.Equal(5.5m, szynka.GetUnitGrossPrice());

            // Adding: + PIECZARKI 3 + 1,5.
            Wiersz(2, 0, "Dod.skł.", Wybierz("Pieczarki"));
            // An added component, unlike a replacement, has additional 2 and changeable quantity
            // 0. It sits as component 4 and costs 3 + 1,5 = 4,5, so 30,5 + 4,5 = 35.
            Assert.Equal(35m, pizza.GetUnitGrossPrice());
            BillItem pieczarki = pizza.GetItem(4);
            Assert.Equal(33, pieczarki.GetArtId());
            Assert.Equal(2, pieczarki.GetAdditional());
            Assert.Equal(1, pieczarki.GetLevel());
            Assert.Equal(0, pieczarki.GetChangeableQuantity());
            Assert.Equal(4.5m, pieczarki.GetUnitGrossPrice());

            // Replacing above the pizza's price: - SOS 3,5 + PIECZARKI 4,5.
            Wiersz(2, 3, " Wym.skł.", Wybierz("Pieczarki"));
            // 35 - 3,5 + 4,5 = 36.
            Assert.Equal(36m, pizza.GetUnitGrossPrice());

            // Removing takes the ingredient's price back, down to the pizza's 25 at most.
            Wiersz(2, 4, "Usuń");
            // Removing component 4 takes off its 4,5, zeroes its quantity and its additional, and
            // gives 36 - 4,5 = 31,5.
            Assert.Equal(31.5m, pizza.GetUnitGrossPrice());
            Assert.Equal(0, pieczarki.GetQuantity());
            Assert.Equal(0, pieczarki.GetAdditional());
            Wiersz(2, 2, "Usuń");
            // Removing the ham's 5,5 gives 31,5 - 5,5 = 26.
            Assert.Equal(26m, pizza.GetUnitGrossPrice());
            Wiersz(2, 3, "Usuń");
            // Removing the second mushrooms would give 26 - 4,5 = 21,5, but the pizza's 25 is the
            // floor.
            Assert.Equal(25m, pizza.GetUnitGrossPrice());
            // The set's 9 + 21 and the pizza.
            Assert.Equal(55m, bill.GetGross());
            zamowienie.Dispose();
        }
    }
}
