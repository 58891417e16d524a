/*
 * Static helpers that read and change bills in RACHUNKI and their item rows in POZRACH through the
 * shared connection glob.bazalite, with each method creating and disposing its own command. A bill
 * is deleted in two steps: first its item rows, then the bill row, which the second step removes
 * only once no items remain. Merge loads two Bill objects, changes them in memory and saves them
 * back. Move rewrites the table columns of one bill row directly. Status values are plain integers
 * written into RACHUNKI.STATUS.
 */
using System.Data.SQLite;

namespace CyvoNo
{
    class Bills
    {
        /// <summary>
        /// Returns the highest ID_R, or 0 when RACHUNKI is empty, because max over no rows yields
        /// one NULL row that the IsDBNull check skips. Convert.ToInt32 throws OverflowException if
        /// the 64-bit value exceeds int.MaxValue.
        /// </summary>
        public static int IdentyfikatorOstatniegoRach()
        {
            int result = 0;

            SQLiteCommand Komenda = glob.bazalite.CreateCommand();
            Komenda.CommandText = "select max(ID_R) from RACHUNKI";
            SQLiteDataReader Czytnik = Komenda.ExecuteReader();
            // An aggregate query always returns exactly one row, so the result of Read is not
            // checked here.
            Czytnik.Read();

            if (!Czytnik.IsDBNull(0))
            {
                result = System.Convert.ToInt32(Czytnik.GetInt64(0));
            }

            Czytnik.Dispose();
            Komenda.Dispose();
            return result;
        }

        /// <summary>
        /// Returns -1 when STATUS is NULL or the bill is unknown.
        /// </summary>
        public static int GetStatus(int id_r)
        {
            int rv = -1;
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "select STATUS from RACHUNKI where ID_R = @id_r";
            cmd.Parameters.AddWithValue("@id_r", id_r);
            SQLiteDataReader rdr = cmd.ExecuteReader();
            // Read returns false for an unknown ID_R, and a NULL STATUS equals DBNull.Value, so
            // both cases leave rv at -1.
            if (rdr.Read() && rdr["STATUS"] != System.DBNull.Value)
                rv = System.Convert.ToInt32(rdr["STATUS"]);
            rdr.Dispose();
            cmd.Dispose();
            return rv;
        }

        /// <summary>
        /// The order matters because DeleteIfNoItems removes the bill row only when no POZRACH row
        /// refers to it. Run first, it would leave a bill that still has items.
        /// </summary>
        public static void Delete(int id_r)
        {
             DeleteAllItems(id_r);
             DeleteIfNoItems(id_r);
        }

