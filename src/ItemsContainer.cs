/*
 * Holds a list of bill lines with the net, VAT and gross totals that the lines feed into, and
 * manages line numbering. Lines are added from the TOWARY table through SQLite, or by copying
 * another line. They are also removed with the numbers after them closed up, or replaced by
 * another article while keeping their position. Every change ends with Recalculate, which does
 * nothing here and is overridden by BillItem.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;

namespace CyvoNo {

  public class ItemsContainer {
    protected decimal Net;
    protected decimal Vat;
    protected decimal Gross;
    protected decimal GrossBeforeDiscount;
    protected List<BillItem> bi = new List<BillItem>();

    public ItemsContainer() {
      Net = 0;
      Vat = 0;
      Gross = 0;
      GrossBeforeDiscount = 0;
    }

    public List<BillItem> GetItems() {
      return bi;
    }

    /// <summary>
    /// Returns the highest number in the list, or 0 if the list is empty or all numbers are 0 or
    /// less.
    /// </summary>
    public int GetLastItemNo() {
      int r = 0;
      for (int i = 0; i < bi.Count; i++) {
        if (bi[i].GetNo() > r) {
          r = bi[i].GetNo();
        }
      }
      return r;
    }

    public decimal GetNet() {
      return Net;
    }

    public decimal GetGross() {
      return Gross;
    }

    public decimal GetVat() {
      return Vat;
    }

    public decimal GetGrossBeforeDiscount() {
      return GrossBeforeDiscount;
    }

    public virtual void Recalculate() {
    }

    /// <summary>
    /// Returns the last line with the given number, or null if none has it.
    /// </summary>
    public BillItem GetItem(int fNo) {
      BillItem fItem = null;
      for (int i = 0; i < bi.Count; i++) {
        if (bi[i].GetNo() == fNo) {
          fItem = bi[i];
        }
      }
      return fItem;
    }

    /// <summary>
    /// Only lines with a number above 0 can match; if several match, the last one is returned.
    /// </summary>
    public BillItem GetTwinItem(int fNo2) {
      BillItem fItem = null;
      for (int i = 0; i < bi.Count; i++) {
        if ((bi[i].GetNo() > 0) && (bi[i].GetNo2() == fNo2)) {
          fItem = bi[i];
        }
      }
      return fItem;
    }

    public BillItem AddItem(int fArtId) {

      int priceLevel = PriceLevelManager.GetActualPriceLevel();
      BillItem fNewItem = null;

      SQLiteCommand fCommand = glob.bazalite.CreateCommand();
      // The price column is chosen by the current price level, so level 2 reads CENA_SP_B_2 under
      // the alias CENA_SP_B.
      fCommand.CommandText = "select TYP_TW, KOD_TW, CENA_SP_B_" + priceLevel.ToString() + " as CENA_SP_B, KOD_VAT, VAT_P, ZN_WAGA, ZN_CENA, PRIORYTET";
      fCommand.CommandText += " from TOWARY where ID_TW = @id_tw";
      fCommand.Parameters.AddWithValue("@id_tw", fArtId);
      SQLiteDataReader fReader = fCommand.ExecuteReader();
      fReader.Read();
      if (!fReader.IsDBNull(0)) {
        fNewItem = new BillItem(this, 1);
        // The new line is added before it is numbered; its number is still 0, so it does not
        // change the maximum.
        bi.Add(fNewItem);
        fNewItem.SetNo(GetLastItemNo() + 1);
        fNewItem.SetArtId(fArtId);
        fNewItem.SetArtType(fReader.GetString(0));
        fNewItem.SetShortcut(fReader.GetString(1));
        fNewItem.SetQuantity(1);
        fNewItem.SetVatCode(fReader.GetString(3));
        fNewItem.SetVatP(Convert.ToDouble(fReader.GetDecimal(4)));
        fNewItem.SetUnitGrossPrice(fReader.GetDecimal(2));
        fNewItem.SetPriority(fReader.GetInt32(7));
        // A stored flag of 1 becomes 2, and any other value becomes 0.
        fNewItem.SetChangeableQuantity((fReader.GetInt32(5) == 1) ? 2 : 0);
        fNewItem.SetChangeablePrice((fReader.GetInt32(6) == 1) ? 2 : 0);
        // kopiowanie skladnikow kompleksu
        if (fReader.GetString(0) == "G") {
          SQLiteCommand fCommand2 = glob.bazalite.CreateCommand();
          // The self-join fetches the components of the article's components, ordered by level.
          // Each one becomes a child through the child's own AddItem, so the children are numbered
          // 1, 2, 3 under the new line.
          fCommand2.CommandText = "select REC2.ID_SKLAD, REC2.ILOSC, REC2.POZIOM";
          fCommand2.CommandText += " from RECEPTURY REC2 inner join RECEPTURY REC1 on REC2.ID_ASORT = REC1.ID_SKLAD";
          fCommand2.CommandText += " where (REC1.ID_ASORT = @id_asort)";
          fCommand2.CommandText += " order by REC2.POZIOM";
          fCommand2.Parameters.AddWithValue("@id_asort", fArtId);
          SQLiteDataReader fReader2 = fCommand2.ExecuteReader();
          while (fReader2.Read()) {
            BillItem fNewItem2 = fNewItem.AddItem(fReader2.GetInt32(0));
            fNewItem2.SetUnitGrossPrice(fNewItem2.GetUnitGrossPrice() + Operacje.GetSurchargeForAdditionToArticle(fArtId));
            fNewItem2.SetQuantity(Convert.ToDouble(fReader2.GetDecimal(1)));
            fNewItem2.SetChangeableQuantity(0);
            fNewItem2.SetLevel(fReader2.GetInt32(2));
          }
          fReader2.Dispose();
          fCommand2.Dispose();
        }
      }
      fReader.Dispose();
      fCommand.Dispose();
      Recalculate();
      return fNewItem;
    }

    /// <summary>
    /// Adds a copy rather than the given object, and gives it the next free number.
    /// </summary>
    public BillItem AddItem(BillItem fNewItem) {
      BillItem r = new BillItem(fNewItem);
      int fno = GetLastItemNo();
      r.SetOwner(this);
      r.SetNo(fno + 1);
      bi.Add(r);
      Recalculate();
      return r;
    }

    /// <summary>
    /// Removes the line with this number and then moves every higher number down by one. For
    /// example, numbers 1, 2, 3 with 2 removed become 1, 2.
    /// </summary>
    public void UnregisteredDeleteItem(int fNo) {
      for (int i = 0; i < bi.Count; i++) {
        if (bi[i].GetNo() == fNo) {
          bi.RemoveAt(i);
        }
      }
      for (int i = 0; i < bi.Count; i++) {
        if (bi[i].GetNo() > fNo) {
          bi[i].SetNo(bi[i].GetNo() - 1);
        }
      }
      Recalculate();
    }

    /// <summary>
    /// Returns null when the article is the same. Otherwise the old line stays in the list with
    /// quantity 0 and number -1. Its replacement takes the old number, and sorting then puts it
    /// back in the old position.
    /// </summary>
    public BillItem ReplaceItem(BillItem fItem, int fNewArtId) {
      if (fItem.GetArtId() != fNewArtId) {
        int fNo = fItem.GetNo();
        fItem.SetQuantity(0);
        fItem.SetNo(-1);
        BillItem r = AddItem(fNewArtId);
        r.SetNo(fNo);
        r.SetAdditional(3);
        r.SetPriorArtId(fItem.GetArtId());
        r.SetLevel(fItem.GetLevel());
        r.SetChangeableQuantity(0);
        SortItemsByNo();
        Recalculate();
        return r;
      }
      return null;
    }

    private int SortNo(BillItem item1, BillItem item2) {
      return item1.GetNo().CompareTo(item2.GetNo());
    }

    public void SortItemsByNo() {
      bi.Sort(SortNo);
    }

  }

}
