/*
 * Static fields shared across the program: the SQLite connection used by every database helper,
 * plus OpenNETCF network adapter objects.
 */
using System.Data.SQLite;
using OpenNETCF.Net;

namespace CyvoNo
{
    public static class glob
    {
        public static SQLiteConnection bazalite;
        public static AdapterCollection ac;
        public static Adapter ada;
    }
}