        public static void DeleteAllItems(int id_r)
        {
            SQLiteCommand cmd=glob.bazalite.CreateCommand();
            cmd.CommandText="delete from POZRACH where ID_R = @id_r";
            cmd.Parameters.AddWithValue("@id_r", id_r);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        public static void DeleteIfNoItems(int id_r)
        {
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            // The outer condition fixes one ID_R and the subquery checks all of POZRACH, so a bill
            // that still has any item row is kept. Called alone, this deletes only a bill with no
            // items.
            cmd.CommandText = "delete from RACHUNKI where (ID_R = @id_r) and (ID_R not in (select ID_R from POZRACH))";
            cmd.Parameters.AddWithValue("@id_r", id_r);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        public static void ClearDeletedItems(int id_r)
        {
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            // Only rows with a negative NR_POZ are removed. GridLoader shows only items numbered
            // above 0, so those rows are never displayed.
            cmd.CommandText = "delete from POZRACH where (NR_POZ < 0) and (ID_R = @id_r)";
            cmd.Parameters.AddWithValue("@id_r", id_r);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        public static void AlignPriorQuantity(int id_r)
        {
            SQLiteCommand cmd=glob.bazalite.CreateCommand();
            // After this, ILOSC_POP equals ILOSC for every item of the bill, so the previous and
            // current quantities no longer differ.
            cmd.CommandText = "update POZRACH set ILOSC_POP = ILOSC where (ID_R = @id_r)";
            cmd.Parameters.AddWithValue("@id_r", id_r);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        public static void AlignPriorUnitGrossPrice(int id_r)
        {
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "update POZRACH set WART_JB_POP = WART_JB where (ID_R = @id_r)";
            cmd.Parameters.AddWithValue("@id_r", id_r);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        public static void SetShipmentStatus(int id_r, int status)
        {
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "update RACHUNKI set STATUS = @status where ID_R = @id_r";
            cmd.Parameters.AddWithValue("@status", status);
            cmd.Parameters.AddWithValue("@id_r", id_r);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        public static void ChangeShipmentStatus(int fOldStatus, int fNewStatus)
        {
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            // Changes every bill that has the old status, not just one. If no row matches, nothing
            // changes.
            cmd.CommandText = "update RACHUNKI set STATUS = @new_status where STATUS = @old_status";
            cmd.Parameters.AddWithValue("@new_status", fNewStatus);
            cmd.Parameters.AddWithValue("@old_status", fOldStatus);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        /// <summary>
        /// Appends all items of the first bill to the second and keeps the larger pre-account value
        /// on the second. For example, pre-accounts 3 and 5 leave the second bill with 5. The first
        /// bill is emptied but its row is not deleted, and both bills end with STATUS 4.
        /// </summary>
        public static void Merge(int ident_rach1, int ident_rach2)
        {
            Bill bill1 = new Bill();
            Bill bill2 = new Bill();

            bill1.Load(ident_rach1);
            bill2.Load(ident_rach2);
            for (int i = 0; i < bill1.GetItems().Count; i++)
            {
                bill2.AddItem(bill1.GetItems()[i]);
            }
            int prea1 = bill1.GetPreAccount();
            int prea2 = bill2.GetPreAccount();
            int prea = (prea1 > prea2) ? prea1 : prea2;
            bill2.SetPreAccount(prea);
            // Clearing must come after the copy loop, which reads bill1's items. Both Update calls
            // save the bills before the status is written straight to the table.
            bill1.ClearAllItems();
            bill1.Update();
            bill2.Update();
            SetShipmentStatus(bill1.GetId(), 4);
            SetShipmentStatus(bill2.GetId(), 4);
        }

        public static void Move(int ident_rach, int ident_st)
        {
            int nr_poz = Bill.NewItemNoForTable(ident_st);
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "select NR_ST from STOLY where ID_ST = @id_st";
            cmd.Parameters.AddWithValue("@id_st", ident_st);
            SQLiteDataReader rdr1 = cmd.ExecuteReader();
            rdr1.Read();
            // Builds the table number followed by the position in parentheses: table number 12 and
            // position 3 give "12(3)". For an unknown ID_ST, Read finds no row and GetInt32
            // throws.
            string caly_nr = rdr1.GetInt32(0).ToString() + "(" + nr_poz + ")";
            rdr1.Close();
            // The same command object is reused for the update, so the old @id_st parameter is
            // cleared first.
            cmd.Parameters.Clear();
            cmd.CommandText = "update RACHUNKI";
            // SQLite evaluates the right-hand sides against the old row, so POP_ID_ST and
            // POP_POZ_ST receive the previous table and position before ID_ST and POZ_ST are
            // overwritten. STATUS becomes 7.
            cmd.CommandText += " set POP_ID_ST = ID_ST";
            cmd.CommandText += ", POP_POZ_ST = POZ_ST";
            cmd.CommandText += ", ID_ST = @id_st";
            cmd.CommandText += ", POZ_ST = @poz_st";
            cmd.CommandText += ", CALY_NR = @caly_nr";
            cmd.CommandText += ", STATUS = 7";
            cmd.CommandText += " where (ID_R = @id_r)";
            cmd.Parameters.AddWithValue("@id_st", ident_st);
            cmd.Parameters.AddWithValue("@poz_st", nr_poz);
            cmd.Parameters.AddWithValue("@caly_nr", caly_nr);
            cmd.Parameters.AddWithValue("@id_r", ident_rach);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }
    }
}
