/*
 * Models one bill line that can hold its own child lines, and keeps quantity, prices, discount,
 * VAT and comments for it. Every setter that changes quantity, unit gross price, VAT or discount
 * calls Recalculate, which computes this line's totals and then calls the owner's Recalculate, so
 * a change moves up to the top container. Lines of type "S" take their unit prices from their
 * children, and other lines compute net and VAT from a gross price. The Owner must be set before
 * any such setter runs.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;

namespace CyvoNo {

  public class BillItem: ItemsContainer {
    // Owner - moze zawierac referencje do BillItem lub Faktury
    private ItemsContainer Owner;
    private int Id;
    private int No;
    private int No2;
    private int Additional;
    //  0 - produkt wchodzacy z listy PLU    
    //  1 - produkt wchodzacy jako skladnik kompleksu
    //  2 - produkt wchodzacy jako dodatek do kompleksu
    //  3 - produkt zamienny
    private int Level;
    private int ArtId;
    private int PriorArtId;
    private string ArtType;
    private string Name;
    private string Shortcut;
    private double PriorQuantity;
    private double PriorQuantityBeforeOrder;
    private double Quantity;
    private decimal UnitNetPrice;
    private decimal UnitGrossPrice;
    private decimal PriorUnitGrossPrice;
    private string VatCode;
    private double VatP;
    private double DiscountP;
    private decimal DiscountValue;
    private int Priority;
    private int ChangeableQuantity;
    private int ChangeablePrice;
    private List<string> bic = new List<string>();

    /// <summary>
    /// Init resets every field; the owner is assigned only afterwards, so nothing in Init may call
    /// Recalculate.
    /// </summary>
    public BillItem(ItemsContainer fOwner, int a) {
      Init();
      Owner = fOwner;
    }

    /// <summary>
    /// Deep copy: comments are copied one by one and each child is copied again through AddItem,
    /// which renumbers the children from 1 and points them at this copy.
    /// </summary>
    public BillItem(BillItem fItem) {
      // The owner must come first, because the setters below call Recalculate, which calls
      // Owner.Recalculate.
      SetOwner(fItem.Owner);
      SetNo(fItem.No);
      SetNo2(fItem.No2);
      SetAdditional(fItem.Additional);
      SetLevel(fItem.Level);
      SetArtId(fItem.ArtId);
      SetPriorArtId(fItem.PriorArtId);
      SetArtType(fItem.ArtType);
      SetName(fItem.Name);
      SetShortcut(fItem.Shortcut);
      SetPriorQuantity(fItem.PriorQuantity);
      SetQuantity(fItem.Quantity);
      // Runs after SetQuantity, which may raise PriorQuantityBeforeOrder, so the copied value is
      // the one that remains.
      SetPriorQuantityBeforeOrder(fItem.PriorQuantityBeforeOrder);
      SetVatCode(fItem.VatCode);
      SetVatP(fItem.VatP);
      SetUnitGrossPrice(fItem.UnitGrossPrice);
      SetPriorUnitGrossPrice(fItem.PriorUnitGrossPrice);
      SetDiscountP(fItem.DiscountP);
      SetPriority(fItem.Priority);
      SetChangeableQuantity(fItem.ChangeableQuantity);
      SetChangeablePrice(fItem.ChangeablePrice);
      for (int i = 0; i < fItem.bic.Count; i++) {
        bic.Add(fItem.bic[i]);
      }
      for (int i = 0; i < fItem.GetItems().Count; i++) {
        BillItem fNewItem = new BillItem(fItem.GetItems()[i]);
        fNewItem.SetOwner(this);
        AddItem(fNewItem);
      }
    }

    private void Init() {
      Id = 0;
      No = 0;
      No2 = 0;
      Additional = 1;
      Level = 0;
      ArtId = 0;
      PriorArtId = 0;
      ArtType = "";
      Name = "";
      Shortcut = "";
      PriorQuantity = 0;
      PriorQuantityBeforeOrder = 0;
      Quantity = 0;
      UnitNetPrice = 0;
      UnitGrossPrice = 0;
      PriorUnitGrossPrice = 0;
      VatCode = "";
      VatP = 0;
      DiscountP = 0;
      DiscountValue = 0;
      Priority = 0;
      ChangeableQuantity = 0;
      ChangeablePrice = 0;
    }

    public void SetOwner(ItemsContainer fOwner) {
      Owner = fOwner;
    }

    public void SetNo(int fNo) {
      No = fNo;
    }

    public int GetNo() {
      return No;
    }

    public void SetNo2(int fNo2) {
      No2 = fNo2;
    }

    public int GetNo2() {
      return No2;
    }

    public void SetAdditional(int fAdditional) {
      Additional = fAdditional;
    }

    public int GetAdditional() {
      return Additional;
    }

    public void SetLevel(int fLevel) {
      Level = fLevel;
    }

    public int GetLevel() {
      return Level;
    }

    public void SetArtId(int fArtId) {
      ArtId = fArtId;
    }

    public int GetArtId() {
      return ArtId;
    }

    public void SetPriorArtId(int fPriorArtId) {
      PriorArtId = fPriorArtId;
    }

    public int GetPriorArtId() {
      return PriorArtId;
    }

    public void SetArtType(string fArtType) {
      ArtType = fArtType;
    }

    public string GetArtType() {
      return ArtType;
    }

    public void SetName(string fName) {
      Name = fName;
    }

    public string GetName() {
      return Name;
    }

    public void SetShortcut(string fShortcut) {
      Shortcut = fShortcut;
    }

    public string GetShortcut() {
      return Shortcut;
    }

    public void SetPriorQuantity(double fPriorQuantity) {
      PriorQuantity = fPriorQuantity;
    }

    public double GetPriorQuantity() {
      return PriorQuantity;
    }

    private void SetPriorQuantityBeforeOrder(double fPriorQuantityBeforeOrder) {
      PriorQuantityBeforeOrder = fPriorQuantityBeforeOrder;
    }

    private double GetPriorQuantityBeforeOrder() {
      return PriorQuantityBeforeOrder;
    }

    public void SetChangeableQuantity(int fChangeableQuantity) {
      ChangeableQuantity = fChangeableQuantity;
    }

    public int GetChangeableQuantity() {
      return ChangeableQuantity;
    }

    public void SetChangeablePrice(int fChangeablePrice) {
      ChangeablePrice = fChangeablePrice;
    }

    public int GetChangeablePrice() {
      return ChangeablePrice;
    }

    /// <summary>
    /// PriorQuantityBeforeOrder only follows increases: going from 2 to 5 sets it to 5, but going
    /// from 5 to 3 leaves it unchanged.
    /// </summary>
    public void SetQuantity(double fQuantity) {
      if (fQuantity > Quantity) {
        PriorQuantityBeforeOrder = fQuantity;
      }
      Quantity = fQuantity;
      Recalculate();
    }

    public double GetQuantity() {
      return Quantity;
    }

    /// <summary>
    /// Adds a signed delta. If CanCancelBeforeOrder is true, the result cannot drop below
    /// PriorQuantity, and it never drops below 0. Example: quantity 3, prior 2, delta -2 gives 1,
    /// which is raised to 2.
    /// </summary>
    public void ChangeQuantity(double fQuantity, bool CanCancelBeforeOrder) {
      double r = GetQuantity() + fQuantity;
      if ((CanCancelBeforeOrder) && GetPriorQuantity() > r) {
        r = GetPriorQuantity();
      }
      if (r < 0) {
        r = 0;
      }
      SetQuantity(r);
    }

    /// <summary>
    /// Sets both prior quantities to the current quantity on this line and, recursively, on all its
    /// children.
    /// </summary>
    public void AlignPriorQuantity() {
      SetPriorQuantity(GetQuantity());
      SetPriorQuantityBeforeOrder(GetQuantity());
      for (int i = 0; i < GetItems().Count; i++) {
        GetItems()[i].AlignPriorQuantity();
      }
    }

    /// <summary>
    /// Only lowers the prior values: with a prior of 4 and a quantity of 2 the prior becomes 2, but
    /// a prior of 1 stays 1. The same applies to every child.
    /// </summary>
    public void AlignPriorQuantityIfGreater() {
      SetPriorQuantity((GetPriorQuantity() > GetQuantity()) ? GetQuantity() : GetPriorQuantity());
      SetPriorQuantityBeforeOrder((GetPriorQuantityBeforeOrder() > GetQuantity()) ? GetQuantity() : GetPriorQuantityBeforeOrder());
      for (int i = 0; i < GetItems().Count; i++) {
        GetItems()[i].AlignPriorQuantityIfGreater();
      }
    }

    public void AlignPriorUnitGrossPrice() {
      SetPriorUnitGrossPrice(GetUnitGrossPrice());
    }

    public decimal GetUnitNetPrice() {
      return UnitNetPrice;
    }

    public void SetUnitGrossPrice(decimal fUnitGrossPrice) {
      UnitGrossPrice = fUnitGrossPrice;
      Recalculate();
    }

    public decimal GetUnitGrossPrice() {
      return UnitGrossPrice;
    }

    public void SetPriorUnitGrossPrice(decimal fPriorUnitGrossPrice) {
      PriorUnitGrossPrice = fPriorUnitGrossPrice;
    }

    public decimal GetPriorUnitGrossPrice() {
      return PriorUnitGrossPrice;
    }

    public void SetVatCode(string fVatCode) {
      VatCode = fVatCode;
    }

    public string GetVatCode() {
      return VatCode;
    }

    public void SetVatP(double fVatP) {
      VatP = fVatP;
      Recalculate();
    }

    public double GetVatP() {
      return VatP;
    }

    public void SetDiscountP(double fDiscountP) {
      DiscountP = fDiscountP;
      Recalculate();
    }

    public double GetDiscountP() {
      return DiscountP;
    }

    /// <summary>
    /// Stores the amount as a percentage of the unit gross price, because Recalculate rebuilds
    /// DiscountValue from DiscountP. Example: 1.23 on 12.30 gives 10. With a zero price the
    /// percentage is 0, so the discount is lost.
    /// </summary>
    public void SetDiscountValue(decimal fDiscountValue) {
      DiscountValue = fDiscountValue;
      DiscountP = (UnitGrossPrice != 0) ? ((double)DiscountValue * 100) / (double)UnitGrossPrice : 0;
      Recalculate();
    }

    public decimal GetDiscountValue() {
      return DiscountValue;
    }

    public void SetPriority(int fPriority) {
      Priority = fPriority;
    }

    public int GetPriority() {
      return Priority;
    }

    /// <summary>
    /// Re-sorts after each insert, so the list stays in alphabetical order; duplicates are allowed.
    /// </summary>
    public void AddComment(string fComment) {
      bic.Add(fComment);
      bic.Sort();
    }

    /// <summary>
    /// Removes only the first matching comment.
    /// </summary>
    public void DeleteComment(string fComment) {
      bic.Remove(fComment);
    }

    public void ClearAllComments() {
      bic.Clear();
    }

    /// <summary>
    /// Returns the live list, so callers that change it change this line's comments directly.
    /// </summary>
    public List<string> GetComments() {
      return bic;
    }

    public override void Recalculate() {
      // Children numbered below 0 are skipped, such as lines that ReplaceItem has replaced.
      if (GetArtType() == "S") {
        UnitNetPrice = 0;
        UnitGrossPrice = 0;
        DiscountP = 0;
        DiscountValue = 0;
        // Any discount is cleared here, because the price of this line is only the sum of its
        // children.
        GrossBeforeDiscount = 0;
        for (int i = 0; i < bi.Count; i++) {
          if (bi[i].GetNo() >= 0) {
            UnitNetPrice += bi[i].GetNet();
            UnitGrossPrice += bi[i].GetGross();
            GrossBeforeDiscount += (decimal)(bi[i].GetQuantity() * (double)bi[i].GetUnitGrossPrice());
          }
        }
        // Child totals form one unit. Example: children grossing 5.00 and 3.00 with quantity 2
        // give a Gross of 16.00.
        Gross = (decimal)(Quantity * (double)UnitGrossPrice);
        Net = (decimal)(Quantity * (double)UnitNetPrice);
        Vat = Gross - Net;
        GrossBeforeDiscount = (decimal)(Quantity * (double)GrossBeforeDiscount);
      } else { // obliczanie wartosci na podstawie cen i rabatow podanych "od gory"
        // Example: gross 12.30 with VatP 23 gives a unit net of 10.00.
        UnitNetPrice = Math.Round((decimal)((double)UnitGrossPrice * 100 / (100 + VatP)), 2);
        DiscountValue = Math.Round(((decimal)((double)UnitGrossPrice * DiscountP / 100)), 2);
        decimal a = UnitGrossPrice - DiscountValue;
        // Continuing the example: 10% of 12.30 is 1.23, leaving 11.07; quantity 2 gives 22.14. VAT
        // is 22.14*23/123 = 4.14 and net is 18.00.
        Gross = Math.Round(((decimal)((double)a * Quantity)), 2);
        Vat = Math.Round(((decimal)(((double)Gross * VatP) / (100 + VatP))), 2);
        Net = Gross - Vat;
        GrossBeforeDiscount = (decimal)(Quantity * (double)UnitGrossPrice);
      }
      // Passes the change upward; the owner is either a parent line or the top container.
      Owner.Recalculate();
    }

  }

}
