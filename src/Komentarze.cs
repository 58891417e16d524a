/*
 * Edits the comments of a single BillItem. The constructor fills the upper list with the
 * predefined texts from KOMENTARZE in ID_KO order and then shows the item's current comments. Each
 * action changes the item first and then calls PokazKomentarze, which rebuilds the lower list from
 * GetComments, so the lower list follows the item after every change. OK only closes the form;
 * every change has already been written to the item.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;

namespace CyvoNo
{
    /// <summary>
    /// Comments of one bill line or component: predefined ones from KOMENTARZE or the waiter's
    /// own text. Changes go straight into the item.
    /// </summary>
    public class Komentarze : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button buttonDodaj;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListView listView2;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Button buttonUsun;
        private System.Windows.Forms.Button buttonWyczysc;
        private System.Windows.Forms.Button buttonOK;

        /// <summary>
        /// The item whose comments this form edits directly.
        /// </summary>
        private BillItem article;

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
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.buttonDodaj = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.listView2 = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.buttonUsun = new System.Windows.Forms.Button();
            this.buttonWyczysc = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", ((System.Single)(9F)), System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(0, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 16);
            this.label1.Text = "Komentarze";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // listView1
            // 
            this.listView1.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listView1.Columns.Add(this.columnHeader1);
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.Location = new System.Drawing.Point(3, 22);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(234, 86);
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Komentarz";
            this.columnHeader1.Width = 215;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(3, 112);
            this.textBox1.MaxLength = 40;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(168, 21);
            this.textBox1.TabIndex = 1;
            // 
            // buttonDodaj
            // 
            this.buttonDodaj.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonDodaj.Location = new System.Drawing.Point(177, 112);
            this.buttonDodaj.Name = "buttonDodaj";
            this.buttonDodaj.Size = new System.Drawing.Size(60, 21);
            this.buttonDodaj.TabIndex = 2;
            this.buttonDodaj.Text = "Dodaj";
            this.buttonDodaj.Click += new System.EventHandler(this.buttonDodaj_Click);
            // 
            // label2
            // 
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(3, 138);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(234, 16);
            this.label2.Text = "Komentarze pozycji:";
            // 
            // listView2
            // 
            this.listView2.Columns.Add(this.columnHeader2);
            this.listView2.FullRowSelect = true;
            this.listView2.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView2.Location = new System.Drawing.Point(3, 156);
            this.listView2.Name = "listView2";
            this.listView2.Size = new System.Drawing.Size(234, 80);
            this.listView2.TabIndex = 3;
            this.listView2.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Komentarz";
            this.columnHeader2.Width = 215;
            // 
            // buttonUsun
            // 
            this.buttonUsun.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonUsun.Location = new System.Drawing.Point(3, 242);
            this.buttonUsun.Name = "buttonUsun";
            this.buttonUsun.Size = new System.Drawing.Size(58, 21);
            this.buttonUsun.TabIndex = 4;
            this.buttonUsun.Text = "Usuń";
            this.buttonUsun.Click += new System.EventHandler(this.buttonUsun_Click);
            // 
            // buttonWyczysc
            // 
            this.buttonWyczysc.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonWyczysc.Location = new System.Drawing.Point(67, 242);
            this.buttonWyczysc.Name = "buttonWyczysc";
            this.buttonWyczysc.Size = new System.Drawing.Size(70, 21);
            this.buttonWyczysc.TabIndex = 5;
            this.buttonWyczysc.Text = "Wyczyść";
            this.buttonWyczysc.Click += new System.EventHandler(this.buttonWyczysc_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonOK.Location = new System.Drawing.Point(179, 242);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(58, 21);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // Komentarze
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonWyczysc);
            this.Controls.Add(this.buttonUsun);
            this.Controls.Add(this.listView2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonDodaj);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.label1);
            this.Name = "Komentarze";
            this.Text = "SOGA mobile";
            this.ResumeLayout(false);
        }

        public Komentarze(BillItem fArticle)
        {
            InitializeComponent();
            article = fArticle;

            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "select KOMENTARZ from KOMENTARZE order by ID_KO";
            SQLiteDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                listView1.Items.Add(Convert.ToString(rdr["KOMENTARZ"]));
            }
            rdr.Close();
            PokazKomentarze();
        }

        private void PokazKomentarze()
        {
            // Rebuilt from scratch each time, so the list never holds entries the item no longer
            // has.
            listView2.Items.Clear();
            foreach (string komentarz in article.GetComments())
            {
                listView2.Items.Add(komentarz);
            }
        }

        private void listView1_ItemActivate(object sender, System.EventArgs e)
        {
            // A single tap on a predefined text adds that text as a comment.
            article.AddComment(listView1.FocusedItem.Text);
            PokazKomentarze();
        }

        private void buttonDodaj_Click(object sender, System.EventArgs e)
        {
            // Text made only of spaces is rejected. The stored comment is the trimmed text, at
            // most 40 characters because of MaxLength.
            if (textBox1.Text.Trim() == "")
            {
                Mess.DoWarning("Wpisz treść komentarza !");
                return;
            }
            article.AddComment(textBox1.Text.Trim());
            textBox1.Text = "";
            PokazKomentarze();
        }

        private void buttonUsun_Click(object sender, System.EventArgs e)
        {
            // Nothing happens when no comment is focused.
            if (listView2.FocusedItem != null)
            {
                // The comment is passed by its text, not by its position in the list.
                article.DeleteComment(listView2.FocusedItem.Text);
                PokazKomentarze();
            }
        }

        private void buttonWyczysc_Click(object sender, System.EventArgs e)
        {
            article.ClearAllComments();
            PokazKomentarze();
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // No Cancel exists here, because the item was already changed by each action.
            DialogResult = DialogResult.OK;
        }
    }
}
