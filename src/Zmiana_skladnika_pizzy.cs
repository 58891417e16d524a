/*
 * Lets the user pick an article from a replacement group and either add it to a pizza as a new
 * ingredient or swap it for one existing ingredient. The price change is carried into the pizza's
 * unit price. The constructor fills listView1 from glob.bazalite, showing names and keeping
 * article ids in a hidden cell. The tap handler reads the id back and changes article through
 * AddItem or ReplaceItem, depending on whether component was set. The caller learns the outcome
 * from DialogResult: OK after a change, Cancel from Anuluj.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;

namespace CyvoNo
{
    /// <summary>
    /// Adds an ingredient to a pizza or replaces one, from the replacements of a group, and moves
    /// the pizza's price with it.
    /// </summary>
    public class Zmiana_skladnika_pizzy : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Button buttonAnuluj;

        private BillItem article;
        /// <summary>
        /// Stays null unless the constructor gets a positive fNo, and null makes the tap handler
        /// add rather than replace.
        /// </summary>
        private BillItem component;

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
            this.label1.Text = "Dodanie składnika pizzy";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // listView1
            // 
            this.listView1.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listView1.Columns.Add(this.columnHeader1);
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.Location = new System.Drawing.Point(3, 28);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(234, 190);
            this.listView1.TabIndex = 1;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Składnik";
            this.columnHeader1.Width = 210;
            // 
            // buttonAnuluj
            // 
            this.buttonAnuluj.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonAnuluj.Location = new System.Drawing.Point(85, 228);
            this.buttonAnuluj.Name = "buttonAnuluj";
            this.buttonAnuluj.Size = new System.Drawing.Size(70, 21);
            this.buttonAnuluj.TabIndex = 2;
            this.buttonAnuluj.Text = "Anuluj";
            this.buttonAnuluj.Click += new System.EventHandler(this.buttonAnuluj_Click);
            // 
            // Zmiana_skladnika_pizzy
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.buttonAnuluj);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.label1);
            this.Name = "Zmiana_skladnika_pizzy";
            this.Text = "SOGA mobile";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// fNo is the number of the ingredient to replace; 0 adds a new one.
        /// </summary>
        public Zmiana_skladnika_pizzy(BillItem fArticle, int fNo)
        {
            InitializeComponent();
            article = fArticle;
            // Starting from the pizza's own id means that, when adding, the query lists the
            // replacement group of the pizza itself.
            int id_tw = fArticle.GetArtId();
            if (fNo > 0)
            {
                component = fArticle.GetItem(fNo);
                id_tw = component.GetArtId();
                label1.Text = "Wymiana składnika pizzy";
            }

            // The replacements of the group that the ingredient (or, when adding, the pizza) names,
            // by name. The ingredient itself is left out: ReplaceItem refuses the same article.
            SQLiteCommand command = glob.bazalite.CreateCommand();
            command.CommandText = "select ZA.ID_TW, TW.NAZWA_TW";
            command.CommandText += " from ZAMIENNIKI ZA inner join TOWARY TW on ZA.ID_TW = TW.ID_TW";
            command.CommandText += " where ZA.ID_GRZA = (select ID_GRZA from TOWARY where ID_TW = @id_tw) and ZA.ID_TW <> @id_tw";
            command.CommandText += " order by TW.NAZWA_TW";
            // The one parameter serves both the group lookup and the exclusion of that same
            // article.
            command.Parameters.AddWithValue("@id_tw", id_tw);
            SQLiteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                // The second cell (article id) has no column, so it stays hidden.
                ListViewItem lvi = new ListViewItem(Convert.ToString(reader["NAZWA_TW"]));
                lvi.SubItems.Add(Convert.ToString(reader["ID_TW"]));
                listView1.Items.Add(lvi);
            }
            reader.Close();
        }

        /// <summary>
        /// The new ingredient costs its own price plus the pizza's surcharge, and the pizza's unit
        /// price takes it in, as Zamowienie gives it back when an ingredient is removed.
        /// </summary>
        private void listView1_ItemActivate(object sender, System.EventArgs e)
        {
            // The id comes from the hidden cell filled in the constructor; with one-click
            // activation the focused row is the row just tapped.
            int id_tw = Convert.ToInt32(listView1.FocusedItem.SubItems[1].Text);
            // The surcharge depends on the pizza, not on the chosen ingredient, and both branches
            // add it.
            decimal surcharge = Operacje.GetSurchargeForAdditionToArticle(article.GetArtId());
            if (component == null)
            {
                BillItem c = article.AddItem(id_tw);
                // Example: an ingredient at 3.00 with a surcharge of 1.00 costs 4.00, and a pizza
                // at 20.00 then becomes 24.00.
                c.SetUnitGrossPrice(c.GetUnitGrossPrice() + surcharge);
                c.SetAdditional(2);
                c.SetLevel(1);
                c.SetChangeableQuantity(0);
                article.SetUnitGrossPrice(article.GetUnitGrossPrice() + c.GetUnitGrossPrice());
            }
            else
            {
                BillItem r = article.ReplaceItem(component, id_tw);
                r.SetUnitGrossPrice(r.GetUnitGrossPrice() + surcharge);
                // The old ingredient's price goes, but the pizza never drops below its own price.
                decimal price = article.GetUnitGrossPrice() - component.GetUnitGrossPrice();
                decimal basePrice = Operacje.GetPriceForArticle(article.GetArtId());
                // Example: with a base price of 20.00, a pizza at 24.00 losing a 4.00 ingredient
                // gives 20.00, which is kept. Had the pizza been 22.00, the 18.00 would be lifted
                // to 20.00, and a new ingredient at 5.00 then ends the pizza at 25.00.
                if (price < basePrice)
                {
                    price = basePrice;
                }
                article.SetUnitGrossPrice(price + r.GetUnitGrossPrice());
            }
            // Setting DialogResult closes a form shown with ShowDialog; by then article has
            // already been changed.
            DialogResult = DialogResult.OK;
        }

        private void buttonAnuluj_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
