/*
 * Shows the open bills from the local SQLite database as a list and lets the user create,
 * continue, settle, divide, merge, move, delete and send them. filtrow_rach rebuilds the list from
 * RACHUNKI joined with STOLY, and it stores each bill's ID_R in a fifth sub-item that has no
 * column; GetBillId reads that sub-item back from the focused row. Each action checks the bill's
 * status and, where needed, a permission before opening another form or calling Bills or
 * MobileClient, then reloads the list. Merge and delete are two-step flows that keep state in
 * fields between clicks: id_r_1 with panelPolaczenie for merge, and id_r_for_delete with panel2
 * for delete.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SQLite;


namespace CyvoNo
{
	/// <summary>
	/// Main bill list form; every handler works on the bill in the focused row, or on none if no
	/// row is focused.
	/// </summary>
	public class Rachunki : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Button buttonLogout;
        private System.Windows.Forms.Button buttonNewBill;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Button buttonContinueBill;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonAccountBill;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem itemDeleteBill;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.MenuItem itemDivideBill;
        private System.Windows.Forms.MenuItem itemNewBill;
        private System.Windows.Forms.MenuItem itemContinueBill;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem itemAccountBill;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem itemMergeBill;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.Button buttonSendAll;
        private System.Windows.Forms.Panel panelPolaczenie;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label labelKelner;
        private System.Windows.Forms.MenuItem menuItem10;
        /// <summary>
        /// Bill chosen by itemDeleteBill_Click and kept until the user confirms on panel2 through
        /// button6_Click.
        /// </summary>
        int id_r_for_delete;
        private System.Windows.Forms.MenuItem itemSummary;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.MenuItem itemLogout;
        private System.Windows.Forms.MenuItem itemMoveBill;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuSend;
        /// <summary>
        /// First bill of a merge; above 0 only while merge mode is active, and reset to 0 when
        /// merge mode ends.
        /// </summary>
        int id_r_1;
        /// <summary>
        /// Second bill of a merge, set in listView1_ItemActivate just before Bills.Merge runs.
        /// </summary>
        int id_r_2;

        /// <summary>
        /// Frees the designer components container, if one was created, before the base form
        /// disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the controls and menus and wires their events; both the Menu item and the button
        /// route Logout and New to the same handlers.
        /// </summary>
        void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.itemSummary = new System.Windows.Forms.MenuItem();
            this.itemLogout = new System.Windows.Forms.MenuItem();
            this.buttonLogout = new System.Windows.Forms.Button();
            this.buttonNewBill = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.itemNewBill = new System.Windows.Forms.MenuItem();
            this.itemContinueBill = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.itemAccountBill = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.itemDivideBill = new System.Windows.Forms.MenuItem();
            this.itemMergeBill = new System.Windows.Forms.MenuItem();
            this.itemMoveBill = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.itemDeleteBill = new System.Windows.Forms.MenuItem();
            this.buttonContinueBill = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonAccountBill = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.button7 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonSendAll = new System.Windows.Forms.Button();
            this.panelPolaczenie = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.labelKelner = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuSend = new System.Windows.Forms.MenuItem();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panelPolaczenie.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem10);
            // 
            // menuItem10
            // 
            this.menuItem10.MenuItems.Add(this.itemSummary);
            this.menuItem10.MenuItems.Add(this.itemLogout);
            this.menuItem10.Text = "Menu";
            // 
            // itemSummary
            // 
            this.itemSummary.Text = "Podliczenie kelnera";
            this.itemSummary.Click += new System.EventHandler(this.itemSummary_Click);
            // 
            // itemLogout
            // 
            this.itemLogout.Text = "Wyloguj";
            this.itemLogout.Click += new System.EventHandler(this.buttonLogout_Click);
            // 
            // buttonLogout
            // 
            this.buttonLogout.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonLogout.Location = new System.Drawing.Point(161, 228);
            this.buttonLogout.Name = "buttonLogout";
            this.buttonLogout.Size = new System.Drawing.Size(64, 21);
            this.buttonLogout.TabIndex = 1;
            this.buttonLogout.Text = "Wyloguj";
            this.buttonLogout.Click += new System.EventHandler(this.buttonLogout_Click);
            // 
            // buttonNewBill
            // 
            this.buttonNewBill.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonNewBill.Location = new System.Drawing.Point(15, 28);
            this.buttonNewBill.Name = "buttonNewBill";
            this.buttonNewBill.Size = new System.Drawing.Size(48, 21);
            this.buttonNewBill.TabIndex = 2;
            this.buttonNewBill.Text = "Nowy";
            this.buttonNewBill.Click += new System.EventHandler(this.buttonNewBill_Click);
            // 
            // listView1
            // 
            this.listView1.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listView1.Columns.Add(this.columnHeader1);
            this.listView1.Columns.Add(this.columnHeader2);
            this.listView1.Columns.Add(this.columnHeader3);
            this.listView1.Columns.Add(this.columnHeader4);
            this.listView1.ContextMenu = this.contextMenu1;


            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            ListViewItem lvi= new ListViewItem();
            lvi.Text = "12 (1)";
            lvi.SubItems.Add("-");
            lvi.SubItems.Add("123,45");
            lvi.SubItems.Add("#");
            this.listView1.Items.Add(lvi);
            this.listView1.Location = new System.Drawing.Point(3, 55);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(234, 167);
            this.listView1.TabIndex = 3;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Stolik";
            this.columnHeader1.Width = 80;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "-";
            this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnHeader2.Width = 10;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Suma";
            this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader3.Width = 70;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "W";
            this.columnHeader4.Width = 60;
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.Add(this.itemNewBill);
            this.contextMenu1.MenuItems.Add(this.itemContinueBill);
            this.contextMenu1.MenuItems.Add(this.menuItem7);
            this.contextMenu1.MenuItems.Add(this.itemAccountBill);
            this.contextMenu1.MenuItems.Add(this.menuItem5);
            this.contextMenu1.MenuItems.Add(this.itemDivideBill);
            this.contextMenu1.MenuItems.Add(this.itemMergeBill);
            this.contextMenu1.MenuItems.Add(this.itemMoveBill);
            this.contextMenu1.MenuItems.Add(this.menuItem8);
            this.contextMenu1.MenuItems.Add(this.itemDeleteBill);
            this.contextMenu1.MenuItems.Add(this.menuItem1);
            this.contextMenu1.MenuItems.Add(this.menuSend);
            // 
            // itemNewBill
            // 
            this.itemNewBill.Text = "Nowy";
            this.itemNewBill.Click += new System.EventHandler(this.buttonNewBill_Click);
            // 
            // itemContinueBill
            // 
            this.itemContinueBill.Text = "Kontynuuj";
            this.itemContinueBill.Click += new System.EventHandler(this.buttonContinueBill_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Text = "-";
			// 
            // itemAccountBill
            // 
            this.itemAccountBill.Text = "Rozlicz";
            this.itemAccountBill.Click += new System.EventHandler(this.buttonAccountBill_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Text = "-";
            // 
            // itemDivideBill
            // 
            this.itemDivideBill.Text = "Podziel";
            this.itemDivideBill.Click += new System.EventHandler(this.itemDivideBill_Click);
            // 
            // itemMergeBill
            // 
            this.itemMergeBill.Text = "Połącz";
            this.itemMergeBill.Click += new System.EventHandler(this.itemMergeBill_Click);
            // 
            // itemMoveBill
            // 
            this.itemMoveBill.Text = "Przenieś";
            this.itemMoveBill.Click += new System.EventHandler(this.itemMoveBill_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Text = "-";
            // 
            // itemDeleteBill
            // 
            this.itemDeleteBill.Text = "Usuń";
            this.itemDeleteBill.Click += new System.EventHandler(this.itemDeleteBill_Click);
            // 
            // buttonContinueBill
            // 
            this.buttonContinueBill.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonContinueBill.Location = new System.Drawing.Point(73, 28);
            this.buttonContinueBill.Name = "buttonContinueBill";
            this.buttonContinueBill.Size = new System.Drawing.Size(76, 21);
            this.buttonContinueBill.TabIndex = 4;
            this.buttonContinueBill.Text = "Kontynuuj";
            this.buttonContinueBill.Click += new System.EventHandler(this.buttonContinueBill_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Navy;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(26, 115);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(184, 20);
            this.panel1.Visible = false;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Navy;
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(2, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(180, 16);
            this.label1.Text = "Trwa wysyłanie zamówień...";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // buttonAccountBill
            // 
            this.buttonAccountBill.BackColor = System.Drawing.Color.Yellow;
            this.buttonAccountBill.Location = new System.Drawing.Point(161, 28);
            this.buttonAccountBill.Name = "buttonAccountBill";
            this.buttonAccountBill.Size = new System.Drawing.Size(64, 21);
            this.buttonAccountBill.TabIndex = 6;
            this.buttonAccountBill.Text = "Rozlicz";
            this.buttonAccountBill.Click += new System.EventHandler(this.buttonAccountBill_Click);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.label2.Font = new System.Drawing.Font("Tahoma", ((System.Single)(9F)), System.Drawing.FontStyle.Bold);
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(0, 6);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(240, 16);
            this.label2.Text = "Otwarte rachunki";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Black;
            this.panel2.Controls.Add(this.panel3);
            this.panel2.Location = new System.Drawing.Point(21, 93);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(198, 75);
            this.panel2.Visible = false;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.panel3.Controls.Add(this.button7);
            this.panel3.Controls.Add(this.button6);
            this.panel3.Controls.Add(this.label3);
            this.panel3.Location = new System.Drawing.Point(2, 2);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(194, 71);
            // 
            // button7
            // 
            this.button7.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.button7.Location = new System.Drawing.Point(124, 40);
            this.button7.Name = "button7";
            this.button7.Size = new System.Drawing.Size(37, 21);
            this.button7.TabIndex = 5;
            this.button7.Text = "Nie";
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // button6
            // 
            this.button6.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.button6.Location = new System.Drawing.Point(35, 40);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(37, 21);
            this.button6.TabIndex = 4;
            this.button6.Text = "Tak";
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // label3
            // 
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(3, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(188, 16);
            this.label3.Text = "Czy na pewno usunąć rachunek ?";
            // 
            // buttonSendAll
            // 
            this.buttonSendAll.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonSendAll.Location = new System.Drawing.Point(15, 228);
            this.buttonSendAll.Name = "buttonSendAll";
            this.buttonSendAll.Size = new System.Drawing.Size(115, 21);
            this.buttonSendAll.TabIndex = 8;
            this.buttonSendAll.Text = "Wyślij wszystko";
            this.buttonSendAll.Click += new System.EventHandler(this.buttonSendAll_Click);
            // 
            // panelPolaczenie
            // 
            this.panelPolaczenie.BackColor = System.Drawing.Color.Lime;
            this.panelPolaczenie.Controls.Add(this.label4);
            this.panelPolaczenie.Location = new System.Drawing.Point(15, 224);
            this.panelPolaczenie.Name = "panelPolaczenie";
            this.panelPolaczenie.Size = new System.Drawing.Size(210, 25);
            this.panelPolaczenie.Visible = false;
            this.panelPolaczenie.Click += new System.EventHandler(this.panelPolaczenie_Click);
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", ((System.Single)(9F)), System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(3, 4);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(204, 17);
            this.label4.Text = "Wybierz drugi rachunek";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelKelner
            // 
            this.labelKelner.Location = new System.Drawing.Point(3, 252);
            this.labelKelner.Name = "labelKelner";
            this.labelKelner.Size = new System.Drawing.Size(237, 14);
            this.labelKelner.Text = "labelKelner";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 10000;
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "-";
            // 
            // menuSend
            // 
            this.menuSend.Text = "Wyślij";
            this.menuSend.Click += new System.EventHandler(this.menuSend_Click);
            // 
            // Rachunki
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.labelKelner);
            this.Controls.Add(this.panelPolaczenie);
            this.Controls.Add(this.buttonSendAll);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonAccountBill);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonContinueBill);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.buttonNewBill);
            this.Controls.Add(this.buttonLogout);
            this.Menu = this.mainMenu1;
            this.Name = "Rachunki";
            this.Text = "SOGA mobile";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panelPolaczenie.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		/// <summary>
		/// Builds the UI, fills the list, then shows the logged-in user's STATUS and NAME from
		/// UZYTKOWNICY in labelKelner.
		/// </summary>
		public Rachunki()
		{
			InitializeComponent();
            // filtrow_rach clears the list before filling it, so the row added in
            // InitializeComponent is replaced by the database rows.
            filtrow_rach();
            SQLiteCommand command = glob.bazalite.CreateCommand();
            command.CommandText = "select STATUS, NAME from UZYTKOWNICY where ID_UZ = @id_uz";
            command.Parameters.AddWithValue("@id_uz", Sesja.GetIdUz());
            SQLiteDataReader readerx = command.ExecuteReader();
            // Only the first row is read; ID_UZ is expected to match one user.
            readerx.Read();
            labelKelner.Text = readerx.GetString(0) + " - " + readerx.GetString(1);
            readerx.Close();
            // The waiter summary menu item is enabled only when permission POS_0036 is granted.
            itemSummary.Enabled = Uprawnienia.Get("POS_0036");
		}

        /// <summary>
        /// Reloads every bill from the database into listView1; each action that changes bills
        /// calls this afterwards.
        /// </summary>
        public void filtrow_rach()
        {
            // Clearing first keeps each call from adding duplicate rows.
            this.listView1.Items.Clear();
            SQLiteCommand command = glob.bazalite.CreateCommand();
            command.CommandText = "select RA.ID_R, RA.CALY_NR, RA.WART_BU, RA.STATUS, ST.NAZWA_ST";
            command.CommandText += " from RACHUNKI RA inner join STOLY ST on RA.ID_ST = ST.ID_ST";
            // Rows are grouped by table number, then by the bill's position at that table.
            command.CommandText += " order by ST.NR_ST, RA.POZ_ST";
            SQLiteDataReader readerx = command.ExecuteReader();
            while (readerx.Read())
            {
                // Maps the numeric status to the marker shown in the fourth column, for example 1
                // gives "#" and 3 gives "!!!".
                int status = Convert.ToInt32(readerx["STATUS"]);
                string status_str = "";
                if (status == 0 )
                    status_str = "";
                else if (status == 1 )
                    status_str = "#";
                else if (status == 2 )
                    status_str = "##";
                else if (status == 3 )
                    status_str = "!!!";
                else if (status == 4 )
                    status_str = "/";
                else if (status == 7 )
                    status_str = "*";
                else
                {
                    // Any status without a marker is shown as "NN" and raises one warning per such
                    // row.
                    status_str = "NN";
                    Mess.DoWarning("Nieprawidłowy status !!!");
                }

			    string val1 = Convert.ToString(readerx["CALY_NR"]);
                string nazwa_st = Convert.ToString(readerx["NAZWA_ST"]);
			    // With a table name, the first column shows number/name, e.g. CALY_NR 12 and
			    // NAZWA_ST "Bar" give "12/Bar".
			    if ( nazwa_st != "")
				    val1 = val1 + "/" + nazwa_st;
                string val2, val3;
                decimal d1 = Convert.ToDecimal(readerx["WART_BU"]);
                // Always two decimals, e.g. 5 gives "5.00" and 123.456 gives "123.46", using the
                // current culture's decimal separator.
                val2 = d1.ToString("#0.00");
                val3 = readerx["ID_R"].ToString();
                // Five strings for four columns: the fifth sub-item holds ID_R, has no visible
                // column, and is the value GetBillId parses.
                listView1.Items.Add(new ListViewItem(new string[] { val1, "-", val2,  status_str, val3 }));
            }
            readerx.Close();
            command.Dispose();
        }

        /// <summary>
        /// Opens a new bill on a chosen table and goes straight into the order form.
        /// </summary>
        private void buttonNewBill_Click(object sender, System.EventArgs e)
        {
            // Starts the Wi-Fi connection on another thread so the table choice is not blocked by
            // it.
            if (Konfiguracja.GetWifiOn())
                Wifi.ConnectInSecondThread();
            int table_no = 0;
            // With halls enabled, the table is picked on a hall plan; otherwise its number is
            // typed on the numeric pad form.
            if (Konfiguracja.GetShowHalls())
            {
                Sale_stoly ss = new Sale_stoly();
                if (ss.ShowDialog() == DialogResult.OK)
                    table_no = ss.GetActiveTableNo();
                else
                    table_no = 0;
                ss.Dispose();
            }
            else
            {
                Rabil r = new Rabil();
			    r.label1.Text = "Podaj nr stolika";
                // The comma key is disabled while entering a table number, because only a whole
                // number is expected.
                r.button_przecinek.Enabled = false;
			    r.textBox1.Text = "";
			    r.textBox1.Focus();
			    if (r.ShowDialog() == DialogResult.OK)
				    int.TryParse(r.textBox1.Text, out table_no);
			    r.button_przecinek.Enabled = true;
			    r.Dispose();
            }
            // 0 means the dialog was cancelled or the text was no table number. A number with no
            // matching table gives an id of 0 and a warning.
            if (table_no > 0)
            {
                int table_id = Tables.GetTableId(table_no);
                if (table_id == 0)
                {
                    Mess.DoWarning("Nie ma takiego stolika !");
                    return;
                }
			    Bill rach = new Bill();
			    // The bill is created for the table id, not for the table number the user chose.
			    rach.InitNew(table_id);
			    Zamowienie zamowienie = new Zamowienie(rach);
			    zamowienie.ShowDialog();
                // Saves the bill after the order form closes, then removes it if it has no items,
                // so a cancelled order leaves no empty bill.
                rach.Update();
                Bills.DeleteIfNoItems(rach.GetId());
                zamowienie.Dispose();
				filtrow_rach();
            }
        }

        /// <summary>
        /// Reopens the focused bill in the order form unless its status is 4.
        /// </summary>
        private void buttonContinueBill_Click(object sender, System.EventArgs e)
        {
            if (Konfiguracja.GetWifiOn())
                Wifi.ConnectInSecondThread();
            int id_r = GetBillId();
            if (id_r > 0)
            {
                int status = Bills.GetStatus(id_r);
                if (status != 4)
                {
                    Bill rach = new Bill();
                    rach.Load(id_r);
                    // A bill with a pre-account printed (GetPreAccount above 0) may be changed
                    // only with permission POS_0028.
                    if (rach.GetPreAccount() == 0 ||
                        (rach.GetPreAccount() > 0 && Uprawnienia.Get("POS_0028")))
                    {
                        Zamowienie zamowienie = new Zamowienie(rach);
                        zamowienie.ShowDialog();
                        rach.Update();
                        Bills.DeleteIfNoItems(rach.GetId());
                        zamowienie.Dispose();
                        filtrow_rach();
                    }
                    else
                    {
                        Mess.DoWarning("Nie masz uprawnień do modyfikacji po wydruku rachunku próbnego !");
                    }
                }
                else
                {
                    Mess.DoWarning("Musisz najpierw wysłać podział rachunku !");
                }
            }
        }

        /// <summary>
        /// Sends the focused bill, then opens settlement if the send succeeds and every item has a
        /// price.
        /// </summary>
        private void buttonAccountBill_Click(object sender, System.EventArgs e)
        {
            int id_r = GetBillId();
			if (id_r > 0)
			{
                int status = Bills.GetStatus(id_r);
                // Connection is only started here for status 0 bills.
                if (status == 0 && Konfiguracja.GetWifiOn())
                    Wifi.ConnectInSecondThread();
                // Status 3 bills cannot be settled; every other status goes through
                // MobileClient.Send first.
                if (status != 3)
                {
                    // Settlement is skipped when the send returns false; the list is still
                    // reloaded below either way.
                    if (MobileClient.Send(id_r, false))
                    {
                        Bill rach = new Bill();
                        rach.Load(id_r);
                        // A bill that still has items without a price is refused with a warning
                        // and is not settled.
                        if (rach.HasNotValuedItems())
                            Mess.DoWarning("Nie można rozliczyć rachunku, na którym pozostały niewycenione pozycje !");
                        else
                        {
			                Rozliczenie f = new Rozliczenie(rach);
			                f.ShowDialog();
			                f.Dispose();
                        }
                    }
                    filtrow_rach();
                }
                else
                {
                    Mess.DoWarning("Tego rachunku nie można rozliczyć !");
                }
            }
        }

        /// <summary>
        /// Sends only the focused bill, showing the "sending" panel while the call runs.
        /// </summary>
        private void menuSend_Click(object sender, System.EventArgs e)
        {
            panel1.Visible = true;
            // Refresh paints panel1 before Send runs on the UI thread; without it the panel might
            // not appear until the send ends.
            Refresh();
            int id_r = GetBillId();
            if (id_r > 0)
                MobileClient.Send(id_r, true);
            filtrow_rach();
            panel1.Visible = false;
        }

        private void buttonSendAll_Click(object sender, System.EventArgs e)
        {
            panel1.Visible = true;
            Refresh();
            // Passes 0 rather than a bill id, with the same true flag as menuSend_Click.
            MobileClient.Send(0, true);
            filtrow_rach();
            panel1.Visible = false;
        }

        /// <summary>
        /// Shared by the Logout button and menu item; setting DialogResult closes the form when it
        /// was opened with ShowDialog, and the caller gets OK.
        /// </summary>
        private void buttonLogout_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Opens the divide form for a status 0 bill; a bill with a pre-account needs permission
        /// POS_0030.
        /// </summary>
        private void itemDivideBill_Click(object sender, System.EventArgs e)
        {
            int id_r = GetBillId();
			if (id_r > 0)
			{
                int status = Bills.GetStatus(id_r);
                if (status == 0)
                {
                    Bill rach = new Bill();
                    rach.Load(id_r);
                    if (rach.GetPreAccount() == 0 ||
                        (rach.GetPreAccount() > 0 && Uprawnienia.Get("POS_0030")))
                    {
			        	Podzial f = new Podzial(id_r);
			        	f.ShowDialog();
			        	f.Dispose();
				        filtrow_rach();
                    }
                    else
                    {
                        Mess.DoWarning("Nie masz uprawnień do podziału po wydruku rachunku próbnego !");
                    }
                }
                else
                {
                    // Every other status gets its warning from ShowPrompt.
                    ShowPrompt(status);
                }
            }
        }

        /// <summary>
        /// Starts merge mode for a status 0 bill; the second bill is chosen by activating a row in
        /// listView1_ItemActivate.
        /// </summary>
        private void itemMergeBill_Click(object sender, System.EventArgs e)
        {
            int id_r = GetBillId();
			if (id_r > 0)
			{
                int status = Bills.GetStatus(id_r);
                if (status == 0)
                {
                    Bill rach = new Bill();
                    rach.Load(id_r);
                    if (rach.GetPreAccount() == 0 ||
                        (rach.GetPreAccount() > 0 && Uprawnienia.Get("POS_0031")))
                    {
                        // Buttons and the context menu are turned off so no other action runs
                        // while the second bill is being chosen.
                        buttonNewBill.Enabled = false;
                        buttonContinueBill.Enabled = false;
                        buttonAccountBill.Enabled = false;
                        listView1.ContextMenu = null;
                        id_r_1 = id_r;
                        // panelPolaczenie covers the send button and asks for the second bill;
                        // clicking it cancels merge mode.
                        panelPolaczenie.Visible = true;
                    }
                    else
                    {
                        Mess.DoWarning("Nie masz uprawnień do łączenia po wydruku rachunku próbnego !");
                    }
                }
                else
                {
                    ShowPrompt(status);
                }
            }
        }

        /// <summary>
        /// Moves a status 0 bill to another table, chosen the same way as in buttonNewBill_Click;
        /// permission POS_0032 is needed after a pre-account.
        /// </summary>
        private void itemMoveBill_Click(object sender, System.EventArgs e)
        {
            int id_r = GetBillId();
			if (id_r > 0)
			{
                int status = Bills.GetStatus(id_r);
                if (status == 0)
                {
                    Bill rach = new Bill();
                    rach.Load(id_r);
                    if (rach.GetPreAccount() == 0 ||
                        (rach.GetPreAccount() > 0 && Uprawnienia.Get("POS_0032")))
                    {
                        int table_no = 0;
                        if (Konfiguracja.GetShowHalls())
                        {
                            Sale_stoly ss = new Sale_stoly();
                            if (ss.ShowDialog() == DialogResult.OK)
                                table_no = ss.GetActiveTableNo();
                            else
                                table_no = 0;
                            ss.Dispose();
                        }
                        else
                        {
                            Rabil r = new Rabil();
			                r.label1.Text = "Podaj nr stolika";
                            r.button_przecinek.Enabled = false;
			                r.textBox1.Text = "";
			                r.textBox1.Focus();
			                if (r.ShowDialog() == DialogResult.OK)
				                int.TryParse(r.textBox1.Text, out table_no);
			                r.button_przecinek.Enabled = true;
			                r.Dispose();
                        }
                        // 0 here means cancelled or not a number; nothing is moved and the list is
                        // not reloaded.
                        if (table_no > 0)
                        {
                            int table_id = Tables.GetTableId(table_no);
                            if (table_id == 0)
                            {
                                Mess.DoWarning("Nie ma takiego stolika !");
                                return;
                            }
                            Bills.Move(id_r, table_id);
			                filtrow_rach();
                        }
                    }
                    else
                    {
                        Mess.DoWarning("Nie masz uprawnień do przenoszenia po wydruku rachunku próbnego !");
                    }
                }
                else
                {
                    ShowPrompt(status);
                }
            }
        }

        /// <summary>
        /// Returns the focused row's ID_R from its fifth sub-item, or 0 after a warning when no row
        /// is focused or the text does not parse.
        /// </summary>
        int GetBillId()
        { 
            int id_r = 0;
            try
            {
                // With no focused row FocusedItem is null and the access throws, so the catch also
                // covers "nothing selected".
                id_r = Convert.ToInt32(listView1.FocusedItem.SubItems[4].Text);
            }
            catch (Exception)
            {
                id_r = 0;
                Mess.DoWarning("Musisz wybrać rachunek !");
            }
            return id_r;
        }

        /// <summary>
        /// Only a status 3 bill can be deleted; the delete happens after the user confirms on
        /// panel2.
        /// </summary>
        private void itemDeleteBill_Click(object sender, System.EventArgs e)
        {
            int id_r = GetBillId();
			if (id_r > 0)
			{
                if ( Bills.GetStatus(id_r) == 3)
                {
                    // Reads the same sub-item as GetBillId; the id is kept in a field because the
                    // confirmation is a later click.
                    id_r_for_delete = Convert.ToInt32(listView1.FocusedItem.SubItems[4].Text);
                    panel2.Visible = true;
                    Refresh();
                }
                else
                {
                    Mess.DoWarning("Tego rachunku nie można usunąć !");
                }
            }
        }

        /// <summary>
        /// Rejects the delete: hides the confirmation and leaves id_r_for_delete as it is.
        /// </summary>
        private void button7_Click(object sender, System.EventArgs e)
        {
            panel2.Visible = false;
        }

        /// <summary>
        /// Confirms the delete of the bill saved by itemDeleteBill_Click, then reloads the list.
        /// </summary>
        private void button6_Click(object sender, System.EventArgs e)
        {
            Bills.Delete(id_r_for_delete);
            panel2.Visible = false;
            filtrow_rach();
        }

        /// <summary>
        /// Cancels merge mode and restores what itemMergeBill_Click turned off.
        /// </summary>
        private void panelPolaczenie_Click(object sender, System.EventArgs e)
        {
            buttonNewBill.Enabled = true;
            buttonContinueBill.Enabled = true;
            buttonAccountBill.Enabled = true;
            listView1.ContextMenu = contextMenu1;
            id_r_1 = 0;
            panelPolaczenie.Visible = false;
        }

        /// <summary>
        /// With OneClick activation one tap fires this; it acts only in merge mode and then picks
        /// the second bill.
        /// </summary>
        private void listView1_ItemActivate(object sender, System.EventArgs e)
        {
            int id_r = GetBillId();
			// Outside merge mode (id_r_1 is 0 or the panel is hidden) an activation does nothing.
			if (id_r > 0 && id_r_1 > 0 && panelPolaczenie.Visible)
			{
                int status = Bills.GetStatus(id_r);
                if (status == 0)
                {
                    id_r_2 = id_r;
                    // Picking the first bill again is refused; two different status 0 bills are
                    // passed to Bills.Merge as first and second.
                    if (id_r_1 != id_r_2)
                    {
                        Bills.Merge(id_r_1, id_r_2);
                        id_r_1 = 0;
                        id_r_2 = 0;
                        filtrow_rach();
                    }
                    else
                    {
                        Mess.DoWarning("Tego rachunku nie można połączyć !");
                    }
                }
                else
                {
                    ShowPrompt(status);
                }
                // Merge mode always ends after one activated row, whether the merge ran, was
                // refused, or hit a wrong status.
                id_r_1 = 0;
                buttonNewBill.Enabled = true;
                buttonContinueBill.Enabled = true;
                buttonAccountBill.Enabled = true;
                listView1.ContextMenu = contextMenu1;
                panelPolaczenie.Visible = false;
            }
        }

        /// <summary>
        /// Opens the waiter summary form modally; the menu item is enabled only with POS_0036.
        /// </summary>
        private void itemSummary_Click(object sender, System.EventArgs e)
        {
            Podliczenie_kelnera podliczenie_kelnera = new Podliczenie_kelnera();
            podliczenie_kelnera.ShowDialog();
            podliczenie_kelnera.Dispose();
        }

        /// <summary>
        /// Shows the warning that matches a status that blocks an action; status 0 and statuses it
        /// does not list show nothing.
        /// </summary>
        void ShowPrompt(int status)
        { 
            if (status == 1 || status == 2)
            {
                Mess.DoWarning("Najpierw musisz wysłać zamówienie !");
            }
            if (status == 4)
            {
                Mess.DoWarning("Najpierw musisz wysłać podział rachunku !");
            }
            if (status == 7)
            {
                Mess.DoWarning("Najpierw musisz wysłać przeniesienie rachunku !");
            }
            if (status == 3)
            {
                Mess.DoWarning("Tego rachunku nie można rozliczyć !");
            }
        }
    }
}
