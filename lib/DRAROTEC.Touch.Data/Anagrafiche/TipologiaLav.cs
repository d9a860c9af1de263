using System.Collections.ObjectModel;

namespace DRAROTEC.Touch.Data
{
   /// <summary>A work type (tipologia di lavorazione) with the sequence of its departments.</summary>
   public partial class TipologiaLav : AnagraficaItem
   {
      public TipologiaLav(bool bIsNew) : base(bIsNew) { }

      public int TipoLavCod { get; set; }

      public string ItemDescr { get { return Descrizione; } }

      private bool m_bIsDefault;
      public bool IsDefault
      {
         get { return m_bIsDefault; }
         set { m_bIsDefault = value; OnPropertyChanged("IsDefault"); }
      }

      /// <summary>The departments of the type in their order; Save(TipologiaLav) stores them.</summary>
      public Reparti RepartiPerTipologiaLav { get; } = new Reparti();
   }

   public partial class TipologieLav : ObservableCollection<TipologiaLav>
   {
      /// <summary>The default work type, or null.</summary>
      public TipologiaLav DefaultItem
      {
         get
         {
            foreach (TipologiaLav tipo in this)
               if (tipo != null && tipo.IsDefault)
                  return tipo;
            return null;
         }
      }

      /// <summary>Only the work type with this code stays default.</summary>
      public void ResetDefault(int iTipoLavCod)
      {
         foreach (TipologiaLav tipo in this)
            if (tipo != null && tipo.TipoLavCod != iTipoLavCod)
               tipo.IsDefault = false;
      }
   }
}
