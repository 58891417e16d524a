/*
 * Represents one bill for a table, holding its items through the inherited bi list and loading and
 * saving them in SQLite through glob.bazalite. Each bill is one RACHUNKI row keyed by ID_R, and
 * its lines are POZRACH rows keyed by ID_R, NR_POZ and NR_POZ_KOR. InitNew creates the header row
 * and takes its Id, Load rebuilds the item tree from the rows, and Update rewrites the header and
 * replaces every line row. DeleteItem, ClearDeletedItems and Recalculate share a rule: an item
 * whose number is negative is left out of the totals.
 */
namespace CyvoNo
{
    /// <summary>
    /// Items live in the inherited bi list; top-level items may hold child items and text comments,
    /// and Update and Load map this two-level tree onto flat POZRACH rows.
    /// </summary>
    public class Bill : ItemsContainer
    {
        /// <summary>
        /// ID_R of the RACHUNKI row; while it is 0 or less, Update writes nothing.
        /// </summary>
        private int Id;
        /// <summary>
        /// Display number built by BuildStrNo from TableNo and TablePos, and saved by Update into
        /// CALY_NR.
        /// </summary>
        private string StrNo;
        private int TableId;
        /// <summary>
        /// Table number from Tables.GetTableNo, kept apart from TableId and used only to build
        /// StrNo.
        /// </summary>
        private int TableNo;
        /// <summary>
        /// Position of this bill among the bills of its table, stored as POZ_ST and taken from
        /// NewItemNoForTable for new bills.
        /// </summary>
        private int TablePos;
        /// <summary>
        /// Counter stored in PROBNY; it can be set directly or raised one at a time by
        /// IncPreAccount.
        /// </summary>
        private int PreAccount;

        /// <summary>
        /// Zeroes every field, so Id stays 0 and Update does nothing until InitNew or Load sets it.
        /// </summary>
        public Bill() : base()
        {
            Id = 0;
            StrNo = "";
            TableId = 0;
            TableNo = 0;
            TablePos = 0;
            PreAccount = 0;
        }


        public void SetId(int fId)
        {
            Id = fId;
        }

        public int GetId()
        {
            return Id;
        }

        public void SetTableId(int fTableId)
        {
            TableId = fTableId;
        }

        public int GetTableId()
        {
            return TableId;
        }

        /// <summary>
        /// Rebuilds StrNo at once, so StrNo always matches the current TableNo and TablePos.
        /// </summary>
        public void SetTableNo(int fTableNo)
        {
            TableNo = fTableNo;
            BuildStrNo();
        }

        public int GetTableNo()
        {
            return TableNo;
        }
        
        /// <summary>
        /// Like SetTableNo, this rebuilds StrNo immediately.
        /// </summary>
        public void SetTablePos(int fTablePos)
        {
            TablePos = fTablePos;
            BuildStrNo();
        }

        public int GetTablePos()
        {
            return TablePos;
        }

        /// <summary>
        /// Formats the number as TableNo followed by TablePos in brackets; table 5 with position 12
        /// gives "5(12)".
        /// </summary>
        public void BuildStrNo()
        {
            StrNo = System.Convert.ToString(TableNo)+"("+System.Convert.ToString(TablePos)+")";
        }

        public string GetStrNo()
        {
            return StrNo;
        }

        public void SetPreAccount(int fPreAccount)
        {
            PreAccount = fPreAccount;
        }

        public void IncPreAccount()
        {
            PreAccount++;
        }

        public int GetPreAccount()
        {
            return PreAccount;
        }


        /// <summary>
        /// Returns one more than the highest POZ_ST in RACHUNKI for the table, starting from 10
        /// when the table has no rows. With no rows max() yields NULL, poz_st stays 10 and 11 is
        /// returned; if the highest stored value is 14, it returns 15.
        /// </summary>
        public static int NewItemNoForTable(int fTableId)
        {
            int poz_st = 10;

            System.Data.SQLite.SQLiteCommand cm = glob.bazalite.CreateCommand();
            cm.CommandText = "select max(POZ_ST) from RACHUNKI where ID_ST = @id_st";
            cm.Parameters.AddWithValue("@id_st", fTableId);
            System.Data.SQLite.SQLiteDataReader dr = cm.ExecuteReader();
            dr.Read();
            // max() over no matching rows still yields one row holding NULL, so the Read result is
            // not needed and the null check decides between the default and the stored maximum.
            if (!dr.IsDBNull(0))
            {
                // SQLite returns integers as 64-bit, so the value is narrowed to int here.
                poz_st = System.Convert.ToInt32(dr.GetInt64(0));
            }
            dr.Dispose();
            cm.Dispose();


            poz_st++;
            return poz_st;
        }

