/*
 * A registry unit of measure with code, abbreviation and unit price, plus the observable list that
 * HandleData refills from the UnitaDiMisura table.
 */
using System.Collections.ObjectModel;

namespace DRAROTEC.Touch.Data
{
   /// <summary>A unit of measure.</summary>
   public partial class UnitaDiMisura : AnagraficaItem
   {
      public UnitaDiMisura(bool bIsNew) : base(bIsNew) { }

      public int UmCod { get; set; }
      public string Abbreviazione { get; set; } = "";
      public decimal PrezzoUnitario { get; set; }
   }

   public partial class UnitaDiMisure : ObservableCollection<UnitaDiMisura> { }
}
