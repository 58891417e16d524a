/*
 * Fills a ListView with one row per bill item, using nine text columns: number, shortcut, quantity
 * with an "x" suffix, gross price, priority, the item number again, the sub-item number (0 on the
 * item's own row), 9 on comment rows and 0 otherwise, and the article type. Each item row is
 * followed by one row per comment. For articles of type "S", and for type "G" sub-items above
 * level 0, it also adds a row for each sub-item and that sub-item's comments. Items and sub-items
 * numbered 0 or below are skipped.
 */
using System.Windows.Forms;
using System.Drawing;

namespace CyvoNo
{
    class GridLoader
    {
        public static void Load(ListView lv, Bill itc)
        {
            // The list is cleared first, so every call rebuilds it from the bill alone.
            lv.Items.Clear();

            for (int i = 0; i < itc.GetItems().Count; i++)
            {
                BillItem ti = itc.GetItems()[i];
                if (ti.GetNo() > 0)
                {
                    string sq = ti.GetQuantity().ToString();
                    // Trailing zeros are trimmed only when the quantity text is longer than one
                    // character and has a comma after its first character. The comma comes from
                    // ToString under the current culture, so under a period-decimal culture
                    // nothing is trimmed. For example, "1,500" becomes "1,5", and "2,000" becomes
                    // "2," and then "2".
                    if (sq.Length > 1)
                    { 
                        if ((sq.LastIndexOf(",") > 0))
                        {
                            // The loop stops at the comma at the latest, because a comma is not
                            // "0", so the string can never be emptied.
                            while (sq.Substring(sq.Length - 1, 1) == "0")
                                sq = sq.Substring(0, sq.Length - 1);
                            if(sq.Substring(sq.Length - 1, 1) == ",")
                                sq = sq.Substring(0, sq.Length - 1);
                        }
                    }
                    sq += "x";
                    string[] sa = { ti.GetNo().ToString(), ti.GetShortcut(), sq, ti.GetGross().ToString("#0.00"), ti.GetPriority().ToString(),
                                  ti.GetNo().ToString(), "0", "0", ti.GetArtType()};
                    ListViewItem lvi = new ListViewItem(sa);
                    // A changeable-quantity or changeable-price flag equal to 2 turns the row red.
                    // Every other item row is black.
                    if ((ti.GetChangeableQuantity() == 2) || (ti.GetChangeablePrice() == 2))
                    {
                        lvi.ForeColor = Color.Red;
                    }
                    else
                    {
                        lvi.ForeColor = Color.Black;
                    }
                    lv.Items.Add(lvi);

                    for (int j = 0; j < ti.GetComments().Count; j++)
                    {
                        // Comment rows have an empty first column, " * " before the text and 9 in
                        // the eighth column.
                        string[] sb = { "", " * " + ti.GetComments()[j], "", "", "0", ti.GetNo().ToString(), "0", "9",ti.GetArtType() };
                        ListViewItem lvii = new ListViewItem(sb);
                        lv.Items.Add(lvii);
                    }

                    for (int j = 0; j < ti.GetItems().Count; j++)
                    {
                        BillItem si = ti.GetItems()[j];
                        if (si.GetNo() > 0)
                        {
                            // Sub-items are listed for every "S" article, and for "G" articles
                            // only above level 0. Other article types list no sub-items.
                            if ((ti.GetArtType() == "S") || ((ti.GetArtType() == "G") && (si.GetLevel() > 0)))
                            {
                                sq = si.GetQuantity().ToString();
                                if ((sq.Length > 1) && (sq.LastIndexOf(",") > 0))
                                {
                                    while (sq.Substring(sq.Length - 1, 1) == "0")
                                        sq = sq.Substring(0, sq.Length - 1);
                                    if (sq.Substring(sq.Length - 1, 1) == ",")
                                        sq = sq.Substring(0, sq.Length - 1);
                                }
                                sq += "x";
                                // Sub-item rows hold the parent item number in the sixth column
                                // and their own number in the seventh, and leave priority empty.
                                string[] sb = { "", "  " + si.GetShortcut(), sq, si.GetGross().ToString("#0.00"), "", ti.GetNo().ToString(), si.GetNo().ToString(), "0", ti.GetArtType()};
                                ListViewItem lvii = new ListViewItem(sb);
                                // GetAdditional picks the colour: 0 red, 2 lime, 3 blue, and any
                                // other value slate gray.
                                if (si.GetAdditional() == 0)
                                {
                                    lvii.ForeColor = Color.Red;
                                }
                                else if (si.GetAdditional() == 2)
                                {
                                    lvii.ForeColor = Color.Lime;
                                }
                                else if (si.GetAdditional() == 3)
                                {
                                    lvii.ForeColor = Color.Blue;
                                }
                                else
                                {
                                    lvii.ForeColor = Color.SlateGray;
                                }
                                lv.Items.Add(lvii);
                                for (int k = 0; k < si.GetComments().Count; k++)
                                {
                                    string[] ssb = { "", " * " + si.GetComments()[k], "", "", "0", ti.GetNo().ToString(), si.GetNo().ToString(), "9" ,ti.GetArtType()};
                                    ListViewItem lviii = new ListViewItem(ssb);
                                    lviii.ForeColor = System.Drawing.Color.SlateGray;
                                    lv.Items.Add(lviii);
                                }
                            }
                        }
                    }
                }
            }
        }


    }
}