        /// <summary>
        /// Creates the RACHUNKI row for a new bill on the given table and stores its Id. The three
        /// setters run first so that StrNo, TableId and TablePos are set before the insert;
        /// SetTableNo builds a temporary StrNo and SetTablePos replaces it with the final one.
        /// </summary>
        public void InitNew(int fTableId)
        {
            SetTableId(fTableId);
            SetTableNo(Tables.GetTableNo(fTableId));
            SetTablePos(NewItemNoForTable(fTableId));
            
            System.Data.SQLite.SQLiteCommand cm = glob.bazalite.CreateCommand();
            // NR is inserted as 0 and CALY_NR as empty; CALY_NR receives StrNo only when Update
            // runs later.
            cm.CommandText = "insert into RACHUNKI (NR, CALY_NR, ID_ST, POZ_ST, ID_UZ)";
            cm.CommandText += " values(0, '', @id_st, @poz_st, @id_uz)";
            cm.Parameters.AddWithValue("@id_st", TableId);
            cm.Parameters.AddWithValue("@poz_st", TablePos);
            cm.Parameters.AddWithValue("@id_uz", Sesja.GetIdUz());
            cm.ExecuteNonQuery();
            cm.Dispose();

            // The Id is read back after the insert through Bills.IdentyfikatorOstatniegoRach, so
            // this call must follow ExecuteNonQuery; Update relies on the Id being greater than 0.
            Id = Bills.IdentyfikatorOstatniegoRach();
        }

