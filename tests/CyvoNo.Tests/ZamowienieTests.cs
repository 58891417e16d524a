using System.Windows.Forms;
using Xunit;

namespace CyvoNo.Tests
{
    public class ZamowienieTests
    {
        Bill bill;
        Zamowienie zamowienie;
        ListView lista;

        /// <summary>
        /// The order of a bill with coffee (8,50), weighed trout (90,00 a kg) and the open-price
        /// dish of the day, as Rachunki opens it for waiter fIdUz.
        /// </summary>
        void Otworz(int fIdUz)
        {
            Baza.Restauracja().Dispose();
            Baza.Zaloguj(fIdUz);
            bill = Baza.Rachunek(1, 1, 1, 4, 5);
            zamowienie = new Zamowienie(bill);
            zamowienie.Show();
            lista = Okna.Znajdz<ListView>(zamowienie, "listView1");
        }

        /// <summary>
        /// Picks line fWiersz and taps fPrzycisk; a number pad that opens is given fWartosc.
        /// </summary>
        string[] Klik(int fWiersz, string fPrzycisk, string fWartosc = null)
        {
            Okna.Wybierz(lista, fWiersz);
            if (fWartosc == null)
                return Okna.Wykonaj(() => Okna.Klik(zamowienie, fPrzycisk)).ToArray();
            return Okna.Wykonaj(() => Okna.Klik(zamowienie, fPrzycisk), rabil =>
            {
                ((Rabil)rabil).textBox1.Text = fWartosc;
                Okna.Klik(rabil, "OK");
            }).ToArray();
        }

        [Fact]
        public void ZmianaIlosciCenyIUsunieciePozycji()
        {
            Otworz(1);

            Klik(0, "+1");
            Klik(0, "+1");
            Klik(0, "-1");
            Assert.Equal("2x", lista.Items[0].SubItems[2].Text);
            Klik(1, "Waga/Ilość", "0,75");
            Assert.Equal("0,75x", lista.Items[1].SubItems[2].Text);
            Klik(2, "Cena", "18");
            Assert.Equal(18m, bill.GetItem(3).GetUnitGrossPrice());
            Assert.Equal(1, bill.GetItem(3).GetChangeablePrice());
            Klik(0, "Usuń");

            Assert.Equal(new[] { 4, 5 }, new[] { bill.GetItem(1).GetArtId(), bill.GetItem(2).GetArtId() });
            Assert.Equal("85,50", Okna.Znajdz<Label>(zamowienie, "label3").Text);
            zamowienie.Dispose();
        }

        [Fact]
        public void KelnerBezUprawnienNieCofaWyslanychIlosciICenStalych()
        {
            Otworz(2);
            bill.AlignPriorQuantity();
            string[] brak = { "Nie masz uprawnień do tej operacji !" };

            // Adding is free; taking back what was sent needs POS_0018 or POS_0019.
            Assert.Empty(Klik(0, "+1"));
            Assert.Equal(brak, Klik(0, "-1"));
            Assert.Equal(brak, Klik(0, "Usuń"));
            Assert.Equal(2, bill.GetItem(1).GetQuantity());
            // Quantity and price of a plain article need POS_0016 and POS_0017: no pad opens.
            Assert.Empty(Klik(0, "Waga/Ilość"));
            Assert.Empty(Klik(0, "Cena"));
            // A weighed article may grow, but not fall below what was sent.
            Assert.Empty(Klik(1, "Waga/Ilość", "1,25"));
            Assert.Equal(brak, Klik(1, "Waga/Ilość", "0,5"));
            Assert.Equal(1.25, bill.GetItem(2).GetQuantity());
            // An open price entered as 0 stays to be valued.
            Assert.Empty(Klik(2, "Cena", "0"));
            Assert.Equal(2, bill.GetItem(3).GetChangeablePrice());
            Assert.True(bill.HasNotValuedItems());
            Assert.Empty(Klik(2, "Cena", "21"));
            Assert.False(bill.HasNotValuedItems());
            zamowienie.Dispose();
        }
    }
}
