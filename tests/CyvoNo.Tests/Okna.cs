using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyvoNo.Tests
{
    /// <summary>
    /// Answers the modal windows that a step opens, as the waiter would: each message box is
    /// closed and its text kept; every other window goes to the next answer given, in turn.
    /// </summary>
    static class Okna
    {
        public static List<string> Wykonaj(Action fKrok, params Action<Form>[] fOdpowiedzi)
        {
            List<string> komunikaty = new List<string>();
            Queue<Action<Form>> odpowiedzi = new Queue<Action<Form>>(fOdpowiedzi);
            HashSet<Form> znane = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                Form okno = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !znane.Contains(f));
                if (okno == null)
                    return;
                znane.Add(okno);
                if (okno.GetType().Name == "MessageBoxForm")
                {
                    komunikaty.Add((string)okno.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(okno));
                    okno.Close();
                }
                else if (odpowiedzi.Count > 0)
                {
                    // Answered after this tick, since no tick comes while one runs and the
                    // answer may open more windows.
                    Action<Form> odpowiedz = odpowiedzi.Dequeue();
                    okno.BeginInvoke((MethodInvoker)(() => odpowiedz(okno)));
                }
                else
                {
                    komunikaty.Add("nieoczekiwane okno " + okno.Name);
                    okno.Close();
                }
            };
            timer.Start();
            try
            {
                fKrok();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            Assert.Empty(odpowiedzi);
            return komunikaty;
        }

        public static T Znajdz<T>(Control fOkno, string fNazwa) where T : Control
        {
            return (T)fOkno.Controls.Find(fNazwa, true).Single();
        }

        /// <summary>
        /// Taps the button captioned fTekst.
        /// </summary>
        public static void Klik(Control fOkno, string fTekst)
        {
            Przyciski(fOkno).Single(b => b.Text == fTekst).PerformClick();
        }

        public static IEnumerable<Button> Przyciski(Control fOkno)
        {
            foreach (Control c in fOkno.Controls)
            {
                if (c is Button)
                    yield return (Button)c;
                foreach (Button b in Przyciski(c))
                    yield return b;
            }
        }

        /// <summary>
        /// Picks row fWiersz of the list, as a tap does.
        /// </summary>
        public static void Wybierz(ListView fLista, int fWiersz)
        {
            fLista.Items[fWiersz].Focused = true;
            fLista.Items[fWiersz].Selected = true;
        }

        /// <summary>
        /// Taps row fWiersz of a list that acts on one tap.
        /// </summary>
        public static void Dotknij(ListView fLista, int fWiersz)
        {
            Wybierz(fLista, fWiersz);
            typeof(ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(fLista, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Taps the menu item captioned fTekst.
        /// </summary>
        public static void Menu(Menu fMenu, string fTekst)
        {
            fMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == fTekst).PerformClick();
        }
    }
}