        /// <summary>
        /// Saves the bill in two steps: it updates the RACHUNKI header, then deletes every POZRACH
        /// row of the bill and inserts the current item tree again. Nothing happens while Id is 0
        /// or less.
        /// </summary>
        public void Update()
        {
            if (GetId() > 0)
            {
                System.Data.SQLite.SQLiteCommand cm = glob.bazalite.CreateCommand();
                cm.CommandText = "update RACHUNKI";
                cm.CommandText += " set CALY_NR = @caly_nr";
                cm.CommandText += ", ID_ST = @id_st";
                cm.CommandText += ", POZ_ST = @poz_st";
                cm.CommandText += ", ID_UZ = @id_uz";
                cm.CommandText += ", WART_BU = @wart_bu";
                cm.CommandText += ", PROBNY = @probny";
                cm.CommandText += ", STATUS = @status";
                cm.CommandText += " where (ID_R = @id_r)";
                cm.Parameters.AddWithValue("@caly_nr", GetStrNo());
                cm.Parameters.AddWithValue("@id_st", GetTableId());
                cm.Parameters.AddWithValue("@poz_st", GetTablePos());
                cm.Parameters.AddWithValue("@id_uz", Sesja.GetIdUz());
                // GetGross is the total from the last Recalculate, so callers should recalculate
                // before saving.
                cm.Parameters.AddWithValue("@wart_bu", GetGross());
                cm.Parameters.AddWithValue("@probny", GetPreAccount());
                // STATUS is 1 when GetQuantityOfDifferentItems finds any change against the prior
                // values and 0 otherwise, since Convert.ToInt32 turns true into 1 and false into
                // 0.
                cm.Parameters.AddWithValue("@status", System.Convert.ToInt32(GetQuantityOfDifferentItems() > 0));
                cm.Parameters.AddWithValue("@id_r", GetId());
                cm.ExecuteNonQuery();
                
                // Removing all line rows first lets the loop below write the list as it is now, so
                // renumbered, removed or reordered items leave no old rows behind.
                cm = glob.bazalite.CreateCommand();
                cm.CommandText = "delete from POZRACH where ID_R = @id_r";
                cm.Parameters.AddWithValue("@id_r", GetId());
                cm.ExecuteNonQuery();                

                // All entries in bi are written, including items that DeleteItem marked with
                // number -1 and that ClearDeletedItems has not yet removed; these rows get NR_POZ
                // -1.
                for (int i = 0; i < bi.Count; i++)
                {
                    BillItem bit = bi[i];
                    
                    cm = glob.bazalite.CreateCommand();
                    cm.CommandText = "insert into POZRACH (ID_R, NR_POZ, NR_POZ_KOR, DOD, POZIOM, ID_TW, ID_TW_POP, ILOSC, WART_JN, KOD_VAT, WART_JB, VAT_P, UPUST_P, WART_NU, WART_BU, WART_VU, UWAGI_POZ, UPUST_KW, ZN_WAGA, ZN_CENA, PRIORYTET, ILOSC_POP, WART_JB_POP)";
                    cm.CommandText += " values (@id_r, @nr_poz, @nr_poz_kor, @dod, @poziom, @id_tw, @id_tw_pop, @ilosc, @wart_jn, @kod_vat, @wart_jb, @vat_p, @upust_p, @wart_nu, @wart_bu, @wart_vu, @uwagi_poz, @upust_kw, @zn_waga, @zn_cena, @priorytet, @ilosc_pop, @wart_jb_pop)";
                    cm.Parameters.AddWithValue("@id_r", GetId());
                    cm.Parameters.AddWithValue("@nr_poz", bit.GetNo());
                    // NR_POZ_KOR 0 marks a top-level item row; Load selects top-level items by
                    // this value.
                    cm.Parameters.AddWithValue("@nr_poz_kor", "0");
                    cm.Parameters.AddWithValue("@dod", bit.GetAdditional());
                    cm.Parameters.AddWithValue("@poziom", bit.GetLevel());
                    cm.Parameters.AddWithValue("@id_tw", bit.GetArtId());
                    cm.Parameters.AddWithValue("@id_tw_pop", bit.GetPriorArtId());
                    cm.Parameters.AddWithValue("@ilosc", bit.GetQuantity());
                    cm.Parameters.AddWithValue("@ilosc_pop", bit.GetPriorQuantity());
                    // Only types A and G store their own prices and values; for every other type
                    // those columns are written as zeros and the priced rows are the child items
                    // saved below.
                    if (bi[i].GetArtType() == "A" || bi[i].GetArtType() == "G")
                    {
                        cm.Parameters.AddWithValue("@wart_jn", bit.GetUnitNetPrice());
                        cm.Parameters.AddWithValue("@kod_vat", bit.GetVatCode());
                        cm.Parameters.AddWithValue("@wart_jb", bit.GetUnitGrossPrice());
                        cm.Parameters.AddWithValue("@wart_jb_pop", bit.GetPriorUnitGrossPrice());
                        cm.Parameters.AddWithValue("@vat_p", bit.GetVatP());
                        cm.Parameters.AddWithValue("@upust_p", bit.GetDiscountP());
                        cm.Parameters.AddWithValue("@wart_nu", bit.GetNet());
                        cm.Parameters.AddWithValue("@wart_bu", bit.GetGross());
                        cm.Parameters.AddWithValue("@wart_vu", bit.GetVat());
                        cm.Parameters.AddWithValue("@upust_kw", bit.GetDiscountValue());
                    }
                    else
                    {
                        cm.Parameters.AddWithValue("@wart_jn", "0");
                        cm.Parameters.AddWithValue("@kod_vat", "");
                        cm.Parameters.AddWithValue("@wart_jb", "0");
                        cm.Parameters.AddWithValue("@wart_jb_pop", "0");
                        cm.Parameters.AddWithValue("@vat_p", "0");
                        cm.Parameters.AddWithValue("@upust_p", "0");
                        cm.Parameters.AddWithValue("@wart_nu", "0");
                        cm.Parameters.AddWithValue("@wart_bu", "0");
                        cm.Parameters.AddWithValue("@wart_vu", "0");
                        cm.Parameters.AddWithValue("@upust_kw", "0");
                    }
                    // Item rows carry an empty UWAGI_POZ; comment text goes into separate rows
                    // written below.
                    cm.Parameters.AddWithValue("@uwagi_poz", "");
                    cm.Parameters.AddWithValue("@zn_waga", bit.GetChangeableQuantity());
                    cm.Parameters.AddWithValue("@zn_cena", bit.GetChangeablePrice());
                    cm.Parameters.AddWithValue("@priorytet", bit.GetPriority());
                    cm.ExecuteNonQuery();

                    // Each comment becomes its own row with ID_TW 0 and the parent's NR_POZ and
                    // NR_POZ_KOR, which is the pattern Load uses to find comments.
                    for (int j = 0; j < bit.GetComments().Count; j++)
                    {
                        cm = glob.bazalite.CreateCommand();
                        cm.CommandText = "insert into POZRACH (ID_R, NR_POZ, NR_POZ_KOR, POZIOM, ID_TW, KOD_VAT, UWAGI_POZ)";
                        cm.CommandText += " values (@id_r, @nr_poz, @nr_poz_kor, @poziom, @id_tw, @kod_vat, @uwagi_poz)";
                        cm.Parameters.AddWithValue("@id_r", GetId());
                        cm.Parameters.AddWithValue("@nr_poz", bit.GetNo());
                        cm.Parameters.AddWithValue("@nr_poz_kor", "0");
                        cm.Parameters.AddWithValue("@poziom", bit.GetLevel());
                        cm.Parameters.AddWithValue("@id_tw", "0");
                        cm.Parameters.AddWithValue("@kod_vat", "");
                        cm.Parameters.AddWithValue("@uwagi_poz", bit.GetComments()[j]);
                        cm.ExecuteNonQuery();
                    }

                    // Child items share the parent's NR_POZ and put their own number in
                    // NR_POZ_KOR, so a child numbered 2 under item 3 is saved as NR_POZ 3,
                    // NR_POZ_KOR 2; unlike top-level rows, their prices are written whatever their
                    // type.
                    for (int j = 0; j < bit.GetItems().Count; j++)
                    {
                        BillItem bit2 = bit.GetItems()[j];

                        cm = glob.bazalite.CreateCommand();
                        cm.CommandText = "insert into POZRACH (ID_R, NR_POZ, NR_POZ_KOR, DOD, POZIOM, ID_TW, ID_TW_POP, ILOSC, WART_JN, KOD_VAT, WART_JB, VAT_P, UPUST_P, WART_NU, WART_BU, WART_VU, UWAGI_POZ, UPUST_KW, ZN_WAGA, ZN_CENA, PRIORYTET, ILOSC_POP, WART_JB_POP)";
                        cm.CommandText += " values (@id_r, @nr_poz, @nr_poz_kor, @dod, @poziom, @id_tw, @id_tw_pop, @ilosc, @wart_jn, @kod_vat, @wart_jb, @vat_p, @upust_p, @wart_nu, @wart_bu, @wart_vu, @uwagi_poz, @upust_kw, @zn_waga, @zn_cena, @priorytet, @ilosc_pop, @wart_jb_pop)";
                        cm.Parameters.AddWithValue("@id_r", GetId());
                        cm.Parameters.AddWithValue("@nr_poz", bit.GetNo());
                        cm.Parameters.AddWithValue("@nr_poz_kor", bit2.GetNo());
                        cm.Parameters.AddWithValue("@dod", bit2.GetAdditional());
                        cm.Parameters.AddWithValue("@poziom", bit2.GetLevel());
                        cm.Parameters.AddWithValue("@id_tw", bit2.GetArtId());
                        cm.Parameters.AddWithValue("@id_tw_pop", bit2.GetPriorArtId());
                        cm.Parameters.AddWithValue("@ilosc", bit2.GetQuantity());
                        cm.Parameters.AddWithValue("@wart_jn", bit2.GetUnitNetPrice());
                        cm.Parameters.AddWithValue("@kod_vat", bit2.GetVatCode());
                        cm.Parameters.AddWithValue("@wart_jb", bit2.GetUnitGrossPrice());
                        cm.Parameters.AddWithValue("@vat_p", bit2.GetVatP());
                        cm.Parameters.AddWithValue("@upust_p", bit2.GetDiscountP());
                        cm.Parameters.AddWithValue("@wart_nu", bit2.GetNet());
                        cm.Parameters.AddWithValue("@wart_bu", bit2.GetGross());
                        cm.Parameters.AddWithValue("@wart_vu", bit2.GetVat());
                        cm.Parameters.AddWithValue("@upust_kw", bit2.GetDiscountValue());
                        cm.Parameters.AddWithValue("@uwagi_poz", "");
                        cm.Parameters.AddWithValue("@zn_waga", bit2.GetChangeableQuantity());
                        cm.Parameters.AddWithValue("@zn_cena", bit2.GetChangeablePrice());
                        cm.Parameters.AddWithValue("@priorytet", bit2.GetPriority());
                        cm.Parameters.AddWithValue("@ilosc_pop", bit2.GetPriorQuantity());
                        cm.Parameters.AddWithValue("@wart_jb_pop", bit2.GetPriorUnitGrossPrice());
                        cm.ExecuteNonQuery();

                        // Child comments use the child's number in NR_POZ_KOR, so Load can attach
                        // them to the right child.
                        for (int k = 0; k < bit2.GetComments().Count; k++)
                        {
                            cm = glob.bazalite.CreateCommand();
                            cm.CommandText = "insert into POZRACH (ID_R, NR_POZ, NR_POZ_KOR, POZIOM, ID_TW, KOD_VAT, UWAGI_POZ)";
                            cm.CommandText += " values (@id_r, @nr_poz, @nr_poz_kor, @poziom, @id_tw, @kod_vat, @uwagi_poz)";
                            cm.Parameters.AddWithValue("@id_r", GetId());
                            cm.Parameters.AddWithValue("@nr_poz", bit.GetNo());
                            cm.Parameters.AddWithValue("@nr_poz_kor", bit2.GetNo());
                            cm.Parameters.AddWithValue("@poziom", bit2.GetLevel());
                            cm.Parameters.AddWithValue("@id_tw", "0");
                            cm.Parameters.AddWithValue("@kod_vat", "");
                            cm.Parameters.AddWithValue("@uwagi_poz", bit2.GetComments()[k]);
                            cm.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds a bill from its rows: the RACHUNKI header first, then the top-level items
        /// ordered by NR_POZ, for types S and G their child items ordered by NR_POZ_KOR with the
        /// comments of each child, and the comments of each top-level item. Items are appended to
        /// bi without clearing it first, so loading into a bill that already holds items adds to
        /// them.
        /// </summary>
        public void Load(int fId)
        {
            SetId(fId);

            System.Data.SQLite.SQLiteCommand cm = glob.bazalite.CreateCommand();
            cm.CommandText = "select ID_ST, POZ_ST, PROBNY from RACHUNKI where ID_R = @id_r";
            cm.Parameters.AddWithValue("@id_r", GetId());
            System.Data.SQLite.SQLiteDataReader dr = cm.ExecuteReader();
            // The result of Read is not checked, so the row for fId is expected to exist.
            dr.Read();
            SetTableId(System.Convert.ToInt32(dr["ID_ST"]));
            // The table number is looked up from ID_ST rather than read from the bill row, and
            // setting it and then the position rebuilds StrNo.
            SetTableNo(Tables.GetTableNo(System.Convert.ToInt32(dr["ID_ST"])));
            SetTablePos(System.Convert.ToInt32(dr["POZ_ST"]));
            SetPreAccount(System.Convert.ToInt32(dr["PROBNY"]));
            dr.Dispose();
            cm.Dispose();

            cm = glob.bazalite.CreateCommand();
            cm.CommandText = "select POZ.NR_POZ, POZ.DOD, POZ.ID_TW, TW.TYP_TW, TW.KOD_TW, POZ.ILOSC, POZ.KOD_VAT, POZ.VAT_P";
            cm.CommandText += ", POZ.WART_JB, POZ.UPUST_P, POZ.PRIORYTET, POZ.ZN_WAGA, POZ.ZN_CENA, POZ.ILOSC_POP, POZ.WART_JB_POP, POZ.ID_TW_POP, POZ.POZIOM";
            // The inner join with TOWARY together with ID_TW > 0 leaves out comment rows, whose
            // ID_TW is 0, and any row without a matching article.
            cm.CommandText += " from POZRACH POZ inner join TOWARY TW on POZ.ID_TW = TW.ID_TW";
            cm.CommandText += " where (POZ.ID_R = @id_r)";
            cm.CommandText += " and (POZ.NR_POZ_KOR = 0) and (POZ.ID_TW > 0)";
            cm.CommandText += " order by POZ.NR_POZ";
            cm.Parameters.AddWithValue("@id_r", GetId());
            dr = cm.ExecuteReader();
            while (dr.Read())
            {
                // A new item is added to bi before its fields are filled; its owner is this bill,
                // while child items below get their parent item as owner.
                BillItem bit = new BillItem(this, 1);
                bi.Add(bit);
                bit.SetNo(System.Convert.ToInt32(dr["NR_POZ"]));
                bit.SetAdditional(System.Convert.ToInt32(dr["DOD"]));
                bit.SetLevel(System.Convert.ToInt32(dr["POZIOM"]));
                bit.SetArtId(System.Convert.ToInt32(dr["ID_TW"]));
                bit.SetPriorArtId(System.Convert.ToInt32(dr["ID_TW_POP"]));
                bit.SetArtType(System.Convert.ToString(dr["TYP_TW"]));
                bit.SetShortcut(System.Convert.ToString(dr["KOD_TW"]));
                bit.SetQuantity(System.Convert.ToDouble(dr["ILOSC"]));
                bit.SetVatCode(System.Convert.ToString(dr["KOD_VAT"]));
                bit.SetVatP(System.Convert.ToDouble(dr["VAT_P"]));
                // Only the unit gross price, VAT and discount percents and quantities are read
                // back; the stored net, gross and VAT sums are not read, so the bill totals come
                // from the item values when Recalculate runs.
                bit.SetUnitGrossPrice(System.Convert.ToDecimal(dr["WART_JB"]));
                bit.SetDiscountP(System.Convert.ToDouble(dr["UPUST_P"]));
                bit.SetPriority(System.Convert.ToInt32(dr["PRIORYTET"]));
                bit.SetChangeableQuantity(System.Convert.ToInt32(dr["ZN_WAGA"]));
                bit.SetChangeablePrice(System.Convert.ToInt32(dr["ZN_CENA"]));
                bit.SetPriorQuantity(System.Convert.ToDouble(dr["ILOSC_POP"]));
                bit.SetPriorUnitGrossPrice(System.Convert.ToDecimal(dr["WART_JB_POP"]));
                
                // Column 3 is TYP_TW; only types S and G are searched for child rows.
                if (dr.GetString(3) == "S" || dr.GetString(3) == "G")
                {
                    System.Data.SQLite.SQLiteCommand cm2 = glob.bazalite.CreateCommand();
                    cm2.CommandText = "select POZ.NR_POZ_KOR, POZ.DOD, POZ.ID_TW, TW.TYP_TW, TW.KOD_TW, POZ.ILOSC, POZ.KOD_VAT, POZ.VAT_P";
                    cm2.CommandText += ", POZ.WART_JB, POZ.UPUST_P, POZ.PRIORYTET, POZ.ZN_WAGA, POZ.ZN_CENA, POZ.ILOSC_POP, POZ.WART_JB_POP, POZ.ID_TW_POP, POZ.POZIOM";
                    cm2.CommandText += " from POZRACH POZ inner join TOWARY TW on POZ.ID_TW = TW.ID_TW";
                    cm2.CommandText += " where (POZ.ID_R = @id_r)";
                    cm2.CommandText += " and (POZ.NR_POZ = @nr_poz)";
                    cm2.CommandText += " and (POZ.NR_POZ_KOR > 0) and (POZ.ID_TW > 0)";
                    cm2.CommandText += " order by POZ.NR_POZ_KOR";
                    cm2.Parameters.AddWithValue("@id_r", GetId());
                    cm2.Parameters.AddWithValue("@nr_poz", bit.GetNo());
                    System.Data.SQLite.SQLiteDataReader dr2 = cm2.ExecuteReader();
                    while (dr2.Read())
                    {
                        // Each child is added to its parent's item list before its fields are set,
                        // the same way top-level items are handled.
                        BillItem bit2 = new BillItem(bit, 1);
                        bit.GetItems().Add(bit2);
                        bit2.SetNo(System.Convert.ToInt32(dr2["NR_POZ_KOR"]));
                        bit2.SetAdditional(System.Convert.ToInt32(dr2["DOD"]));
                        bit2.SetLevel(System.Convert.ToInt32(dr2["POZIOM"]));
                        bit2.SetArtId(System.Convert.ToInt32(dr2["ID_TW"]));
                        bit2.SetPriorArtId(System.Convert.ToInt32(dr2["ID_TW_POP"]));
                        bit2.SetArtType(System.Convert.ToString(dr2["TYP_TW"]));
                        bit2.SetShortcut(System.Convert.ToString(dr2["KOD_TW"]));
                        bit2.SetQuantity(System.Convert.ToDouble(dr2["ILOSC"]));
                        bit2.SetVatCode(System.Convert.ToString(dr2["KOD_VAT"]));
                        bit2.SetVatP(System.Convert.ToDouble(dr2["VAT_P"]));
                        bit2.SetUnitGrossPrice(System.Convert.ToDecimal(dr2["WART_JB"]));
                        bit2.SetDiscountP(System.Convert.ToDouble(dr2["UPUST_P"]));
                        bit2.SetPriority(System.Convert.ToInt32(dr2["PRIORYTET"]));
                        bit2.SetChangeableQuantity(System.Convert.ToInt32(dr2["ZN_WAGA"]));
                        bit2.SetChangeablePrice(System.Convert.ToInt32(dr2["ZN_CENA"]));
                        bit2.SetPriorQuantity(System.Convert.ToDouble(dr2["ILOSC_POP"]));
                        bit2.SetPriorUnitGrossPrice(System.Convert.ToDecimal(dr2["WART_JB_POP"]));

                        // Comments of a child are rows with ID_TW 0 that match both the parent's
                        // NR_POZ and the child's NR_POZ_KOR.
                        System.Data.SQLite.SQLiteCommand cm3 = glob.bazalite.CreateCommand();
                        cm3.CommandText = "select UWAGI_POZ";
                        cm3.CommandText += " from POZRACH";
                        cm3.CommandText += " where (ID_R = @id_r)";
                        cm3.CommandText += " and (NR_POZ = @nr_poz)";
                        cm3.CommandText += " and (NR_POZ_KOR = @nr_poz_kor)";
                        cm3.CommandText += " and (ID_TW = 0)";
                        cm3.Parameters.AddWithValue("@id_r", GetId());
                        cm3.Parameters.AddWithValue("@nr_poz", bit.GetNo());
                        cm3.Parameters.AddWithValue("@nr_poz_kor", bit2.GetNo());
                        System.Data.SQLite.SQLiteDataReader dr3 = cm3.ExecuteReader();
                        while (dr3.Read())
                        {
                            bit2.AddComment(dr3.GetString(0));
                        }
                        dr3.Dispose();
                        cm3.Dispose();
                    }
                    dr2.Dispose();
                    cm2.Dispose();
                }

                // Top-level comments are rows with ID_TW 0 and NR_POZ_KOR 0 under this item's
                // number; each type gets this lookup, not only S and G.
                System.Data.SQLite.SQLiteCommand cm4 = glob.bazalite.CreateCommand();
                cm4.CommandText = "select UWAGI_POZ";
                cm4.CommandText += " from POZRACH";
                cm4.CommandText += " where (ID_R = @id_r)";
                cm4.CommandText += " and (NR_POZ = @nr_poz)";
                cm4.CommandText += " and (NR_POZ_KOR = 0) and (ID_TW = 0)";
                cm4.Parameters.AddWithValue("@id_r", GetId());
                cm4.Parameters.AddWithValue("@nr_poz", bit.GetNo());
                System.Data.SQLite.SQLiteDataReader dr4 = cm4.ExecuteReader();
                while (dr4.Read())
                {
                    bit.AddComment(dr4.GetString(0));
                }
                dr4.Dispose();
                cm4.Dispose();

            }

            // The totals are computed once, after the whole tree is loaded.
            Recalculate();
            dr.Dispose();
            cm.Dispose();
        }

        /// <summary>
        /// Returns true if any top-level item has a changeable quantity or price flag equal to 2;
        /// child items are not checked, and an empty bill gives false.
        /// </summary>
        public bool HasNotValuedItems()
        {
            bool had = false;
            for (int i = 0; i < bi.Count; i++)
            {
                had = had || bi[i].GetChangeableQuantity() == 2 || bi[i].GetChangeablePrice() == 2;
            }
            return had;
        }

        /// <summary>
        /// Marks an item as deleted without removing it from bi: its quantity goes to 0, every item
        /// numbered above it moves down by one, and its own number becomes -1 so Recalculate skips
        /// it. With items 1, 2 and 3, deleting 2 leaves 1 and 2 (formerly 3) plus the marked item
        /// at -1.
        /// </summary>
        public void DeleteItem(BillItem fItem)
        {
            fItem.SetQuantity(0);
            for (int i = 0; i < bi.Count; i++)
            {
                // The deleted item itself is never shifted, because its number is not greater than
                // itself.
                if (bi[i].GetNo() > fItem.GetNo())
                {
                    bi[i].SetNo(bi[i].GetNo() - 1);
                }
            }
            fItem.SetNo(-1);
            Recalculate();
        }

        /// <summary>
        /// Removes the items that DeleteItem marked with a negative number.
        /// </summary>
        public void ClearDeletedItems()
        {
            for (int i = 0; i < bi.Count; i++)
            {
                if (bi[i].GetNo() < 0)
                {
                    bi.RemoveAt(i);
                    // After RemoveAt the next item moves into index i, so i is stepped back to
                    // check that index again instead of skipping it.
                    i--;
                }
            }
        }

        /// <summary>
        /// Removes every item, deleted or not, and recalculates, which leaves all four totals at 0.
        /// </summary>
        public void ClearAllItems()
        {
            bi.Clear();
            Recalculate();
        }

        /// <summary>
        /// Calls AlignPriorQuantity on each top-level item; what that does to each item is left to
        /// BillItem.
        /// </summary>
        public void AlignPriorQuantity()
        {
            for (int i = 0; i < bi.Count; i++)
            {
                bi[i].AlignPriorQuantity();
            }
        }

        /// <summary>
        /// Calls AlignPriorQuantityIfGreater on each top-level item in turn.
        /// </summary>
        public void AlignPriorQuantityIfGreater()
        {
            for (int i = 0; i < bi.Count; i++)
            {
                bi[i].AlignPriorQuantityIfGreater();
            }
        }

        /// <summary>
        /// Resets Net, Vat, Gross and GrossBeforeDiscount and sums them over the top-level items
        /// whose number is 0 or more. Items with gross values 10 and 5 and a deleted item of 3 give
        /// a Gross of 15; an empty list gives 0.
        /// </summary>
        public override void Recalculate()
        {
            Net = 0;
            Vat = 0;
            Gross = 0;
            GrossBeforeDiscount = 0;
            for (int i = 0; i < bi.Count; i++)
            {
                if (bi[i].GetNo() >= 0)
                {
                    Net += bi[i].GetNet();
                    Vat += bi[i].GetVat();
                    Gross += bi[i].GetGross();
                    GrossBeforeDiscount += bi[i].GetGrossBeforeDiscount();
                }
            }
        }

        /// <summary>
        /// Counts changes against the prior values, and Update turns the count into STATUS. A type
        /// A item counts once when its quantity or unit gross price differs from its prior one.
        /// Every other type counts once for a changed quantity, plus once for each child whose unit
        /// gross price changed, so an item with changed quantity and two repriced children gives 3.
        /// </summary>
        public int GetQuantityOfDifferentItems()
        {
            int i = 0;
            for (int b = 0; b < bi.Count; b++)
            {
                if (bi[b].GetArtType() == "A")
                {
                    if (bi[b].GetQuantity() != bi[b].GetPriorQuantity() || bi[b].GetUnitGrossPrice() != bi[b].GetPriorUnitGrossPrice())
                    {
                        i++;
                    }
                }
                else
                {
                    if (bi[b].GetQuantity() != bi[b].GetPriorQuantity())
                    {
                        i++;
                    }
                    // Children's quantities are not compared here, only their unit gross prices.
                    for (int p = 0; p < bi[b].GetItems().Count; p++)
                    {
                        if (bi[b].GetItems()[p].GetUnitGrossPrice() != bi[b].GetItems()[p].GetPriorUnitGrossPrice())
                        {
                            i++;
                        }
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// Copies each top-level item's current number into its second number field through SetNo2.
        /// </summary>
        public void CopyNo()
        {
            for (int i = 0; i < bi.Count; i++)
            {
                bi[i].SetNo2(bi[i].GetNo());
            }
        }

    }
}
