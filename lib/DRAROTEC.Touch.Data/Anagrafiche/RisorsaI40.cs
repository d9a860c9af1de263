using System.Collections.ObjectModel;

namespace DRAROTEC.Touch.Data
{
   /// <summary>States of an Industry 4.0 resource; the names are shown as they are.</summary>
   public enum StatiRisorsaI40 { Attiva, NonAttiva }

   /// <summary>An Industry 4.0 resource (machine or device) with its sensors.</summary>
   public partial class RisorsaI40 : AnagraficaItem
   {
      public RisorsaI40(bool bIsNew) : base(bIsNew) { }

      public int Ris40Cod { get; set; }
      public int IdEsterno { get; set; }
      public string Token { get; set; } = "";
      public StatiRisorsaI40 Stato { get; set; }

      /// <summary>The sensors of the resource; Save(RisorsaI40) stores added, changed and removed ones.</summary>
      public SensoriI40 SensoriPerRisorsaI40 { get; } = new SensoriI40();

      /// <summary>The databases the resource was loaded from or saved to (DAL.Oltre.Refresh reads it again there).</summary>
      internal HandleDb Db { get; set; }
   }

   public partial class RisorseI40 : ObservableCollection<RisorsaI40> { }

   /// <summary>A sensor of an Industry 4.0 resource, with its unit of measure.</summary>
   public partial class SensoreI40 : AnagraficaItem
   {
      public SensoreI40(bool bIsNew) : base(bIsNew) { }

      public int Sens40Cod { get; set; }
      public int Ris40Cod { get; set; }
      public string Stato { get; set; } = "";
      public string IdEsterno { get; set; } = "";
      public double Contatore { get; set; }
      public int? UmCod { get; set; }
   }

   public partial class SensoriI40 : ObservableCollection<SensoreI40> { }
}
