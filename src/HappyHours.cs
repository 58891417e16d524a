/*
 * Looks up the price level for the current local hour (0 to 23) and weekday in HAPPY_HOURS,
 * defaulting to level 1 when no row matches. DayOfWeek is cast to int, so Sunday is 0 and Saturday
 * is 6.
 */
using System;

namespace CyvoNo
{
    class HappyHours
    {
        public static int GetPriceLevelForDateTime()
        {
            int result = 1;
            System.Data.SQLite.SQLiteCommand Command = glob.bazalite.CreateCommand();
            Command.CommandText = "select POZIOM from HAPPY_HOURS where GODZ = @godz and DT = @dt";
            Command.Parameters.AddWithValue("@godz", System.DateTime.Now.Hour);
            Command.Parameters.AddWithValue("@dt", (int)System.DateTime.Today.DayOfWeek);
            System.Data.SQLite.SQLiteDataReader Reader = Command.ExecuteReader();
            // If several rows match, only the first one read is used.
            if (Reader.Read())
            {
                result = Reader.GetInt32(0);
            }
            Reader.Dispose();
            Command.Dispose();

            return result;
        }
    }
}
