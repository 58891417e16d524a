/*
 * Serves as the startup form. The constructor opens or creates bonownik.db beside the program as
 * the shared connection glob.bazalite, runs the version checks and, if the database has to be
 * removed, disables login and download and stops before any settings are read. Otherwise it resets
 * the session and loads the server address and the four option checkboxes, which write each change
 * back straight away. A login matches the password against UZYTKOWNICY, loads permissions and
 * keeps the Rachunki dialog open until the waiter leaves. Login stays disabled until the settings
 * have been downloaded through Import.Start.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Data.SQLite;

namespace CyvoNo
{
    /// <summary>
    /// Main window: opens the local database, logs the waiter in and keeps the terminal's settings.
    /// </summary>
    public class Okno_gl : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelWersja;
        private System.Windows.Forms.Label labelHaslo;
        private System.Windows.Forms.TextBox textBoxHaslo;
        private System.Windows.Forms.Button buttonZaloguj;
        private System.Windows.Forms.Label labelDane;
        private System.Windows.Forms.Button buttonPobierz;
        private System.Windows.Forms.Label labelSerwer;
        private System.Windows.Forms.TextBox textBoxSerwer;
        private System.Windows.Forms.Button buttonZapisz;
        private System.Windows.Forms.CheckBox checkBoxWifiOn;
        private System.Windows.Forms.CheckBox checkBoxBackToOrder;
        private System.Windows.Forms.CheckBox checkBoxShowHalls;
        private System.Windows.Forms.CheckBox checkBoxArticlesLikeOnPOS;
        private System.Windows.Forms.Button buttonZakoncz;
        public System.Windows.Forms.Panel panel1;
        public System.Windows.Forms.Label labelImport;
        public System.Windows.Forms.ProgressBar progressBar1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.labelWersja = new System.Windows.Forms.Label();
            this.labelHaslo = new System.Windows.Forms.Label();
            this.textBoxHaslo = new System.Windows.Forms.TextBox();
            this.buttonZaloguj = new System.Windows.Forms.Button();
            this.labelDane = new System.Windows.Forms.Label();
            this.buttonPobierz = new System.Windows.Forms.Button();
            this.labelSerwer = new System.Windows.Forms.Label();
            this.textBoxSerwer = new System.Windows.Forms.TextBox();
            this.buttonZapisz = new System.Windows.Forms.Button();
            this.checkBoxWifiOn = new System.Windows.Forms.CheckBox();
            this.checkBoxBackToOrder = new System.Windows.Forms.CheckBox();
            this.checkBoxShowHalls = new System.Windows.Forms.CheckBox();
            this.checkBoxArticlesLikeOnPOS = new System.Windows.Forms.CheckBox();
            this.buttonZakoncz = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelImport = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelWersja
            // 
            this.labelWersja.Font = new System.Drawing.Font("Tahoma", ((System.Single)(9F)), System.Drawing.FontStyle.Bold);
            this.labelWersja.ForeColor = System.Drawing.Color.White;
            this.labelWersja.Location = new System.Drawing.Point(0, 6);
            this.labelWersja.Name = "labelWersja";
            this.labelWersja.Size = new System.Drawing.Size(240, 16);
            this.labelWersja.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelHaslo
            // 
            this.labelHaslo.ForeColor = System.Drawing.Color.White;
            this.labelHaslo.Location = new System.Drawing.Point(8, 33);
            this.labelHaslo.Name = "labelHaslo";
            this.labelHaslo.Size = new System.Drawing.Size(48, 16);
            this.labelHaslo.Text = "Hasło:";
            // 
            // textBoxHaslo
            // 
            this.textBoxHaslo.Location = new System.Drawing.Point(58, 30);
            this.textBoxHaslo.Name = "textBoxHaslo";
            this.textBoxHaslo.PasswordChar = '*';
            this.textBoxHaslo.Size = new System.Drawing.Size(96, 21);
            this.textBoxHaslo.TabIndex = 0;
            // 
            // buttonZaloguj
            // 
            this.buttonZaloguj.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonZaloguj.Location = new System.Drawing.Point(161, 30);
            this.buttonZaloguj.Name = "buttonZaloguj";
            this.buttonZaloguj.Size = new System.Drawing.Size(72, 21);
            this.buttonZaloguj.TabIndex = 1;
            this.buttonZaloguj.Text = "Zaloguj";
            this.buttonZaloguj.Click += new System.EventHandler(this.buttonZaloguj_Click);
            // 
            // labelDane
            // 
            this.labelDane.ForeColor = System.Drawing.Color.Yellow;
            this.labelDane.Location = new System.Drawing.Point(8, 56);
            this.labelDane.Name = "labelDane";
            this.labelDane.Size = new System.Drawing.Size(225, 16);
            this.labelDane.Text = "Najpierw pobierz ustawienia !";
            this.labelDane.Visible = false;
            // 
            // buttonPobierz
            // 
            this.buttonPobierz.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonPobierz.Location = new System.Drawing.Point(8, 76);
            this.buttonPobierz.Name = "buttonPobierz";
            this.buttonPobierz.Size = new System.Drawing.Size(225, 21);
            this.buttonPobierz.TabIndex = 2;
            this.buttonPobierz.Text = "Pobierz ustawienia";
            this.buttonPobierz.Click += new System.EventHandler(this.buttonPobierz_Click);
            // 
            // labelSerwer
            // 
            this.labelSerwer.ForeColor = System.Drawing.Color.White;
            this.labelSerwer.Location = new System.Drawing.Point(8, 107);
            this.labelSerwer.Name = "labelSerwer";
            this.labelSerwer.Size = new System.Drawing.Size(48, 16);
            this.labelSerwer.Text = "Serwer:";
            // 
            // textBoxSerwer
            // 
            this.textBoxSerwer.Location = new System.Drawing.Point(58, 104);
            this.textBoxSerwer.MaxLength = 20;
            this.textBoxSerwer.Name = "textBoxSerwer";
            this.textBoxSerwer.Size = new System.Drawing.Size(96, 21);
            this.textBoxSerwer.TabIndex = 3;
            // 
            // buttonZapisz
            // 
            this.buttonZapisz.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonZapisz.Location = new System.Drawing.Point(161, 104);
            this.buttonZapisz.Name = "buttonZapisz";
            this.buttonZapisz.Size = new System.Drawing.Size(72, 21);
            this.buttonZapisz.TabIndex = 4;
            this.buttonZapisz.Text = "Zapisz";
            this.buttonZapisz.Click += new System.EventHandler(this.buttonZapisz_Click);
            // 
            // checkBoxWifiOn
            // 
            this.checkBoxWifiOn.ForeColor = System.Drawing.Color.White;
            this.checkBoxWifiOn.Location = new System.Drawing.Point(8, 132);
            this.checkBoxWifiOn.Name = "checkBoxWifiOn";
            this.checkBoxWifiOn.Size = new System.Drawing.Size(225, 20);
            this.checkBoxWifiOn.TabIndex = 5;
            this.checkBoxWifiOn.Text = "Wi-Fi stale włączone";
            this.checkBoxWifiOn.CheckedChanged += new System.EventHandler(this.checkBoxWifiOn_CheckedChanged);
            // 
            // checkBoxBackToOrder
            // 
            this.checkBoxBackToOrder.ForeColor = System.Drawing.Color.White;
            this.checkBoxBackToOrder.Location = new System.Drawing.Point(8, 154);
            this.checkBoxBackToOrder.Name = "checkBoxBackToOrder";
            this.checkBoxBackToOrder.Size = new System.Drawing.Size(225, 20);
            this.checkBoxBackToOrder.TabIndex = 6;
            this.checkBoxBackToOrder.Text = "Powrót do zamówienia";
            this.checkBoxBackToOrder.CheckedChanged += new System.EventHandler(this.checkBoxBackToOrder_CheckedChanged);
            // 
            // checkBoxShowHalls
            // 
            this.checkBoxShowHalls.ForeColor = System.Drawing.Color.White;
            this.checkBoxShowHalls.Location = new System.Drawing.Point(8, 176);
            this.checkBoxShowHalls.Name = "checkBoxShowHalls";
            this.checkBoxShowHalls.Size = new System.Drawing.Size(225, 20);
            this.checkBoxShowHalls.TabIndex = 7;
            this.checkBoxShowHalls.Text = "Wybór stolika z sal";
            this.checkBoxShowHalls.CheckedChanged += new System.EventHandler(this.checkBoxShowHalls_CheckedChanged);
            // 
            // checkBoxArticlesLikeOnPOS
            // 
            this.checkBoxArticlesLikeOnPOS.ForeColor = System.Drawing.Color.White;
            this.checkBoxArticlesLikeOnPOS.Location = new System.Drawing.Point(8, 198);
            this.checkBoxArticlesLikeOnPOS.Name = "checkBoxArticlesLikeOnPOS";
            this.checkBoxArticlesLikeOnPOS.Size = new System.Drawing.Size(225, 20);
            this.checkBoxArticlesLikeOnPOS.TabIndex = 8;
            this.checkBoxArticlesLikeOnPOS.Text = "Menu jak na POS";
            this.checkBoxArticlesLikeOnPOS.CheckedChanged += new System.EventHandler(this.checkBoxArticlesLikeOnPOS_CheckedChanged);
            // 
            // buttonZakoncz
            // 
            this.buttonZakoncz.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonZakoncz.Location = new System.Drawing.Point(161, 236);
            this.buttonZakoncz.Name = "buttonZakoncz";
            this.buttonZakoncz.Size = new System.Drawing.Size(72, 21);
            this.buttonZakoncz.TabIndex = 9;
            this.buttonZakoncz.Text = "Zakończ";
            this.buttonZakoncz.Click += new System.EventHandler(this.buttonZakoncz_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Navy;
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Controls.Add(this.labelImport);
            this.panel1.Location = new System.Drawing.Point(10, 100);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(220, 48);
            this.panel1.Visible = false;
            // 
            // labelImport
            // 
            this.labelImport.BackColor = System.Drawing.Color.Navy;
            this.labelImport.ForeColor = System.Drawing.Color.White;
            this.labelImport.Location = new System.Drawing.Point(2, 4);
            this.labelImport.Name = "labelImport";
            this.labelImport.Size = new System.Drawing.Size(216, 16);
            this.labelImport.Text = "Łączenie z serwerem...";
            this.labelImport.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(4, 26);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(212, 16);
            this.progressBar1.Visible = false;
            // 
            // Okno_gl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonZakoncz);
            this.Controls.Add(this.checkBoxArticlesLikeOnPOS);
            this.Controls.Add(this.checkBoxShowHalls);
            this.Controls.Add(this.checkBoxBackToOrder);
            this.Controls.Add(this.checkBoxWifiOn);
            this.Controls.Add(this.buttonZapisz);
            this.Controls.Add(this.textBoxSerwer);
            this.Controls.Add(this.labelSerwer);
            this.Controls.Add(this.buttonPobierz);
            this.Controls.Add(this.labelDane);
            this.Controls.Add(this.buttonZaloguj);
            this.Controls.Add(this.textBoxHaslo);
            this.Controls.Add(this.labelHaslo);
            this.Controls.Add(this.labelWersja);
            this.Name = "Okno_gl";
            this.Text = "SOGA mobile";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public Okno_gl()
        {
            InitializeComponent();

            // The local database lives beside the program; a new file gets its tables at once.
            Wersja.Inicjacja();
            string plik = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bonownik.db");
            // Must be checked before Open, because opening the connection creates a missing file.
            bool nowa = !File.Exists(plik);
            glob.bazalite = new SQLiteConnection("Data Source=" + plik);
            glob.bazalite.Open();
            if (nowa)
                Wersja.StworzLokalnaBazeDanych();
            labelWersja.Text = Wersja.NazwaProgramu() + " " + Wersja.NrWersji() + " z dnia " + Wersja.WersjaZDnia();

            // A database of another version has to be removed first; AktualizacjaBazy has said so.
            Wersja.AktualizacjaBazy();
            if (Wersja.CzyBazaDoUsuniecia())
            {
                buttonZaloguj.Enabled = false;
                buttonPobierz.Enabled = false;
                // Returning here skips Sesja.Init and the settings load, leaving the form only
                // able to close.
                return;
            }

            Sesja.Init();
            textBoxSerwer.Text = KonfiguracjaPolaczen.GetSerwerMobile();
            // Setting Checked to true raises CheckedChanged, which writes the same value back
            // through the matching Konfiguracja setter.
            checkBoxWifiOn.Checked = Konfiguracja.GetWifiOn();
            checkBoxBackToOrder.Checked = Konfiguracja.GetBackToOrder();
            checkBoxShowHalls.Checked = Konfiguracja.GetShowHalls();
            checkBoxArticlesLikeOnPOS.Checked = Konfiguracja.GetArticlesLikeOnPOS();
            UstawLogowanie();
        }

        /// <summary>
        /// Logging in needs settings downloaded from the server.
        /// </summary>
        void UstawLogowanie()
        {
            // Both controls come from the same check, so the warning shows exactly when login is
            // disabled.
            buttonZaloguj.Enabled = Wersja.CzyDaneAktualne();
            labelDane.Visible = !Wersja.CzyDaneAktualne();
        }

        private void buttonZaloguj_Click(object sender, System.EventArgs e)
        {
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            // The password is compared exactly as typed. If several users share a password, the
            // first row read is used.
            cmd.CommandText = "select ID_UZ from UZYTKOWNICY where PASS_POCKET = @pass_pocket";
            cmd.Parameters.AddWithValue("@pass_pocket", textBoxHaslo.Text);
            SQLiteDataReader rdr = cmd.ExecuteReader();
            // On a wrong password the form stays as it is, and the typed text is kept.
            if (!rdr.Read())
            {
                rdr.Close();
                Mess.DoWarning("Nieprawidłowe hasło !");
                return;
            }
            Sesja.SetIdUz(Convert.ToInt32(rdr["ID_UZ"]));
            rdr.Close();
            Uprawnienia.Load();

            // The bills window stays open until the waiter logs out.
            Rachunki rachunki = new Rachunki();
            // ShowDialog blocks until Rachunki closes.
            rachunki.ShowDialog();
            rachunki.Dispose();
            // After logout the session is reset as at startup, and the password is cleared for the
            // next waiter.
            Sesja.Init();
            textBoxHaslo.Text = "";
        }

        private void buttonPobierz_Click(object sender, System.EventArgs e)
        {
            // The flag and the login button change only when the import reports success.
            if (Import.Start(this))
            {
                Wersja.SetNowaBaza(false);
                UstawLogowanie();
            }
        }

        private void buttonZapisz_Click(object sender, System.EventArgs e)
        {
            IPAddress adres;
            // Only text that parses as an IP address is saved; a host name is rejected. The text
            // is stored as typed.
            if (!IPAddress.TryParse(textBoxSerwer.Text, out adres))
            {
                Mess.DoWarning("Nieprawidłowy adres serwera !");
                return;
            }
            KonfiguracjaPolaczen.SetSerwerMobile(textBoxSerwer.Text);
        }

        private void checkBoxWifiOn_CheckedChanged(object sender, System.EventArgs e)
        {
            Konfiguracja.SetWifiOn(checkBoxWifiOn.Checked);
        }

        private void checkBoxBackToOrder_CheckedChanged(object sender, System.EventArgs e)
        {
            Konfiguracja.SetBackToOrder(checkBoxBackToOrder.Checked);
        }

        private void checkBoxShowHalls_CheckedChanged(object sender, System.EventArgs e)
        {
            Konfiguracja.SetShowHalls(checkBoxShowHalls.Checked);
        }

        private void checkBoxArticlesLikeOnPOS_CheckedChanged(object sender, System.EventArgs e)
        {
            Konfiguracja.SetArticlesLikeOnPOS(checkBoxArticlesLikeOnPOS.Checked);
        }

        private void buttonZakoncz_Click(object sender, System.EventArgs e)
        {
            // Closing the main form ends the program's main window.
            Close();
        }
    }
}
