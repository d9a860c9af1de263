namespace DRAROTEC.Touch.Data
{
   public partial class VocePredefinita
   {
      /// <summary>The key of the item in the table VociPredefinite.</summary>
      public long VpdKey { get; set; }
   }

   /// <summary>A VAT rate: its code and its percentage.</summary>
   public partial class Iva
   {
      public string IvaCod { get; set; } = "";
      public double Aliquota { get; set; }
   }
}
