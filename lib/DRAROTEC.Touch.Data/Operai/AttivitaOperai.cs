using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace DRAROTEC.Touch.Data
{
   /// <summary>A task (mansione) of the workers, derived from a base activity. Codes 1-8 are the predefined tasks.</summary>
   public partial class AttivitaOperai : INotifyPropertyChanged
   {
      public AttivitaOperai() { }

      public event PropertyChangedEventHandler PropertyChanged;

      protected void OnPropertyChanged(string strName)
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strName));
      }

      public int AttOpeKey { get; set; }
      public int AttOpeCod { get; set; }

      private string m_strAttOpeDescr = "";
      public string AttOpeDescr
      {
         get { return m_strAttOpeDescr; }
         set { m_strAttOpeDescr = value ?? ""; OnPropertyChanged("AttOpeDescr"); OnPropertyChanged("ItemDescr"); }
      }

      public string ItemDescr { get { return AttOpeDescr; } }

      private int m_iAttBaseCod;
      public int AttBaseCod
      {
         get { return m_iAttBaseCod; }
         set { m_iAttBaseCod = value; OnPropertyChanged("AttBaseCod"); }
      }

      public string AttBaseDescr { get; set; } = "";

      /// <summary>The icon of the base activity.</summary>
      public object ItemImageSource { get; set; }

      public bool IsCancellato { get; set; }

      private bool m_bHaCorrispondenze;
      public bool HaCorrispondenze
      {
         get { return m_bHaCorrispondenze; }
         set { m_bHaCorrispondenze = value; OnPropertyChanged("HaCorrispondenze"); }
      }

      public override string ToString() { return AttOpeDescr; }
   }

   /// <summary>The tasks (HandleData.AttivitaOperaiList).</summary>
   public partial class CAttivitaOperaiList : ObservableCollection<AttivitaOperai>
   {
      /// <summary>Ticks the tasks that the worker has (MansioniPerOperaioPerTerminale as loaded); null unticks all.</summary>
      public void SetHaCorrispondenzeStatus(Operaio2 op)
      {
         SetHaCorrispondenzeStatus(op?.MansioniPerOperaioPerTerminale, null);
      }

      /// <summary>Ticks the tasks that the worker has on the terminal.</summary>
      public void SetHaCorrispondenzeStatus(Operaio2 op, Terminale terminale)
      {
         SetHaCorrispondenzeStatus(op?.MansioniPerOperaioPerTerminale, terminale?.TermCod.ToString());
      }

      /// <summary>Ticks the tasks that the worker has in the department.</summary>
      public void SetHaCorrispondenzeStatus(Operaio2 op, Reparto reparto)
      {
         SetHaCorrispondenzeStatus(op?.MansioniPerOperaioPerReparto, reparto?.RepCod.ToString());
      }

      private void SetHaCorrispondenzeStatus(CCorrispondenzaIdList listCorr, string strId0)
      {
         foreach (AttivitaOperai att in this)
            if (att != null)
               att.HaCorrispondenze = listCorr != null &&
                                      listCorr.Any(c => (strId0 == null || c.CorrId0 == strId0) && c.CorrId2 == att.AttOpeKey.ToString());
      }
   }

   /// <summary>A base activity of the tasks (AttivitaBase table of the Oltre database).</summary>
   public partial class CAttivitaBase
   {
      public int AttBaseCod { get; set; }
      public string AttBaseDescr { get; set; } = "";
      /// <summary>The icon as stored (image bytes), or null.</summary>
      public object ItemImageSource { get; set; }

      public override string ToString() { return AttBaseDescr; }
   }

   public partial class CAttivitaBaseList : ObservableCollection<CAttivitaBase>
   {
   }
}
