using System.Collections.ObjectModel;

namespace DRAROTEC.Touch.Data
{
   /// <summary>A department (reparto).</summary>
   public partial class Reparto : AnagraficaItem
   {
      public Reparto(bool bIsNew) : base(bIsNew) { }

      public int RepCod { get; set; }

      private bool m_bIsDefault;
      public bool IsDefault
      {
         get { return m_bIsDefault; }
         set { m_bIsDefault = value; OnPropertyChanged("IsDefault"); }
      }

      /// <summary>Whether the lists show the item with a tick box (off while a work type picks its departments).</summary>
      public bool IsItemCheckable { get; set; } = true;

      /// <summary>Position of the department in the sequence of the work type it was loaded for (1 = first).</summary>
      public int RepOrderNumber4GivenTipologiaLav { get; set; }

      /// <summary>Links of the department to the terminals (REPARTI_TERMINALI): CorrId0 = RepCod, CorrId1 = TermCod.</summary>
      public CCorrispondenzaIdList TerminaliPerReparto { get; } = new CCorrispondenzaIdList();
   }

   public partial class Reparti : ObservableCollection<Reparto>
   {
      public bool HasntItems { get { return Count == 0; } }

      /// <summary>Only the department with this code stays default.</summary>
      public void ResetDefault(int iRepCod)
      {
         foreach (Reparto rep in this)
            if (rep != null && rep.RepCod != iRepCod)
               rep.IsDefault = false;
      }

      public void SetItemsCheckable(bool bCheckable)
      {
         foreach (Reparto rep in this)
            if (rep != null)
               rep.IsItemCheckable = bCheckable;
      }
   }
}
