/*
 * Works on two Bill objects held in memory: the constructor loads the chosen bill and creates an
 * empty one, and GridLoader.Load redraws both list views from them after every change. The arrow
 * buttons run Przenies in opposite directions; it finds lines through the hidden list columns and
 * through the second numbers set up by CopyNo. Nothing is written by Update until Podziel, which
 * refuses to run while the new bill is empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyvoNo
{
    /// <summary>
    /// Splits a bill: lines move unit by unit to a new bill at the same table.
    /// </summary>
    public class Podzial : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Button buttonDoNowego;
        private System.Windows.Forms.Button buttonDoStarego;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListView listView2;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.Button buttonPodziel;
        private System.Windows.Forms.Button buttonAnuluj;

        /// <summary>
        /// The loaded bill; Przenies compares its source against this reference to choose how an
        /// emptied line is removed.
        /// </summary>
        private Bill bill;
        private Bill nowy;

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
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.buttonDoNowego = new System.Windows.Forms.Button();
            this.buttonDoStarego = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.listView2 = new System.Windows.Forms.ListView();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.buttonPodziel = new System.Windows.Forms.Button();
            this.buttonAnuluj = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", ((System.Single)(9F)), System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(0, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 16);
            this.label1.Text = "Rachunek ";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // listView1
            // 
            this.listView1.Columns.Add(this.columnHeader1);
            this.listView1.Columns.Add(this.columnHeader2);
            this.listView1.Columns.Add(this.columnHeader3);
            this.listView1.Columns.Add(this.columnHeader4);
            this.listView1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.Location = new System.Drawing.Point(0, 22);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(240, 90);
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Lp";
            this.columnHeader1.Width = 18;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Artykuł";
            this.columnHeader2.Width = 120;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Ilosc";
            this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader3.Width = 30;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Wartość";
            this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader4.Width = 55;
            // 
            // buttonDoNowego
            // 
            this.buttonDoNowego.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonDoNowego.Location = new System.Drawing.Point(45, 116);
            this.buttonDoNowego.Name = "buttonDoNowego";
            this.buttonDoNowego.Size = new System.Drawing.Size(70, 21);
            this.buttonDoNowego.TabIndex = 1;
            this.buttonDoNowego.Text = ">>";
            this.buttonDoNowego.Click += new System.EventHandler(this.buttonDoNowego_Click);
            // 
            // buttonDoStarego
            // 
            this.buttonDoStarego.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonDoStarego.Location = new System.Drawing.Point(125, 116);
            this.buttonDoStarego.Name = "buttonDoStarego";
            this.buttonDoStarego.Size = new System.Drawing.Size(70, 21);
            this.buttonDoStarego.TabIndex = 2;
            this.buttonDoStarego.Text = "<<";
            this.buttonDoStarego.Click += new System.EventHandler(this.buttonDoStarego_Click);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", ((System.Single)(9F)), System.Drawing.FontStyle.Bold);
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(0, 141);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(240, 16);
            this.label2.Text = "Nowy rachunek";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // listView2
            // 
            this.listView2.Columns.Add(this.columnHeader5);
            this.listView2.Columns.Add(this.columnHeader6);
            this.listView2.Columns.Add(this.columnHeader7);
            this.listView2.Columns.Add(this.columnHeader8);
            this.listView2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.listView2.FullRowSelect = true;
            this.listView2.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView2.Location = new System.Drawing.Point(0, 159);
            this.listView2.Name = "listView2";
            this.listView2.Size = new System.Drawing.Size(240, 79);
            this.listView2.TabIndex = 3;
            this.listView2.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Lp";
            this.columnHeader5.Width = 18;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Artykuł";
            this.columnHeader6.Width = 120;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Ilosc";
            this.columnHeader7.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader7.Width = 30;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Wartość";
            this.columnHeader8.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader8.Width = 55;
            // 
            // buttonPodziel
            // 
            this.buttonPodziel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonPodziel.Location = new System.Drawing.Point(45, 243);
            this.buttonPodziel.Name = "buttonPodziel";
            this.buttonPodziel.Size = new System.Drawing.Size(70, 21);
            this.buttonPodziel.TabIndex = 4;
            this.buttonPodziel.Text = "Podziel";
            this.buttonPodziel.Click += new System.EventHandler(this.buttonPodziel_Click);
            // 
            // buttonAnuluj
            // 
            this.buttonAnuluj.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonAnuluj.Location = new System.Drawing.Point(125, 243);
            this.buttonAnuluj.Name = "buttonAnuluj";
            this.buttonAnuluj.Size = new System.Drawing.Size(70, 21);
            this.buttonAnuluj.TabIndex = 5;
            this.buttonAnuluj.Text = "Anuluj";
            this.buttonAnuluj.Click += new System.EventHandler(this.buttonAnuluj_Click);
            // 
            // Podzial
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.buttonAnuluj);
            this.Controls.Add(this.buttonPodziel);
            this.Controls.Add(this.listView2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonDoStarego);
            this.Controls.Add(this.buttonDoNowego);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.label1);
            this.Name = "Podzial";
            this.Text = "SOGA mobile";
            this.ResumeLayout(false);
        }

        public Podzial(int fIdR)
        {
            InitializeComponent();
            bill = new Bill();
            bill.Load(fIdR);
            // The second numbers pair each line with its twin on the other bill.
            bill.CopyNo();
            // Starts with no lines and gets its table only in InitNew, when Podziel runs.
            nowy = new Bill();
            label1.Text = "Rachunek " + bill.GetStrNo();
            GridLoader.Load(listView1, bill);
            GridLoader.Load(listView2, nowy);
        }

        private void buttonDoNowego_Click(object sender, System.EventArgs e)
        {
            Przenies(listView1, bill, nowy);
        }

        private void buttonDoStarego_Click(object sender, System.EventArgs e)
        {
            Przenies(listView2, nowy, bill);
        }

        /// <summary>
        /// Moves one unit (or the rest, when under 1) of the chosen line to its twin on the other
        /// bill, or to a copy there. A source line at 0 is deleted; the new bill's own lines go
        /// unregistered, as they were never saved.
        /// </summary>
        private void Przenies(ListView fLista, Bill fZ, Bill fDo)
        {
            ListViewItem wiersz = fLista.FocusedItem;
            // Column 6 is the component number and column 7 the row kind ("9" a comment).
            if (wiersz == null || wiersz.SubItems[6].Text != "0" || wiersz.SubItems[7].Text == "9")
            {
                Mess.DoWarning("Musisz wybrać pozycję !");
                return;
            }
            // Kept as an index because both lists are rebuilt below.
            int wybrany = wiersz.Index;
            // Column 5 holds the number GetItem uses to look the line up in the source bill.
            BillItem item = fZ.GetItem(Convert.ToInt32(wiersz.SubItems[5].Text));
            // A quantity of 3 moves 1 and leaves 2; a quantity of 0.5 moves 0.5, leaves 0, and the
            // line is removed below.
            double ilosc = (item.GetQuantity() < 1) ? item.GetQuantity() : 1;
            BillItem twin = fDo.GetTwinItem(item.GetNo2());
            // When a twin with the same second number exists, its quantity grows; otherwise
            // AddItem puts a copy of the line on the target bill holding just the moved amount.
            if (twin != null)
                twin.SetQuantity(twin.GetQuantity() + ilosc);
            else
                fDo.AddItem(item).SetQuantity(ilosc);
            item.SetQuantity(item.GetQuantity() - ilosc);
            if (item.GetQuantity() == 0)
            {
                if (fZ == bill)
                    bill.DeleteItem(item);
                else
                    nowy.UnregisteredDeleteItem(item.GetNo());
            }
            GridLoader.Load(listView1, bill);
            GridLoader.Load(listView2, nowy);
            // The same row stays chosen, so repeated taps keep moving it.
            if (wybrany < fLista.Items.Count)
            {
                fLista.Items[wybrany].Focused = true;
                fLista.Items[wybrany].Selected = true;
            }
        }

        /// <summary>
        /// Saves both bills with status 4, so the split is sent with the next sending.
        /// </summary>
        private void buttonPodziel_Click(object sender, System.EventArgs e)
        {
            // When nothing was moved, nothing is saved and the form stays open.
            if (nowy.GetItems().Count == 0)
            {
                Mess.DoWarning("Nie przeniesiono żadnej pozycji !");
                return;
            }
            bill.ClearDeletedItems();
            bill.AlignPriorQuantityIfGreater();
            nowy.AlignPriorQuantity();
            // The new bill takes the source bill's table before either bill is saved.
            nowy.InitNew(bill.GetTableId());
            bill.Update();
            nowy.Update();
            // Statuses are set only after both Update calls, so the new bill's id is read once it
            // has been initialised and saved.
            Bills.SetShipmentStatus(bill.GetId(), 4);
            Bills.SetShipmentStatus(nowy.GetId(), 4);
            DialogResult = DialogResult.OK;
        }

        private void buttonAnuluj_Click(object sender, System.EventArgs e)
        {
            // Update is called only by Podziel, so cancelling here saves neither bill through this
            // form.
            DialogResult = DialogResult.Cancel;
        }
    }
}
