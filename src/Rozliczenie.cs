/*
 * Shows one bill's table number and gross total, then settles it at the server with the payment
 * form the waiter taps, or prints a pro-forma. The constructor fills the labels and sets which
 * payment buttons can be used. All five payment buttons share one click handler, which reads the
 * form's ID from the button's Tag. A successful settlement closes the dialog with OK, and Anuluj
 * closes it with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyvoNo
{
    /// <summary>
    /// Settles a bill at the server with one payment form, or prints its pro-forma.
    /// </summary>
    public class Rozliczenie : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelStolik;
        private System.Windows.Forms.Label labelSuma;
        private System.Windows.Forms.Button buttonGotowka;
        private System.Windows.Forms.Button buttonKarta;
        private System.Windows.Forms.Button buttonPrzelew;
        private System.Windows.Forms.Button buttonKosztFirmy;
        private System.Windows.Forms.Button buttonHotel;
        private System.Windows.Forms.Button buttonProbny;
        private System.Windows.Forms.Button buttonAnuluj;

        /// <summary>
        /// Set once by the constructor before the labels are filled, and read by every handler;
        /// settling and printing both act on this bill.
        /// </summary>
        private Bill bill;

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
            this.label1 = new System.Windows.Forms.Label();
            this.labelStolik = new System.Windows.Forms.Label();
            this.labelSuma = new System.Windows.Forms.Label();
            this.buttonGotowka = new System.Windows.Forms.Button();
            this.buttonKarta = new System.Windows.Forms.Button();
            this.buttonPrzelew = new System.Windows.Forms.Button();
            this.buttonKosztFirmy = new System.Windows.Forms.Button();
            this.buttonHotel = new System.Windows.Forms.Button();
            this.buttonProbny = new System.Windows.Forms.Button();
            this.buttonAnuluj = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", ((System.Single)(9F)), System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(0, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 16);
            this.label1.Text = "Rozliczenie rachunku";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelStolik
            // 
            this.labelStolik.ForeColor = System.Drawing.Color.White;
            this.labelStolik.Location = new System.Drawing.Point(15, 32);
            this.labelStolik.Name = "labelStolik";
            this.labelStolik.Size = new System.Drawing.Size(210, 16);
            this.labelStolik.Text = "Stolik nr ";
            // 
            // labelSuma
            // 
            this.labelSuma.Font = new System.Drawing.Font("Tahoma", ((System.Single)(9F)), System.Drawing.FontStyle.Bold);
            this.labelSuma.ForeColor = System.Drawing.Color.White;
            this.labelSuma.Location = new System.Drawing.Point(15, 52);
            this.labelSuma.Name = "labelSuma";
            this.labelSuma.Size = new System.Drawing.Size(210, 16);
            this.labelSuma.Text = "Do zapłaty: ";
            // 
            // buttonGotowka
            // 
            this.buttonGotowka.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonGotowka.Location = new System.Drawing.Point(15, 84);
            this.buttonGotowka.Name = "buttonGotowka";
            this.buttonGotowka.Size = new System.Drawing.Size(100, 21);
            this.buttonGotowka.TabIndex = 0;
            this.buttonGotowka.Tag = 1;
            this.buttonGotowka.Text = "Gotówka";
            this.buttonGotowka.Click += new System.EventHandler(this.buttonPlatnosc_Click);
            // 
            // buttonKarta
            // 
            this.buttonKarta.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonKarta.Location = new System.Drawing.Point(125, 84);
            this.buttonKarta.Name = "buttonKarta";
            this.buttonKarta.Size = new System.Drawing.Size(100, 21);
            this.buttonKarta.TabIndex = 1;
            this.buttonKarta.Tag = 3;
            this.buttonKarta.Text = "Karta";
            this.buttonKarta.Click += new System.EventHandler(this.buttonPlatnosc_Click);
            // 
            // buttonPrzelew
            // 
            this.buttonPrzelew.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonPrzelew.Location = new System.Drawing.Point(15, 114);
            this.buttonPrzelew.Name = "buttonPrzelew";
            this.buttonPrzelew.Size = new System.Drawing.Size(100, 21);
            this.buttonPrzelew.TabIndex = 2;
            this.buttonPrzelew.Tag = 2;
            this.buttonPrzelew.Text = "Przelew";
            this.buttonPrzelew.Click += new System.EventHandler(this.buttonPlatnosc_Click);
            // 
            // buttonKosztFirmy
            // 
            this.buttonKosztFirmy.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonKosztFirmy.Location = new System.Drawing.Point(125, 114);
            this.buttonKosztFirmy.Name = "buttonKosztFirmy";
            this.buttonKosztFirmy.Size = new System.Drawing.Size(100, 21);
            this.buttonKosztFirmy.TabIndex = 3;
            this.buttonKosztFirmy.Tag = 99;
            this.buttonKosztFirmy.Text = "Koszt firmy";
            this.buttonKosztFirmy.Click += new System.EventHandler(this.buttonPlatnosc_Click);
            // 
            // buttonHotel
            // 
            this.buttonHotel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonHotel.Location = new System.Drawing.Point(15, 144);
            this.buttonHotel.Name = "buttonHotel";
            this.buttonHotel.Size = new System.Drawing.Size(100, 21);
            this.buttonHotel.TabIndex = 4;
            this.buttonHotel.Tag = 49;
            this.buttonHotel.Text = "Hotel";
            this.buttonHotel.Click += new System.EventHandler(this.buttonPlatnosc_Click);
            // 
            // buttonProbny
            // 
            this.buttonProbny.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonProbny.Location = new System.Drawing.Point(15, 228);
            this.buttonProbny.Name = "buttonProbny";
            this.buttonProbny.Size = new System.Drawing.Size(100, 21);
            this.buttonProbny.TabIndex = 5;
            this.buttonProbny.Text = "Rach. próbny";
            this.buttonProbny.Click += new System.EventHandler(this.buttonProbny_Click);
            // 
            // buttonAnuluj
            // 
            this.buttonAnuluj.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonAnuluj.Location = new System.Drawing.Point(125, 228);
            this.buttonAnuluj.Name = "buttonAnuluj";
            this.buttonAnuluj.Size = new System.Drawing.Size(100, 21);
            this.buttonAnuluj.TabIndex = 6;
            this.buttonAnuluj.Text = "Anuluj";
            this.buttonAnuluj.Click += new System.EventHandler(this.buttonAnuluj_Click);
            // 
            // Rozliczenie
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.buttonAnuluj);
            this.Controls.Add(this.buttonProbny);
            this.Controls.Add(this.buttonHotel);
            this.Controls.Add(this.buttonKosztFirmy);
            this.Controls.Add(this.buttonPrzelew);
            this.Controls.Add(this.buttonKarta);
            this.Controls.Add(this.buttonGotowka);
            this.Controls.Add(this.labelSuma);
            this.Controls.Add(this.labelStolik);
            this.Controls.Add(this.label1);
            this.Name = "Rozliczenie";
            this.Text = "SOGA mobile";
            this.ResumeLayout(false);
        }

        public Rozliczenie(Bill fBill)
        {
            bill = fBill;
            InitializeComponent();
            labelStolik.Text = "Stolik nr " + bill.GetStrNo();
            // Shows at least one integer digit and two decimals, so 5.5 shows as 5.50 and 0.3 as
            // 0.30.
            labelSuma.Text = "Do zapłaty: " + bill.GetGross().ToString("#0.00");
            // Each payment form needs the waiter's flag; Hotel exists only with the hotel link.
            buttonGotowka.Enabled = Uprawnienia.pl_gotowka != 0;
            buttonPrzelew.Enabled = Uprawnienia.pl_przelew != 0;
            buttonKarta.Enabled = Uprawnienia.pl_karta != 0;
            buttonHotel.Enabled = Uprawnienia.pl_hotel != 0;
            // Visible is set apart from Enabled, so with the hotel link off the button is hidden
            // whatever the waiter's flag is.
            buttonHotel.Visible = Konfiguracja.GetHotelApp();
            buttonKosztFirmy.Enabled = Uprawnienia.pl_koszt_firmy != 0;
        }

        /// <summary>
        /// The button's Tag holds the ID_FO of its payment form. A settled bill leaves the terminal.
        /// </summary>
        private void buttonPlatnosc_Click(object sender, System.EventArgs e)
        {
            // Karta passes Tag 3 and Przelew passes 2. When Account returns false nothing changes
            // and the dialog stays open for another choice.
            if (MobileClient.Account(bill, Convert.ToInt32(((Button)sender).Tag)))
            {
                Bills.Delete(bill.GetId());
                DialogResult = DialogResult.OK;
            }
        }

        private void buttonProbny_Click(object sender, System.EventArgs e)
        {
            // Only prints: the bill is kept and the form stays open.
            MobileClient.PrintReceipt(bill);
        }

        private void buttonAnuluj_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
