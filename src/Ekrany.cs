/*
 * Lets the waiter add articles to a Bill in one of two modes, chosen once in the constructor from
 * Konfiguracja.GetArticlesLikeOnPOS(). In list mode listView1 first shows the groups of GRUPY, and
 * a tap on a group shows that group's articles from TOWARY, priced at the current price level. In
 * POS mode panel1 is filled with a grid of buttons built from the EKRANY rows of one screen
 * number, and each key either adds an article or switches to another screen. Both paths end in
 * Dodaj, which adds the line to the bill and, for a set, adds its default components. The id_gr
 * field decides what a list tap means, and dodano decides the dialog result when the form is
 * closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;

namespace CyvoNo
{
    /// <summary>
    /// Adds articles to the bill: from the lists of groups and their articles, or from the POS
    /// menu screens (EKRANY) when Konfiguracja.GetArticlesLikeOnPOS() is set.
    /// </summary>
    public class Ekrany : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonWstecz;
        private System.Windows.Forms.Button buttonZamknij;

        private Bill bill;
        // The group whose articles the list shows; 0 while it shows the groups.
        private int id_gr;
        // The lowest NR_EK, the screen shown first.
        private int nr_ek_start;
        /// <summary>
        /// Set by Dodaj once any article has been added; buttonZamknij_Click turns it into OK or
        /// Cancel.
        /// </summary>
        private bool dodano;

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
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonWstecz = new System.Windows.Forms.Button();
            this.buttonZamknij = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", ((System.Single)(9F)), System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(0, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 16);
            this.label1.Text = "Nowa pozycja";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // listView1
            // 
            this.listView1.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listView1.Columns.Add(this.columnHeader1);
            this.listView1.Columns.Add(this.columnHeader2);
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.Location = new System.Drawing.Point(3, 28);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(234, 208);
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Nazwa";
            this.columnHeader1.Width = 160;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Cena";
            this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader2.Width = 55;
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(0, 28);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 208);
            // 
            // buttonWstecz
            // 
            this.buttonWstecz.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonWstecz.Location = new System.Drawing.Point(3, 242);
            this.buttonWstecz.Name = "buttonWstecz";
            this.buttonWstecz.Size = new System.Drawing.Size(70, 21);
            this.buttonWstecz.TabIndex = 1;
            this.buttonWstecz.Text = "Wstecz";
            this.buttonWstecz.Click += new System.EventHandler(this.buttonWstecz_Click);
            // 
            // buttonZamknij
            // 
            this.buttonZamknij.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonZamknij.Location = new System.Drawing.Point(167, 242);
            this.buttonZamknij.Name = "buttonZamknij";
            this.buttonZamknij.Size = new System.Drawing.Size(70, 21);
            this.buttonZamknij.TabIndex = 2;
            this.buttonZamknij.Text = "Zamknij";
            this.buttonZamknij.Click += new System.EventHandler(this.buttonZamknij_Click);
            // 
            // Ekrany
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.buttonZamknij);
            this.Controls.Add(this.buttonWstecz);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.label1);
            this.Name = "Ekrany";
            this.Text = "SOGA mobile";
            this.ResumeLayout(false);
        }

        public Ekrany(Bill fBill)
        {
            InitializeComponent();
            bill = fBill;
            // Only one of the two views is shown; they sit in the same area below the title.
            listView1.Visible = !Konfiguracja.GetArticlesLikeOnPOS();
            panel1.Visible = Konfiguracja.GetArticlesLikeOnPOS();
            if (Konfiguracja.GetArticlesLikeOnPOS())
            {
                SQLiteCommand cmd = glob.bazalite.CreateCommand();
                // ifnull turns an empty EKRANY table into screen 0, so PokazEkran then builds an
                // empty panel instead of failing on a null.
                cmd.CommandText = "select ifnull(min(NR_EK), 0) from EKRANY";
                nr_ek_start = Convert.ToInt32(cmd.ExecuteScalar());
                PokazEkran(nr_ek_start);
            }
            else
            {
                PokazGrupy();
            }
        }

        /// <summary>
        /// The third cell of each row carries the id; it has no column, so it stays hidden.
        /// </summary>
        private void PokazGrupy()
        {
            // Resetting id_gr to 0 makes the next tap open a group rather than add an article.
            id_gr = 0;
            listView1.Items.Clear();
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "select ID_GR, NAZWA_GR from GRUPY order by ID_GR";
            SQLiteDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                listView1.Items.Add(new ListViewItem(new string[] { Convert.ToString(rdr["NAZWA_GR"]), "", Convert.ToString(rdr["ID_GR"]) }));
            }
            rdr.Close();
        }

        private void PokazTowary(int fIdGr)
        {
            id_gr = fIdGr;
            listView1.Items.Clear();
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            // Only the price column name is built into the SQL text, from the price level; for
            // example, level 2 reads CENA_SP_B_2. The group id goes in as a parameter.
            cmd.CommandText = "select ID_TW, NAZWA_TW, CENA_SP_B_" + PriceLevelManager.GetActualPriceLevel().ToString() + " as CENA";
            cmd.CommandText += " from TOWARY where ID_GR = @id_gr order by NAZWA_TW";
            cmd.Parameters.AddWithValue("@id_gr", fIdGr);
            SQLiteDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                listView1.Items.Add(new ListViewItem(new string[] { Convert.ToString(rdr["NAZWA_TW"]),
                    Convert.ToDecimal(rdr["CENA"]).ToString("#0.00"), Convert.ToString(rdr["ID_TW"]) }));
            }
            rdr.Close();
        }

        /// <summary>
        /// The screen's keys on a grid by X_KL (column) and Y_KL (row), the cells sized so that
        /// the largest X_KL and Y_KL of the screen still fit in the panel.
        /// </summary>
        private void PokazEkran(int fNrEk)
        {
            // Removes the previous screen's keys before this screen's keys are added.
            panel1.Controls.Clear();
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            // Adding 1 turns the largest zero-based position into a count of columns or rows. A
            // screen with no keys gives ifnull(null, 0) + 1 = 1, so the divisions below never
            // divide by zero.
            cmd.CommandText = "select ifnull(max(X_KL), 0) + 1, ifnull(max(Y_KL), 0) + 1 from EKRANY where NR_EK = @nr_ek";
            cmd.Parameters.AddWithValue("@nr_ek", fNrEk);
            SQLiteDataReader rdr = cmd.ExecuteReader();
            rdr.Read();
            // Integer division. For example, with a width of 240 and a largest X_KL of 3 there are
            // 4 columns of 60 pixels. A height of 208 with a largest Y_KL of 5 gives 6 rows of 34
            // pixels. With only 2 rows the height would be 104, which is capped at 48.
            int w = panel1.Width / Convert.ToInt32(rdr[0]);
            int h = Math.Min(panel1.Height / Convert.ToInt32(rdr[1]), 48);
            rdr.Close();

            // Reuses cmd, so the @nr_ek parameter added above still applies to this query.
            cmd.CommandText = "select X_KL, Y_KL, NAZWA_KL, FUN, PAR_1 from EKRANY where NR_EK = @nr_ek";
            rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                Button b = new Button();
                b.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
                // The 1-pixel offset here, together with the 2-pixel shrink below, leaves a
                // 2-pixel gap between neighbouring keys.
                b.Location = new System.Drawing.Point(Convert.ToInt32(rdr["X_KL"]) * w + 1, Convert.ToInt32(rdr["Y_KL"]) * h + 1);
                b.Size = new System.Drawing.Size(w - 2, h - 2);
                b.Text = Convert.ToString(rdr["NAZWA_KL"]);
                // klawisz_Click reads this pair back: index 0 holds FUN and index 1 holds PAR_1.
                b.Tag = new int[] { Convert.ToInt32(rdr["FUN"]), Convert.ToInt32(rdr["PAR_1"]) };
                b.Click += new System.EventHandler(this.klawisz_Click);
                panel1.Controls.Add(b);
            }
            rdr.Close();
        }

        /// <summary>
        /// FUN 1 adds article PAR_1, FUN 2 opens screen PAR_1.
        /// </summary>
        private void klawisz_Click(object sender, System.EventArgs e)
        {
            int[] klawisz = (int[])((Button)sender).Tag;
            // Any FUN other than 1 or 2 makes the key do nothing.
            if (klawisz[0] == 1)
                Dodaj(klawisz[1]);
            else if (klawisz[0] == 2)
                PokazEkran(klawisz[1]);
        }

        private void listView1_ItemActivate(object sender, System.EventArgs e)
        {
            // Reads the id from the hidden third cell; id_gr tells whether it is a group id or an
            // article id.
            int id = Convert.ToInt32(listView1.FocusedItem.SubItems[2].Text);
            if (id_gr == 0)
                PokazTowary(id);
            else
                Dodaj(id);
        }

        /// <summary>
        /// A set gets its default components: the first option (lowest NR_POZ) of each of its
        /// POZZEST levels. A pizza's ingredients come with AddItem itself.
        /// </summary>
        private void Dodaj(int fIdTw)
        {
            BillItem item = bill.AddItem(fIdTw);
            // Only lines whose article type is "S" get their components added here.
            if (item.GetArtType() == "S")
            {
                SQLiteCommand cmd = glob.bazalite.CreateCommand();
                cmd.CommandText = "select RE.ID_SKLAD, RE.ILOSC, RE.POZIOM";
                cmd.CommandText += " from POZZEST PZ inner join RECEPTURY RE on RE.ID_ASORT = PZ.ID_TW and RE.POZIOM = PZ.POZIOM";
                cmd.CommandText += " where PZ.ID_TW = @id_tw";
                // For each level, only the recipe row with the lowest NR_POZ is kept. For example,
                // if level 1 has rows with NR_POZ 1, 2 and 3, only row 1 is added.
                cmd.CommandText += " and RE.NR_POZ = (select min(NR_POZ) from RECEPTURY where ID_ASORT = PZ.ID_TW and POZIOM = PZ.POZIOM)";
                cmd.CommandText += " order by PZ.POZIOM";
                cmd.Parameters.AddWithValue("@id_tw", fIdTw);
                SQLiteDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    BillItem skladnik = item.AddItem(Convert.ToInt32(rdr["ID_SKLAD"]));
                    skladnik.SetQuantity(Convert.ToDouble(rdr["ILOSC"]));
                    skladnik.SetLevel(Convert.ToInt32(rdr["POZIOM"]));
                    skladnik.SetChangeableQuantity(0);
                }
                rdr.Close();
            }
            // With GetBackToOrder off, the form stays open, so several articles can be added in
            // one visit.
            dodano = true;
            if (Konfiguracja.GetBackToOrder())
                DialogResult = DialogResult.OK;
        }

        private void buttonWstecz_Click(object sender, System.EventArgs e)
        {
            // Goes back to the first screen or to the group list, not to the step before.
            if (Konfiguracja.GetArticlesLikeOnPOS())
                PokazEkran(nr_ek_start);
            else
                PokazGrupy();
        }

        private void buttonZamknij_Click(object sender, System.EventArgs e)
        {
            // OK when at least one article was added during this visit, even if the dialog was not
            // closed automatically.
            DialogResult = dodano ? DialogResult.OK : DialogResult.Cancel;
        }
    }
}
