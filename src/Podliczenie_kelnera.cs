/*
 * Reads from the local SQLite connection glob.bazalite every bill whose ID_UZ equals
 * Sesja.GetIdUz(), lists its number and value, then shows how many there were and their sum. All
 * the work happens in the constructor, so the figures are a snapshot taken when the form is built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;

namespace CyvoNo
{
    /// <summary>
    /// The logged-in waiter's open bills, their count and total.
    /// </summary>
    public class Podliczenie_kelnera : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Label labelIlosc;
        private System.Windows.Forms.Label labelSuma;
        private System.Windows.Forms.Button buttonZamknij;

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
            this.labelIlosc = new System.Windows.Forms.Label();
            this.labelSuma = new System.Windows.Forms.Label();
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
            this.label1.Text = "Podliczenie kelnera";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // listView1
            // 
            this.listView1.Columns.Add(this.columnHeader1);
            this.listView1.Columns.Add(this.columnHeader2);
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.Location = new System.Drawing.Point(3, 28);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(234, 150);
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Rachunek";
            this.columnHeader1.Width = 120;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Suma";
            this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader2.Width = 90;
            // 
            // labelIlosc
            // 
            this.labelIlosc.ForeColor = System.Drawing.Color.White;
            this.labelIlosc.Location = new System.Drawing.Point(15, 184);
            this.labelIlosc.Name = "labelIlosc";
            this.labelIlosc.Size = new System.Drawing.Size(210, 16);
            this.labelIlosc.Text = "Liczba rachunków: ";
            // 
            // labelSuma
            // 
            this.labelSuma.Font = new System.Drawing.Font("Tahoma", ((System.Single)(9F)), System.Drawing.FontStyle.Bold);
            this.labelSuma.ForeColor = System.Drawing.Color.White;
            this.labelSuma.Location = new System.Drawing.Point(15, 204);
            this.labelSuma.Name = "labelSuma";
            this.labelSuma.Size = new System.Drawing.Size(210, 16);
            this.labelSuma.Text = "Razem: ";
            // 
            // buttonZamknij
            // 
            this.buttonZamknij.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonZamknij.Location = new System.Drawing.Point(161, 236);
            this.buttonZamknij.Name = "buttonZamknij";
            this.buttonZamknij.Size = new System.Drawing.Size(64, 21);
            this.buttonZamknij.TabIndex = 1;
            this.buttonZamknij.Text = "Zamknij";
            this.buttonZamknij.Click += new System.EventHandler(this.buttonZamknij_Click);
            // 
            // Podliczenie_kelnera
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.buttonZamknij);
            this.Controls.Add(this.labelSuma);
            this.Controls.Add(this.labelIlosc);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.label1);
            this.Name = "Podliczenie_kelnera";
            this.Text = "SOGA mobile";
            this.ResumeLayout(false);
        }

        public Podliczenie_kelnera()
        {
            InitializeComponent();
            int ilosc = 0;
            decimal suma = 0;
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "select RA.CALY_NR, RA.WART_BU";
            // The inner join leaves out any bill whose ID_ST has no STOLY row, so that bill is
            // neither listed nor counted.
            cmd.CommandText += " from RACHUNKI RA inner join STOLY ST on RA.ID_ST = ST.ID_ST";
            cmd.CommandText += " where RA.ID_UZ = @id_uz";
            cmd.CommandText += " order by ST.NR_ST, RA.POZ_ST";
            cmd.Parameters.AddWithValue("@id_uz", Sesja.GetIdUz());
            SQLiteDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                // One decimal feeds both the row text and the sum: values 12.5 and 7.25 show as
                // 12.50 and 7.25, and the total as 19.75.
                decimal wart_bu = Convert.ToDecimal(rdr["WART_BU"]);
                listView1.Items.Add(new ListViewItem(new string[] { Convert.ToString(rdr["CALY_NR"]), wart_bu.ToString("#0.00") }));
                ilosc++;
                suma += wart_bu;
            }
            rdr.Close();
            labelIlosc.Text = "Liczba rachunków: " + ilosc.ToString();
            // With no bills the labels read a count of 0 and a total of 0.00.
            labelSuma.Text = "Razem: " + suma.ToString("#0.00");
        }

        private void buttonZamknij_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }
    }
}
