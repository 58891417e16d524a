namespace CyvoNo
{
    /// <summary>
    /// The logged-in waiter and the terminal's name. Init also reloads both settings classes.
    /// </summary>
    class Sesja
    {
        private static int id_uz;
        private static string komp;

        public static void Init()
        {
            id_uz = 0;
            komp = System.Net.Dns.GetHostName();
            Konfiguracja.Load();
            KonfiguracjaPolaczen.Load();
        }

        public static int GetIdUz()
        {
            return id_uz;
        }

        public static void SetIdUz(int fIdUz)
        {
            id_uz = fIdUz;
        }

        public static string GetKomp()
        {
            return komp;
        }
    }
}
