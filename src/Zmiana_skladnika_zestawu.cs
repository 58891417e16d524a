/*
 * Swaps one component of a set for another recipe option of the same level. The constructor takes
 * the component by its number and reads the set's other options from RECEPTURY, keeping each one's
 * article id and recipe quantity in hidden cells. A tap hands the id to ReplaceItem and copies the
 * quantity onto the new line. No price is touched here, and the caller reads DialogResult: OK
 * after a swap, Cancel from Anuluj.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;

namespace CyvoNo
{
    /// <summary>
    /// Replaces a component of a set by another option of the set at the same level.
    /// </summary>
    public class Zmiana_skladnika_zestawu : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Button buttonAnuluj;

        private BillItem article;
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
            this.label1.Text = "Wymiana składnika zestawu";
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
            this.columnHeader1.Text = "Artykuł";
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
            // Zmiana_skladnika_zestawu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.buttonAnuluj);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.label1);
            this.Name = "Zmiana_skladnika_zestawu";
            this.Text = "SOGA mobile";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// fNo is the component's number in the set.
        /// </summary>
        public Zmiana_skladnika_zestawu(BillItem fArticle, int fNo)
        {
            InitializeComponent();
            article = fArticle;
            // The query reads the component's level and id straight away, so fNo must name a
            // component of the set.
            component = fArticle.GetItem(fNo);

            // The set's other options at the component's level, by name.
            SQLiteCommand command = glob.bazalite.CreateCommand();
            command.CommandText = "select RE.ID_SKLAD, RE.ILOSC, TW.NAZWA_TW";
            command.CommandText += " from RECEPTURY RE inner join TOWARY TW on RE.ID_SKLAD = TW.ID_TW";
            command.CommandText += " where RE.ID_ASORT = @id_asort and RE.POZIOM = @poziom and RE.ID_SKLAD <> @id_sklad";
            command.CommandText += " order by TW.NAZWA_TW";
            command.Parameters.AddWithValue("@id_asort", article.GetArtId());
            // Only rows of the component's own level are offered: a level-2 component sees only
            // level-2 options.
            command.Parameters.AddWithValue("@poziom", component.GetLevel());
            command.Parameters.AddWithValue("@id_sklad", component.GetArtId());
            SQLiteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                // The second and third cells (article id, quantity) have no column, so they stay
                // hidden.
                ListViewItem lvi = new ListViewItem(Convert.ToString(reader["NAZWA_TW"]));
                lvi.SubItems.Add(Convert.ToString(reader["ID_SKLAD"]));
                lvi.SubItems.Add(Convert.ToDecimal(reader["ILOSC"]).ToString());
                listView1.Items.Add(lvi);
            }
            reader.Close();
        }

        private void listView1_ItemActivate(object sender, System.EventArgs e)
        {
            ListViewItem lvi = listView1.FocusedItem;
            BillItem r = article.ReplaceItem(component, Convert.ToInt32(lvi.SubItems[1].Text));
            // The new line takes the recipe quantity of the chosen option, not the old component's
            // quantity.
            r.SetQuantity(Convert.ToDouble(lvi.SubItems[2].Text));
            DialogResult = DialogResult.OK;
        }

        private void buttonAnuluj_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
