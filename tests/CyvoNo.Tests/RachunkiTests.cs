/*
 * Drives the bills window through Okna. Each test rebuilds the restaurant through Baza, logs a
 * user in, creates bills and then opens Rachunki. Steps that open dialogs or message boxes run
 * inside Okna.Wykonaj: its answers act on each dialog while the step waits, and the message texts
 * it returns are compared with the expected ones. Afterwards the checks read the list rows and
 * panels, and read the saved bills and statuses back through Bill, Bills and Baza.Sql. Otworz sets
 * the fields rachunki and lista, and the later steps of the same test use them, so Otworz must run
 * before either is touched.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CyvoNo.Tests
{
    public class RachunkiTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so these fields carry state only
        /// between the steps of one test, never from one test to the next.
        /// </summary>
        Rachunki rachunki;
        ListView lista;

        /// <summary>
        /// The bills window of waiter 1 over the restaurant, with the given bills in it.
        /// </summary>
        void Otworz(Action fRachunki)
        {
            // Baza.Restauracja's result is disposed at once. The rebuild and login come before
            // fRachunki, so the bills it makes already exist when the Rachunki constructor fills
            // its list.
            Baza.Restauracja().Dispose();
            Baza.Zaloguj(1);
            fRachunki();
            rachunki = new Rachunki();
            // Shown before any step, so the window is already among the open forms that
            // Okna.Wykonaj records as known and never answers or closes.
            rachunki.Show();
            lista = Okna.Znajdz<ListView>(rachunki, "listView1");
        }

        [Fact]
        public void ListaOtwartychRachunkowZeZnacznikamiStatusu()
        {
            // This test builds its bills itself instead of calling Otworz, because the Rachunki
            // constructor raises the message box, and that constructor has to run inside
            // Okna.Wykonaj.
            Baza.Restauracja().Dispose();
            Baza.Zaloguj(1);
            // The second argument of Baza.Rachunek is the bill status. This makes six bills at
            // table 3, which come out as rows 3(11) to 3(16).
            foreach (int status in new[] { 0, 1, 2, 3, 4, 7 })
                Baza.Rachunek(3, status, 1);
            Baza.Rachunek(1, 5, 1, 3);

            // The constructor alone raises the one message box asserted below. Wykonaj closes it
            // so the constructor can return and the window can be inspected.
            var komunikaty = Okna.Wykonaj(() => rachunki = new Rachunki());

            Assert.Equal(new[] { "Nieprawidłowy status !!!" }, komunikaty);
            lista = Okna.Znajdz<ListView>(rachunki, "listView1");
            Assert.Equal(new[] { "1(11)", "3(11)/Okno", "3(12)/Okno", "3(13)/Okno", "3(14)/Okno", "3(15)/Okno", "3(16)/Okno" },
                lista.Items.Cast<ListViewItem>().Select(i => i.Text));
            // Column 3 holds one marker per row, in row order, so the first entry, NN, belongs to
            // the table-1 bill in row 0, and that row's column 2 shows 40,50.
            Assert.Equal(new[] { "NN", "", "#", "##", "!!!", "/", "*" }, lista.Items.Cast<ListViewItem>().Select(i => i.SubItems[3].Text));
            Assert.Equal("40,50", lista.Items[0].SubItems[2].Text);
            // The label shows the role prefix and the name of the user logged in by
            // Baza.Zaloguj(1).
            Assert.Equal("Kierownik - Anna Nowak", Okna.Znajdz<Label>(rachunki, "labelKelner").Text);
        }

        [Fact]
        public void NowyRachunekPrzyStolikuPoNumerzeLubZSal()
        {
            // With halls turned off, Nowy asks for a table number in a Rabil dialog. Halls are
            // turned on again further down to reach the hall picker instead.
            Otworz(() => Konfiguracja.SetShowHalls(false));

            // A rejected entry keeps the Rabil dialog open, so one answer can try several inputs
            // in turn. First it tries letters, then digits and C before OK. Each rejected OK adds
            // one message box to the result.
            var komunikaty = Okna.Wykonaj(() => Okna.Klik(rachunki, "Nowy"), rabil =>
            {
                ((Rabil)rabil).textBox1.Text = "abc";
                Okna.Klik(rabil, "OK");
                ((Rabil)rabil).textBox1.Text = "";
                Okna.Klik(rabil, "9");
                Okna.Klik(rabil, "9");
                Okna.Klik(rabil, "1");
                Okna.Klik(rabil, "C");
                Okna.Klik(rabil, "OK");
            });
            // Both rejections are collected in the order they appeared: first the bad value, then
            // the table that doesn't exist.
            Assert.Equal(new[] { "Podaj prawidłową wartość !", "Nie ma takiego stolika !" }, komunikaty);
            // A number with a fraction, typed on the keyboard, opens no order.
            Assert.Empty(Okna.Wykonaj(() => Okna.Klik(rachunki, "Nowy"), rabil =>
            {
                ((Rabil)rabil).textBox1.Text = "3,5";
                Okna.Klik(rabil, "OK");
            }));

            string stolik = null;
            // Two answers are given here. The first goes to Rabil, the second to the Zamowienie
            // window that a valid table number opens next. Okna hands out the answers in the order
            // the windows appear.
            Okna.Wykonaj(() => Okna.Klik(rachunki, "Nowy"), rabil =>
            {
                Okna.Klik(rabil, "3");
                Okna.Klik(rabil, "OK");
            }, zamowienie =>
            {
                stolik = Okna.Znajdz<Label>(zamowienie, "label1").Text;
                // Closing the order window without adding any line lets the Nowy step return.
                Okna.Klik(zamowienie, "Zamknij");
            });
            Assert.Equal("Stolik nr 3(11)", stolik);

            Konfiguracja.SetShowHalls(true);
            Okna.Wykonaj(() => Okna.Klik(rachunki, "Nowy"), sale =>
            {
                // Second hall, first table; this table shows as 10(11). Dotknij raises item
                // activation, which a selection alone does not do.
                Okna.Znajdz<ComboBox>(sale, "comboBoxSale").SelectedIndex = 1;
                Okna.Dotknij(Okna.Znajdz<ListView>(sale, "listView1"), 0);
            }, zamowienie =>
            {
                stolik = Okna.Znajdz<Label>(zamowienie, "label1").Text;
                Okna.Klik(zamowienie, "Zamknij");
            });
            Assert.Equal("Stolik nr 10(11)", stolik);

            // An order closed with no lines leaves no bill behind.
            Assert.Empty(lista.Items);
        }

        [Fact]
        public void KontynuacjaRachunku()
        {
            // bill has status 0 and two lines. podzial has status 4, which Kontynuuj rejects with
            // the split message. probny is an open bill that gets a proof print.
            Bill bill = null, podzial = null, probny = null;
            Otworz(() =>
            {
                bill = Baza.Rachunek(1, 0, 1, 3);
                podzial = Baza.Rachunek(2, 4, 1);
                probny = Baza.Rachunek(3, 0, 1);
                // IncPreAccount plus Update saves a proof print on probny. That saved print is
                // what makes Kontynuuj refuse probny for user 2 further down.
                probny.IncPreAccount();
                probny.Update();
            });

            string suma = null;
            // Kontynuuj works on the selected row, so row 0 must be picked first.
            Okna.Wybierz(lista, 0);
            Okna.Wykonaj(() => Okna.Klik(rachunki, "Kontynuuj"), zamowienie =>
            {
                suma = Okna.Znajdz<Label>(zamowienie, "label3").Text;
                Okna.Wybierz(Okna.Znajdz<ListView>(zamowienie, "listView1"), 0);
                // +1 acts on the picked first line of the order. The saved bill, loaded afresh
                // below, shows that line with quantity 2.
                Okna.Klik(zamowienie, "+1");
                Okna.Klik(zamowienie, "Zamknij");
            });
            Assert.Equal("40,50", suma);
            Bill zapisany = new Bill();
            zapisany.Load(bill.GetId());
            Assert.Equal(2, zapisany.GetItem(1).GetQuantity());
            // Continuing and closing the order moves the bill from status 0 to status 1.
            Assert.Equal(1, Bills.GetStatus(bill.GetId()));

            // Rows are ordered by table, so row 1 is podzial and row 2 is probny.
            Okna.Wybierz(lista, 1);
            Assert.Equal(new[] { "Musisz najpierw wysłać podział rachunku !" }, Okna.Wykonaj(() => Okna.Klik(rachunki, "Kontynuuj")));
            // Switching to user 2 before picking probny brings in the rule that forbids changes
            // after a proof print.
            Baza.Zaloguj(2);
            Okna.Wybierz(lista, 2);
            Assert.Equal(new[] { "Nie masz uprawnień do modyfikacji po wydruku rachunku próbnego !" }, Okna.Wykonaj(() => Okna.Klik(rachunki, "Kontynuuj")));
        }

        [Fact]
        public void WysylanieKonczySieNaSprawdzeniuLicencji()
        {
            Bill jeden = null, drugi = null;
            Otworz(() =>
            {
                jeden = Baza.Rachunek(1, 1, 1);
                drugi = Baza.Rachunek(2, 1, 2);
            });
            // In this setup, sending stops at the check on the number of terminals. Both the
            // Wyślij wszystko button and the Wyślij menu item for one row raise only this message.
            string licencja = "Przekroczono liczbę terminali przenośnych ! Ich liczba jest większa niż wynika to z wykupionej licencji !";

            Assert.Equal(new[] { licencja }, Okna.Wykonaj(() => Okna.Klik(rachunki, "Wyślij wszystko")));
            Okna.Wybierz(lista, 1);
            Assert.Equal(new[] { licencja }, Okna.Wykonaj(() => Okna.Menu(lista.ContextMenu, "Wyślij")));

            // Because the send failed, both bills keep status 1 and row 1 keeps its marker #.
            Assert.Equal(1, Bills.GetStatus(jeden.GetId()));
            Assert.Equal(1, Bills.GetStatus(drugi.GetId()));
            Assert.Equal("#", lista.Items[1].SubItems[3].Text);
        }

        [Fact]
        public void PolaczenieDwochRachunkow()
        {
            Bill pierwszy = null, drugi = null;
            Otworz(() =>
            {
                pierwszy = Baza.Rachunek(1, 0, 1);
                drugi = Baza.Rachunek(2, 0, 2, 3);
            });
            Panel polaczenie = Okna.Znajdz<Panel>(rachunki, "panelPolaczenie");

            Okna.Wybierz(lista, 0);
            // Połącz shows panelPolaczenie and waits for a target row to be tapped. Tapping the
            // source row itself is refused and hides the panel again.
            Okna.Menu(lista.ContextMenu, "Połącz");
            Assert.True(polaczenie.Visible);
            Assert.Equal(new[] { "Tego rachunku nie można połączyć !" }, Okna.Wykonaj(() => Okna.Dotknij(lista, 0)));
            Assert.False(polaczenie.Visible);

            Okna.Wybierz(lista, 0);
            Okna.Menu(lista.ContextMenu, "Połącz");
            Okna.Dotknij(lista, 1);

            Bill polaczony = new Bill();
            polaczony.Load(drugi.GetId());
            Assert.Equal(new[] { 2, 3, 1 }, polaczony.GetItems().Select(i => i.GetArtId()));
            Assert.Equal(0L, Baza.Sql("select count(*) from POZRACH where ID_R = @p0", pierwszy.GetId()));
            Assert.Equal(4, Bills.GetStatus(pierwszy.GetId()));
            Assert.Equal(4, Bills.GetStatus(drugi.GetId()));
        }

        [Fact]
        public void PrzeniesienieRachunkuNaInnyStolik()
        {
            Bill bill = null;
            Otworz(() =>
            {
                Konfiguracja.SetShowHalls(false);
                bill = Baza.Rachunek(1, 0, 1);
            });

            Okna.Wybierz(lista, 0);
            // A fractional table number such as 10,5 is refused without any message box, and the
            // row still reads 1(11).
            Assert.Empty(Okna.Wykonaj(() => Okna.Menu(lista.ContextMenu, "Przenieś"), rabil =>
            {
                ((Rabil)rabil).textBox1.Text = "10,5";
                Okna.Klik(rabil, "OK");
            }));
            Assert.Equal("1(11)", lista.Items[0].Text);
            // Typing 1 and then 0 moves the bill to table 10. The row then shows hall Taras and
            // marker *, and RACHUNKI.POP_ID_ST holds 1.
            Okna.Wykonaj(() => Okna.Menu(lista.ContextMenu, "Przenieś"), rabil =>
            {
                Okna.Klik(rabil, "1");
                Okna.Klik(rabil, "0");
                Okna.Klik(rabil, "OK");
            });

            Assert.Equal("10(11)/Taras", lista.Items[0].Text);
            Assert.Equal("*", lista.Items[0].SubItems[3].Text);
            Assert.Equal(1L, Baza.Sql("select POP_ID_ST from RACHUNKI where ID_R = @p0", bill.GetId()));
            Okna.Wybierz(lista, 0);
            // A second move before the first one is sent is refused.
            Assert.Equal(new[] { "Najpierw musisz wysłać przeniesienie rachunku !" }, Okna.Wykonaj(() => Okna.Menu(lista.ContextMenu, "Przenieś")));
        }

        [Fact]
        public void UsuniecieBlednegoRachunku()
        {
            Bill bledny = null, otwarty = null;
            Otworz(() =>
            {
                bledny = Baza.Rachunek(1, 3, 1);
                otwarty = Baza.Rachunek(2, 0, 2);
            });

            // Row 1 is the open bill with status 0, and it is refused. Row 0 is the bill with
            // status 3, and it can be deleted.
            Okna.Wybierz(lista, 1);
            Assert.Equal(new[] { "Tego rachunku nie można usunąć !" }, Okna.Wykonaj(() => Okna.Menu(lista.ContextMenu, "Usuń")));
            Okna.Wybierz(lista, 0);
            Okna.Menu(lista.ContextMenu, "Usuń");
            // The confirmation is answered with the Tak button inside the bills window itself, not
            // through Okna.Wykonaj. After it, the row disappears and the bill's lines in POZRACH
            // are removed.
            Okna.Klik(rachunki, "Tak");

            Assert.Equal(new[] { "2(11)" }, lista.Items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.Equal(0L, Baza.Sql("select count(*) from POZRACH where ID_R = @p0", bledny.GetId()));
        }
    }
}
