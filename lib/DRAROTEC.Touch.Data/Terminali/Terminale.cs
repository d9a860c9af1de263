using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DRAROTEC.Touch.Data
{
   /// <summary>A touch terminal (TouchFlow) and what it does: a row of the table Terminali of the TouchFlow database.</summary>
   public partial class Terminale : INotifyPropertyChanged
   {
      private int m_TermCod;
      private string m_DescrizioneTerminale = "";
      private bool m_HaCorrispondenze;

      public Terminale(bool bIsNew)
      {
         IsNew = bIsNew;
         OltreDbConnStr = new ConnStringBuilder();
      }

      public event PropertyChangedEventHandler PropertyChanged;

      protected void OnPropertyChanged(string strPropName)
      {
         if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(strPropName));
      }

      public bool IsNew { get; set; }
      /// <summary>The code the row was read with: a changed TermCod is saved on that row.</summary>
      internal int OriginalTermCod { get; set; }

      public int TermCod
      {
         get { return m_TermCod; }
         set { m_TermCod = value; OnPropertyChanged("TermCod"); }
      }

      public string DescrizioneTerminale
      {
         get { return m_DescrizioneTerminale; }
         set { m_DescrizioneTerminale = value ?? ""; OnPropertyChanged("DescrizioneTerminale"); OnPropertyChanged("ItemDescr"); }
      }

      public string ItemDescr { get { return DescrizioneTerminale; } }

      /// <summary>One of the texts APPSTR_MODALOP_* (the lists show and match the text).</summary>
      public string ModalitaOperativa { get; set; } = "";
      /// <summary>One of the texts APPSTR_SKIN_*.</summary>
      public string SkinName { get; set; } = "";
      public bool ConBottoniEntUsc { get; set; }
      public bool TimerOperazioniAbilitato { get; set; }
      public short DurataMaxInattivitaOperatoreInSecondi { get; set; }
      /// <summary>Host of the licence server the terminal asks.</summary>
      public string SentinelProtectionServerHostName { get; set; } = "";
      /// <summary>The same host, under the name App reads.</summary>
      public string SentPSrvrName
      {
         get { return SentinelProtectionServerHostName; }
         set { SentinelProtectionServerHostName = value; }
      }
      /// <summary>The connection string of the Oltre database the terminal works on.</summary>
      public ConnStringBuilder OltreDbConnStr { get; set; }
      /// <summary>Analytic associations worker-task (AssociazioniTermOpeManAbilitate) and worker-job on this terminal.</summary>
      public bool AssociazioniTermOpeManAbilitate { get; set; }
      public bool AssociazioniTermOpeLavAbilitate { get; set; }
      /// <summary>Options of this terminal (TFWnd), saved with it as its rows of Behaviors: ending and moving jobs, the
      /// work duration and the price of the predefined items (the option VISUALIZZA_PREZZO_VOCI_PREDEF_SL, for this terminal).</summary>
      public bool TerminaLavAbilitato { get; set; }
      public bool DurataLavoroAbilitata { get; set; }
      public bool VisualizzaPrezziAbilitato { get; set; }
      public bool SpostaLavAbilitato { get; set; }

      /// <summary>Ticked in the lists of the windows that link workers, departments and jobs to the terminals.</summary>
      public bool HaCorrispondenze
      {
         get { return m_HaCorrispondenze; }
         set
         {
            if (m_HaCorrispondenze != value)
               IsModified = true;
            m_HaCorrispondenze = value;
            OnPropertyChanged("HaCorrispondenze");
         }
      }

      /// <summary>HaCorrispondenze changed since Terminali.ResetModified.</summary>
      public bool IsModified { get; set; }

      public override string ToString() { return DescrizioneTerminale; }
   }

   public partial class Terminali : ObservableCollection<Terminale>
   {
      public bool HasModified()
      {
         foreach (Terminale t in this)
            if (t.IsModified)
               return true;
         return false;
      }

      public void ResetModified()
      {
         foreach (Terminale t in this)
            t.IsModified = false;
      }
   }
}
