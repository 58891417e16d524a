using System.Windows.Forms;
using System.Data.SQLite;
using System.Net.Sockets;

namespace CyvoNo
{
    class Tables
    {
        public Tables()
        {
        }

        /// <summary>
        /// Returns 0 for an unknown number.
        /// </summary>
        public static int GetTableId(int fTableNo)
        {
            int result = 0;

            SQLiteCommand Komenda = glob.bazalite.CreateCommand();
            Komenda.CommandText = "select ID_ST from STOLY where NR_ST = @nr_st";
            Komenda.Parameters.AddWithValue("@nr_st", fTableNo);
            SQLiteDataReader Czytnik = Komenda.ExecuteReader();

            // No row or a NULL column maps to 0, so 0 stands for "not found".
            if (Czytnik.Read() && !Czytnik.IsDBNull(0))
            {
                result = Czytnik.GetInt32(0);
            }
            Czytnik.Dispose();
            Komenda.Dispose();
            return result;
        }

        /// <summary>
        /// Reverse of GetTableId with the same 0 result for an unknown id or a NULL column.
        /// </summary>
        public static int GetTableNo(int fTableId)
        {
            int result = 0;

            SQLiteCommand Komenda = glob.bazalite.CreateCommand();
            Komenda.CommandText = "select NR_ST from STOLY where ID_ST = @id_st";
            Komenda.Parameters.AddWithValue("@id_st", fTableId);
            SQLiteDataReader Czytnik = Komenda.ExecuteReader();

            if (Czytnik.Read() && !Czytnik.IsDBNull(0))
            {
                result = Czytnik.GetInt32(0);
            }
            Czytnik.Dispose();
            Komenda.Dispose();
            return result;
        }
    }
}
