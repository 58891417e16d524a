namespace CyvoNo
{
    class PriceLevelManager
    {
        /// <summary>
        /// Level 1 to 5, which picks the TOWARY column CENA_SP_B_n: from the happy hours when the
        /// price level changes with time, else the terminal's fixed level.
        /// </summary>
        public static int GetActualPriceLevel()
        {
            if (Konfiguracja.zmiana_poziomu_cen != 0)
            {
                return HappyHours.GetPriceLevelForDateTime();
            }
            return Konfiguracja.poziom_cen;
        }
    }
}
