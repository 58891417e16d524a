/*
 * Lets the waiter pick a table. Halls are read from the local SQLite database into a drop-down,
 * and choosing a hall reloads the list with that hall's tables. The constructor loads the halls
 * and selects the first one, and that selection runs the handler that loads its tables. A single
 * tap on a table stores its number and closes the dialog with OK, and the caller then reads the
 * number through GetActiveTableNo. Anuluj closes the dialog with Cancel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;

namespace CyvoNo
{
    /// <summary>
    /// Choice of a table from the halls: tapping a table closes the form with OK.
    /// </summary>
    public class Sale_stoly : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxSale;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Button buttonAnuluj;
        /// <summary>
        /// Hall IDs kept in the same order as the drop-down items, so item i belongs to hall
        /// id_sal[i]. For halls with IDs 7 and 4 in NR_SA order, picking the second item queries
        /// ID_SA 4.
        /// </summary>
        private List<int> id_sal = new List<int>();
        /// <summary>
        /// Stays 0 unless a table was tapped, so it means something only after an OK result.
        /// </summary>
        private int active_table_no;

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
            this.comboBoxSale = new System.Windows.Forms.ComboBox();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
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
            this.label1.Text = "Wybierz stolik";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // comboBoxSale
            // 
            this.comboBoxSale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSale.Location = new System.Drawing.Point(3, 28);
            this.comboBoxSale.Name = "comboBoxSale";
            this.comboBoxSale.Size = new System.Drawing.Size(234, 22);
            this.comboBoxSale.TabIndex = 1;
            this.comboBoxSale.SelectedIndexChanged += new System.EventHandler(this.comboBoxSale_SelectedIndexChanged);
            // 
            // listView1
            // 
            this.listView1.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listView1.Columns.Add(this.columnHeader1);
            this.listView1.Columns.Add(this.columnHeader2);
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.Location = new System.Drawing.Point(3, 55);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(234, 167);
            this.listView1.TabIndex = 2;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Nr";
            this.columnHeader1.Width = 50;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Nazwa";
            this.columnHeader2.Width = 160;
            // 
            // buttonAnuluj
            // 
            this.buttonAnuluj.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonAnuluj.Location = new System.Drawing.Point(161, 228);
            this.buttonAnuluj.Name = "buttonAnuluj";
            this.buttonAnuluj.Size = new System.Drawing.Size(64, 21);
            this.buttonAnuluj.TabIndex = 3;
            this.buttonAnuluj.Text = "Anuluj";
            this.buttonAnuluj.Click += new System.EventHandler(this.buttonAnuluj_Click);
            // 
            // Sale_stoly
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.buttonAnuluj);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.comboBoxSale);
            this.Controls.Add(this.label1);
            this.Name = "Sale_stoly";
            this.Text = "SOGA mobile";
            this.ResumeLayout(false);
        }

        public Sale_stoly()
        {
            InitializeComponent();
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "select ID_SA, NAZWA_SA from SALE order by NR_SA";
            SQLiteDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                id_sal.Add(Convert.ToInt32(rdr["ID_SA"]));
                comboBoxSale.Items.Add(Convert.ToString(rdr["NAZWA_SA"]));
            }
            rdr.Close();
            // Choosing the first hall fills the list of its tables.
            if (comboBoxSale.Items.Count > 0)
                comboBoxSale.SelectedIndex = 0;
        }

        public int GetActiveTableNo()
        {
            return active_table_no;
        }

        private void comboBoxSale_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            listView1.Items.Clear();
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "select NR_ST, NAZWA_ST from STOLY where ID_SA = @id_sa order by NR_ST";
            cmd.Parameters.AddWithValue("@id_sa", id_sal[comboBoxSale.SelectedIndex]);
            SQLiteDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                // The number goes in the first column because the item's Text, which is read when
                // the item is activated, is that column.
                listView1.Items.Add(new ListViewItem(new string[] { Convert.ToString(rdr["NR_ST"]), Convert.ToString(rdr["NAZWA_ST"]) }));
            }
            rdr.Close();
        }

        private void listView1_ItemActivate(object sender, System.EventArgs e)
        {
            active_table_no = Convert.ToInt32(listView1.FocusedItem.Text);
            DialogResult = DialogResult.OK;
        }

        private void buttonAnuluj_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
