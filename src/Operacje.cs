using System;
using System.Data.SQLite;

namespace CyvoNo
{
    class Operacje
    {
        /// <summary>
        /// The article's price at the current price level; 0 for an unknown article.
        /// </summary>
        public static decimal GetPriceForArticle(int fArtId)
        {
            decimal result = 0;
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "select CENA_SP_B_" + PriceLevelManager.GetActualPriceLevel().ToString() + " from TOWARY where ID_TW = @id_tw";
            cmd.Parameters.AddWithValue("@id_tw", fArtId);
            SQLiteDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                result = Convert.ToDecimal(reader[0]);
            }
            reader.Close();
            return result;
        }

        /// <summary>
        /// The surcharge of the replacement group that the article names; 0 when it has none.
        /// </summary>
        public static decimal GetSurchargeForAdditionToArticle(int fArtId)
        {
            decimal result = 0;
            SQLiteCommand cmd = glob.bazalite.CreateCommand();
            cmd.CommandText = "select GZ.WART_DOPL from TOWARY TW inner join GRUPY_ZAMIANA GZ on TW.ID_GRZA = GZ.ID_GRZA where TW.ID_TW = @id_tw";
            cmd.Parameters.AddWithValue("@id_tw", fArtId);
            SQLiteDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                result = Convert.ToDecimal(reader[0]);
            }
            reader.Close();
            return result;
        }
    }
}
