/*
 * A Windows Forms screen for editing one table's bill. The constructor takes a Bill, and
 * RefreshGrid fills listView1 from it through GridLoader.Load and shows the gross total. Each
 * handler reads extra subitems of the focused row to find its BillItem: index 5 is the bill item
 * number, 6 the ingredient number, 7 the row kind ("9" for a comment) and 8 the article type ("S"
 * or "G"). It checks permission codes through Uprawnienia.Get, changes the bill or opens a child
 * dialog, then calls RefreshGrid. RefreshGrid moves focus to the first row, so handlers call
 * FocusGrid afterwards to restore the selection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyvoNo
{
	/// <summary>
	/// Form showing the order of a single table.
	/// </summary>
	public class Zamowienie : System.Windows.Forms.Form
	{
		#region variables
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Button buttonZamknij;
        public System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonNowaPozycja;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonDodajJeden;
        private System.Windows.Forms.Button buttonUsunJeden;
        private System.Windows.Forms.Button buttonUsun;
        private System.Windows.Forms.Button buttonIlosc;
        private System.Windows.Forms.Button buttonCena;
        private System.Windows.Forms.Button buttonInfo;
        private System.Windows.Forms.Button buttonWymianaSkladnika;
        private System.Windows.Forms.Button buttonDodajSkladnik;

		/// <summary>
		/// The bill being edited. The constructor sets it before InitializeComponent, and every
		/// handler reads it without a null check.
		/// </summary>
		private Bill bill;
		#endregion

		#region constructors
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the components container is released here, and only on an explicit dispose;
			// base.Dispose always runs.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
            "33",
            "NAZWA ARTYKUŁU123456",
            "1,00x",
            "1216,99",
            "W",
            "",
            ""});
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem(new string[] {
            "55",
            "NASTĘPNY ARTYKUŁ"});
            listViewItem2.ForeColor = System.Drawing.Color.Red;
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.buttonZamknij = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonNowaPozycja = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonDodajJeden = new System.Windows.Forms.Button();
            this.buttonUsunJeden = new System.Windows.Forms.Button();
            this.buttonUsun = new System.Windows.Forms.Button();
            this.buttonIlosc = new System.Windows.Forms.Button();
            this.buttonCena = new System.Windows.Forms.Button();
            this.buttonInfo = new System.Windows.Forms.Button();
            this.buttonWymianaSkladnika = new System.Windows.Forms.Button();
            this.buttonDodajSkladnik = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonZamknij
            // 
            this.buttonZamknij.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonZamknij.Location = new System.Drawing.Point(167, 242);
            this.buttonZamknij.Name = "buttonZamknij";
            this.buttonZamknij.Size = new System.Drawing.Size(70, 21);
            this.buttonZamknij.TabIndex = 0;
            this.buttonZamknij.Text = "Zamknij";
            this.buttonZamknij.Click += new System.EventHandler(this.buttonZamknij_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(0, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(116, 14);
            this.label1.Text = "Stolik nr ";
            // 
            // buttonNowaPozycja
            // 
            this.buttonNowaPozycja.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonNowaPozycja.Location = new System.Drawing.Point(0, 30);
            this.buttonNowaPozycja.Name = "buttonNowaPozycja";
            this.buttonNowaPozycja.Size = new System.Drawing.Size(97, 21);
            this.buttonNowaPozycja.TabIndex = 2;
            this.buttonNowaPozycja.Text = "Nowa pozycja";
            this.buttonNowaPozycja.Click += new System.EventHandler(this.buttonNowaPozycja_Click);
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
            this.listView1.Items.Add(listViewItem1);
            this.listView1.Items.Add(listViewItem2);
            this.listView1.Location = new System.Drawing.Point(0, 55);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(240, 160);
            this.listView1.TabIndex = 4;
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
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(0, 219);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(240, 21);
            this.label2.Text = "Suma:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(144, 219);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(92, 21);
            this.label3.Text = "0,00";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // buttonDodajJeden
            // 
            this.buttonDodajJeden.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonDodajJeden.Location = new System.Drawing.Point(100, 30);
            this.buttonDodajJeden.Name = "buttonDodajJeden";
            this.buttonDodajJeden.Size = new System.Drawing.Size(38, 21);
            this.buttonDodajJeden.TabIndex = 6;
            this.buttonDodajJeden.Text = "+1";
            this.buttonDodajJeden.Click += new System.EventHandler(this.buttonDodajJeden_Click);
            // 
            // buttonUsunJeden
            // 
            this.buttonUsunJeden.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonUsunJeden.Location = new System.Drawing.Point(141, 30);
            this.buttonUsunJeden.Name = "buttonUsunJeden";
            this.buttonUsunJeden.Size = new System.Drawing.Size(38, 21);
            this.buttonUsunJeden.TabIndex = 7;
            this.buttonUsunJeden.Text = "-1";
            this.buttonUsunJeden.Click += new System.EventHandler(this.buttonUsunJeden_Click);
            // 
            // buttonUsun
            // 
            this.buttonUsun.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonUsun.Location = new System.Drawing.Point(182, 30);
            this.buttonUsun.Name = "buttonUsun";
            this.buttonUsun.Size = new System.Drawing.Size(58, 21);
            this.buttonUsun.TabIndex = 8;
            this.buttonUsun.Text = "Usuń";
            this.buttonUsun.Click += new System.EventHandler(this.buttonUsun_Click);
            // 
            // buttonIlosc
            // 
            this.buttonIlosc.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonIlosc.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.buttonIlosc.Location = new System.Drawing.Point(122, 5);
            this.buttonIlosc.Name = "buttonIlosc";
            this.buttonIlosc.Size = new System.Drawing.Size(74, 21);
            this.buttonIlosc.TabIndex = 12;
            this.buttonIlosc.Text = "Waga/Ilość";
            this.buttonIlosc.Click += new System.EventHandler(this.buttonIlosc_Click);
            // 
            // buttonCena
            // 
            this.buttonCena.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonCena.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.buttonCena.Location = new System.Drawing.Point(202, 5);
            this.buttonCena.Name = "buttonCena";
            this.buttonCena.Size = new System.Drawing.Size(38, 21);
            this.buttonCena.TabIndex = 13;
            this.buttonCena.Text = "Cena";
            this.buttonCena.Click += new System.EventHandler(this.buttonCena_Click);
            // 
            // buttonInfo
            // 
            this.buttonInfo.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonInfo.Location = new System.Drawing.Point(0, 219);
            this.buttonInfo.Name = "buttonInfo";
            this.buttonInfo.Size = new System.Drawing.Size(40, 21);
            this.buttonInfo.TabIndex = 17;
            this.buttonInfo.Text = "Info";
            this.buttonInfo.Click += new System.EventHandler(this.buttonInfo_Click);
            // 
            // buttonWymianaSkladnika
            // 
            this.buttonWymianaSkladnika.BackColor = System.Drawing.Color.Yellow;
            this.buttonWymianaSkladnika.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.buttonWymianaSkladnika.Location = new System.Drawing.Point(0, 242);
            this.buttonWymianaSkladnika.Name = "buttonWymianaSkladnika";
            this.buttonWymianaSkladnika.Size = new System.Drawing.Size(49, 20);
            this.buttonWymianaSkladnika.TabIndex = 21;
            this.buttonWymianaSkladnika.Text = " Wym.skł.";
            this.buttonWymianaSkladnika.Click += new System.EventHandler(this.buttonWymianaSkladnika_Click);
            // 
            // buttonDodajSkladnik
            // 
            this.buttonDodajSkladnik.BackColor = System.Drawing.Color.Yellow;
            this.buttonDodajSkladnik.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.buttonDodajSkladnik.Location = new System.Drawing.Point(52, 242);
            this.buttonDodajSkladnik.Name = "buttonDodajSkladnik";
            this.buttonDodajSkladnik.Size = new System.Drawing.Size(49, 20);
            this.buttonDodajSkladnik.TabIndex = 25;
            this.buttonDodajSkladnik.Text = "Dod.skł.";
            this.buttonDodajSkladnik.Click += new System.EventHandler(this.buttonDodajSkladnik_Click);
            // 
            // Zamowienie
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.buttonDodajSkladnik);
            this.Controls.Add(this.buttonWymianaSkladnika);
            this.Controls.Add(this.buttonInfo);
            this.Controls.Add(this.buttonCena);
            this.Controls.Add(this.buttonIlosc);
            this.Controls.Add(this.buttonUsun);
            this.Controls.Add(this.buttonUsunJeden);
            this.Controls.Add(this.buttonDodajJeden);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.buttonNowaPozycja);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonZamknij);
            this.Menu = this.mainMenu1;
            this.Name = "Zamowienie";
            this.Text = "OBREVEL mobile";
            this.ResumeLayout(false);
        }

        /// <summary>
		/// Constructor
		/// </summary>
		/// <param name="fbill"></param>
		public Zamowienie(Bill fbill)
		{
			// next line assigns the bill object which existed in picked Stolik's object
			// just before Zamowienie form's constructor's been called
			this.bill = fbill;

			// Required for Windows Form Designer support
			InitializeComponent();

			// The table number comes from the bill and replaces the designer's header text, so
			// bill must be assigned before this line.
			this.label1.Text = "Stolik nr " + this.bill.GetStrNo();
			// method for loading informations from bill object to specific components of the Zamowienie's form
			this.RefreshGrid();
		}
		#endregion

		#region bill management
        private void buttonZamknij_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal form closes it and returns OK to the caller.
			this.DialogResult = DialogResult.OK;
		}

        private void buttonNowaPozycja_Click(object sender, System.EventArgs e)
		{
			// The dialog gets the same Bill. On OK the grid is reloaded and the last row focused
			// through the 9999 value; on cancel the grid is left as it was.
			Ekrany ekrany = new Ekrany(this.bill);

			if( ekrany.ShowDialog() == DialogResult.OK ) 
			{
				// Forms shown with ShowDialog are not disposed when they close, so both branches
				// dispose explicitly.
				ekrany.Dispose();
				this.RefreshGrid();
				this.FocusGrid(9999);

			}
			else
			{
				ekrany.Dispose();
			}
		}

		public void RefreshGrid()
		{
			// The handlers below depend on each loaded row carrying subitems 5 to 8 beyond the
			// four visible columns.
			GridLoader.Load(this.listView1, this.bill);
			// This resets focus to row 0; callers that want another row call FocusGrid again after
			// RefreshGrid.
			this.FocusGrid(0);

			// "#0.00" always shows at least one integer digit and two decimals, e.g. 5 becomes
			// "5.00" with the current culture's decimal separator.
			this.label3.Text = this.bill.GetGross().ToString("#0.00");
		}

		/// <summary>
		/// foc is a row index, or 9999 for the last row (with 4 rows it becomes 3). An index out of
		/// range throws on Items[foc]; the catch then selects row 0. For example, after the last of
		/// 3 rows is removed, index 2 falls back to 0. Nothing happens when the bill has no items.
		/// </summary>
		private void FocusGrid(int foc)
		{
			if(this.bill.GetItems().Count > 0) 
			{
				try 
				{
					if( foc == 9999 ) 
					{
                        foc = this.listView1.Items.Count - 1;
					}
					this.listView1.Focus();
					this.listView1.Items[foc].Focused = true;
					this.listView1.Items[foc].Selected = true;
				} 
				catch(Exception)
				{
					if(this.listView1.Items.Count > 0) 
					{
						this.listView1.Items[0].Focused = true;
						this.listView1.Items[0].Selected = true;
					}
				}
			}
		}

        private void buttonUsun_Click(object sender, System.EventArgs e)
		{
			int itemNo;

			try 
			{
				// If no row is focused, or subitem 5 is missing or not a number, the exception is
				// caught and itemNo becomes 0, so the whole action is skipped.
				itemNo = Convert.ToInt32(this.listView1.FocusedItem.SubItems[5].Text);
			} 
			catch(Exception)
			{
				itemNo = 0;
			}

			if(itemNo > 0) 
			{
				if(this.IsComment()) 
				{
					// For a comment row, subitem 5 holds the number of the item the comment
					// belongs to. A nonzero subitem 6 moves the lookup one level down, to that
					// item's ingredient.
					BillItem artPrior = this.bill.GetItem(this.GetItemNoCommentTo());
					if(this.IsCommentToIngredient()) 
					{
						artPrior = artPrior.GetItem(this.GetItemToItemNo());
					}
					artPrior.DeleteComment(this.GetTextComment());
				} 
				else 
					if(this.IsNormal()) 
				{
					BillItem art = this.bill.GetItem(this.GetItemNo());

					// jeżeli produkt był już w bazie lub podesłany do kuchni, nie wolno go usuwać 
					// ale można zmienić ilość
					if( (art.GetPriorQuantity()==0 && !Uprawnienia.Get("POS_0018") && !Uprawnienia.Get("POS_0019")) ||
						(art.GetPriorQuantity()!=0 && !Uprawnienia.Get("POS_0019")) )
					{
						// Reached when the prior quantity is 0 and neither POS_0018 nor POS_0019
						// is granted, or when the prior quantity is nonzero and POS_0019 is
						// missing. So POS_0019 alone allows both cases. Setting art to null skips
						// the deletion.
						Mess.DoWarning("Nie masz uprawnień do tej operacji !");
						art = null;
					}

					if(art!=null)
						this.bill.DeleteItem(art);
				} 
				else if(this.IsIngredient() && this.IsPizzaArticle()) 
				{
					BillItem article = this.bill.GetItem(this.GetItemNo());
					BillItem ingredient = article.GetItem(this.GetItemToItemNo());

					// wygaszenie składnika pizzy 
					if(ingredient.GetLevel() > 0 && ingredient.GetAdditional() > 0) 
					{
						// Only an ingredient with level and additional both above 0 is switched
						// off; other ingredient rows are left unchanged.
						ingredient.SetQuantity(0);
						ingredient.SetAdditional(0);
						decimal unitGrossPrice = ingredient.GetUnitGrossPrice();

						// The article's price drops by the ingredient's unit price but never below
						// the base price. Example: 30.00 minus 4.00 with base 25.00 gives 26.00;
						// with base 28.00 it gives 28.00.
						decimal price = Operacje.GetPriceForArticle(article.GetArtId());

						// cena nie może spaść poniżej podstawowej, jak spadnie to i tak ustawiamy na podstawową
						if(price > article.GetUnitGrossPrice()-unitGrossPrice) 
						{
							article.SetUnitGrossPrice(price);
						} 
						else 
						{
							article.SetUnitGrossPrice(
								article.GetUnitGrossPrice()-unitGrossPrice);
						}
					}
				}

				// The grid is reloaded whenever itemNo > 0, even if permission was refused and
				// nothing changed.
				this.RefreshGrid();
			}
		}

		private void buttonUsunJeden_Click(object sender, System.EventArgs e)
		{
			int selectedItem = -1;
			try 
			{
				// A missing focused row throws NullReferenceException here; the warning is shown
				// and selectedItem stays -1.
				selectedItem = this.listView1.FocusedItem.Index;
			} 
			catch(Exception)
			{
				Mess.DoWarning("Musisz wybrać pozycję !");
			}

			if(selectedItem >= 0) 
			{
				if(this.IsNormal()) 
				{
					BillItem art = this.bill.GetItem(this.GetItemNo());

					// Same rule as deleting, but measured against quantity. Units above the prior
					// quantity need POS_0018 or POS_0019, e.g. quantity 3 with prior 2. At or
					// below the prior quantity, only POS_0019 allows the decrease.
					if( (art.GetQuantity()>art.GetPriorQuantity() && !Uprawnienia.Get("POS_0018") && !Uprawnienia.Get("POS_0019")) ||
						(art.GetQuantity()<=art.GetPriorQuantity() && !Uprawnienia.Get("POS_0019")) )
					{
						Mess.DoWarning("Nie masz uprawnień do tej operacji !");
						art = null;
					}

					if(art!=null) 
					{
						// The POS_0018 state is passed along. When the quantity reaches 0 the
						// whole item is removed from the bill.
						art.ChangeQuantity(-1, Uprawnienia.Get("POS_0018"));

						if(art.GetQuantity() == 0) 
						{
							this.bill.DeleteItem(art);
						}

						this.RefreshGrid();
					}

				}
				// This restores the same index. If that row no longer exists, FocusGrid falls back
				// to row 0.
				this.FocusGrid(selectedItem);
			}
		}

		private void buttonDodajJeden_Click(object sender, System.EventArgs e)
		{
			int selectedItem = -1;
			try 
			{
				selectedItem = this.listView1.FocusedItem.Index;
			} 
			catch(Exception)
			{
				Mess.DoWarning("Musisz wybrać pozycję !");
			}

			if(selectedItem >= 0) 
			{
				if(this.IsNormal()) 
				{
					BillItem art = this.bill.GetItem(this.GetItemNo());
					// Increases are never checked against permissions here; only the POS_0018
					// state is passed to ChangeQuantity.
					art.ChangeQuantity(1, Uprawnienia.Get("POS_0018"));

					this.RefreshGrid();
				}
				this.FocusGrid(selectedItem);
			}
		}

		private void buttonIlosc_Click(object sender, System.EventArgs e)
		{
			int selectedItem = -1;
			try 
			{
				selectedItem = this.listView1.FocusedItem.Index;
			} 
			catch(Exception)
			{
				Mess.DoWarning("Musisz wybrać pozycję !");
			}

			if(selectedItem >= 0) 
			{
				if(this.IsNormal()) 
				{
					BillItem art = this.bill.GetItem(this.GetItemNo());

					// The quantity dialog opens only for items marked as having a changeable
					// quantity, or when POS_0016 is granted.
					if( art.GetChangeableQuantity() > 0 || Uprawnienia.Get("POS_0016") )
					{
						bool pressedOK = false;
						double quantity = 0;
						Rabil rabil = new Rabil();
						rabil.label1.Text = "Podaj wagę / ilość";
						// The value entry dialog starts at the current quantity. Its decimal
						// result is cast to double for SetQuantity.
						rabil.SetWartosc((decimal)art.GetQuantity());
						if(rabil.ShowDialog() == DialogResult.OK) 
						{
							quantity = (double)rabil.GetWartosc();
							// if the user didn't choose cancel - order is accepted
							pressedOK = true;
						}
						rabil.Dispose();
						if(pressedOK) {
							if( quantity < art.GetQuantity() )
							{
								// Only reductions are checked, with the same rule as the -1
								// button. Example: current 3, prior 2, new 1 is below the prior
								// quantity, so it needs POS_0019.
								if( quantity >= art.GetPriorQuantity() && 
									!Uprawnienia.Get("POS_0018") &&
									!Uprawnienia.Get("POS_0019") ||
									quantity < art.GetPriorQuantity() && 
									!Uprawnienia.Get("POS_0019") )
								{
									Mess.DoWarning("Nie masz uprawnień do tej operacji !");
									art = null;
								}
							}

							if(art!=null) 
							{
								art.SetQuantity(quantity);
								// Entering 0 marks the quantity with 2 instead of 1: the line still
								// needs a value (HasNotValuedItems), as a newly added weighed one.
								art.SetChangeableQuantity(quantity>0 ? 1 : 2);
								this.RefreshGrid();
							}
						}
						this.FocusGrid(selectedItem);
					}
				}
			}
		}

		private void buttonCena_Click(object sender, System.EventArgs e)
		{
			int selectedItem = -1;
			try 
			{
				selectedItem = this.listView1.FocusedItem.Index;
			} 
			catch(Exception)
			{
				Mess.DoWarning("Musisz wybrać pozycję !");
			}

			if(selectedItem >= 0) 
			{
				if(this.IsNormal()) 
				{
					BillItem art = this.bill.GetItem(this.GetItemNo());

					// The price dialog opens only for items marked as having a changeable price,
					// or when POS_0017 is granted.
					if( art.GetChangeablePrice() > 0 || Uprawnienia.Get("POS_0017") )
					{
						Rabil rabil = new Rabil();
						rabil.label1.Text = "Podaj cenę";
						rabil.SetWartosc(art.GetUnitGrossPrice());
						if(rabil.ShowDialog() == DialogResult.OK) 
						{
							// The price is set before the flag is chosen, so a zero price is still
							// stored.
							art.SetUnitGrossPrice(rabil.GetWartosc());
							// A zero price entered without POS_0017 marks the price with 2: the
							// line still needs a value (HasNotValuedItems), as a new open-price one.
							if( rabil.GetWartosc() > 0 || Uprawnienia.Get("POS_0017") )
								art.SetChangeablePrice(1);
							else
								art.SetChangeablePrice(2);
							this.RefreshGrid();
						}
						// The dialog is disposed whether or not OK was pressed.
						rabil.Dispose();
					}
				}
				this.FocusGrid(selectedItem);
			}
		}
		#endregion

		private void buttonInfo_Click(object sender, System.EventArgs e)
		{
			int selectedItem = -1;
			try 
			{
				selectedItem = this.listView1.FocusedItem.Index;
			} 
			catch(Exception)
			{
				Mess.DoWarning("Musisz wybrać pozycję !");
			}

			if(selectedItem >= 0) 
			{
				BillItem art = this.bill.GetItem(this.GetItemNo());
				// A subitem 6 other than "0" means the row belongs to an ingredient, so comments
				// are edited on that ingredient's BillItem rather than on the article.
				if(this.listView1.FocusedItem.SubItems[6].Text != "0") 
				{
					art = art.GetItem(this.GetItemToItemNo());
				}

				Komentarze komentarze = new Komentarze(art);

				if(komentarze.ShowDialog() == DialogResult.OK) 
				{
					this.RefreshGrid();
					this.FocusGrid(selectedItem);
				}

				komentarze.Dispose();
			}
		}

		#region subtypes
		private bool IsMenuArticle()
		{
            // Compares subitem 8 with "S", the same value buttonWymianaSkladnika checks on the
            // BillItem through GetArtType.
            return this.listView1.FocusedItem.SubItems[8].Text == "S";
		}

		private bool IsPizzaArticle()
		{
            return this.listView1.FocusedItem.SubItems[8].Text == "G";
		}

		/// <summary>
		/// Method returning true if element in listView is a comment
		/// </summary>
		/// <returns></returns>
		private bool IsComment()
		{
            // This and the helpers below read FocusedItem directly and throw if no row is focused,
            // so callers must check focus first.
            return this.listView1.FocusedItem.SubItems[7].Text == "9";
		}

		/// <summary>
		/// Method returning true if element in listView is a comment to 
		/// some ingredient
		/// </summary>
		/// <returns></returns>
		private bool IsCommentToIngredient()
		{
            // Convert.ToInt32 throws if subitem 6 is not numeric. Comment, ingredient and normal
            // rows split the list between them: IsNormal is true exactly when the other two are
            // false.
            return Convert.ToInt32(this.listView1.FocusedItem.SubItems[6].Text) > 0 && this.IsComment();
		}

		/// <summary>
		/// Method returning true if element in listView is an ingredient 
		/// </summary>
		/// <returns></returns>
		private bool IsIngredient()
		{
            return Convert.ToInt32(this.listView1.FocusedItem.SubItems[6].Text) > 0 && !this.IsComment();
        }

		/// <summary>
		/// Method returning true if it is normal article in list
		/// </summary>
		/// <returns></returns>
		private bool IsNormal()
		{
			return !this.IsIngredient() && !this.IsComment();
		}

		/// <summary>
		/// Method extracting text comment from list view
		/// </summary>
		/// <returns></returns>
		private string GetTextComment()
		{
			if(this.IsComment()) 
			{
                // The first three characters of the displayed text are dropped before matching in
                // DeleteComment. Text shorter than three characters throws.
                return this.listView1.FocusedItem.SubItems[1].Text.Substring(3);
			}
			return "";
		}

		/// <summary>
		/// Method returning item's no from ListView
		/// </summary>
		/// <returns></returns>
		private int GetItemNoCommentTo()
		{
			if(this.IsComment()) 
			{
                return Convert.ToInt32(this.listView1.FocusedItem.SubItems[5].Text);
			}

			// A non-comment row gives 0, a number buttonUsun never passes on, because it checks
			// IsComment first.
			return 0;
		}

		/// <summary>
		/// Metoda zwraca numer pozycji rachunku z wybranego wiersza.
		/// </summary>
		/// <returns></returns>
		private int GetItemNo()
		{
            return Convert.ToInt32(this.listView1.FocusedItem.SubItems[5].Text);
		}

		/// <summary>
		/// Metoda zwraca numer składnika pozycji z wybranego wiersza.
		/// </summary>
		/// <returns></returns>
		private int GetItemToItemNo()
		{
            return Convert.ToInt32(this.listView1.FocusedItem.SubItems[6].Text);
		}

		#endregion

        private void buttonWymianaSkladnika_Click(object sender, EventArgs e)
        {
            // Requires a non-empty bill, a focused row and an ingredient row. The focus check
            // comes before IsIngredient, which would otherwise throw.
            if (this.bill.GetLastItemNo() > 0 && this.listView1.FocusedItem != null && this.IsIngredient())
            {
                BillItem article = this.bill.GetItem(this.GetItemNo());
                int ingredientNo = this.GetItemToItemNo();
                BillItem ingredient = article.GetItem(ingredientNo);

                // The same level and additional test as switching an ingredient off: only such
                // ingredients can be exchanged.
                if (ingredient.GetLevel() > 0 && ingredient.GetAdditional() > 0)
                {
                    // if selected article is a menu type call special form for this kind of type
                    if (article.GetArtType() == "S")
                    {
                        // An article of type "S" gets the set exchange dialog; any other type
                        // falls through to the pizza dialog. Both receive the article and the
                        // ingredient number.
                        Zmiana_skladnika_zestawu zmiana_skladnika_zestawu =
                            new Zmiana_skladnika_zestawu(article, ingredientNo);
                        if (zmiana_skladnika_zestawu.ShowDialog() == DialogResult.OK)
                        {
                            zmiana_skladnika_zestawu.Dispose();
                            this.RefreshGrid();
                        }
                        else
                        {
                            zmiana_skladnika_zestawu.Dispose();
                        }
                    }
                    // if not it is Pizza article - call form for Pizza's type
                    else
                    {
                        Zmiana_skladnika_pizzy zmiana_skladnika_pizzy = new Zmiana_skladnika_pizzy(article, ingredientNo);
                        if (zmiana_skladnika_pizzy.ShowDialog() == DialogResult.OK)
                        {
                            zmiana_skladnika_pizzy.Dispose();
                            this.RefreshGrid();
                        }
                        else
                        {
                            zmiana_skladnika_pizzy.Dispose();
                        }
                    }
                }
            }
        }

        private void buttonDodajSkladnik_Click(object sender, EventArgs e)
        {
            if (this.bill.GetLastItemNo() > 0 && this.listView1.FocusedItem != null && this.IsPizzaArticle())
            {
                BillItem article = this.bill.GetItem(this.GetItemNo());
                // Passes 0 instead of an ingredient number, because here the focused row is the
                // article itself, not one of its ingredients.
                Zmiana_skladnika_pizzy zmiana_skladnika_pizzy = new Zmiana_skladnika_pizzy(article, 0);
                if (zmiana_skladnika_pizzy.ShowDialog() == DialogResult.OK)
                {
                    zmiana_skladnika_pizzy.Dispose();
                    this.RefreshGrid();
                }
                else
                {
                    zmiana_skladnika_pizzy.Dispose();
                }
            }
        }
	}
}
