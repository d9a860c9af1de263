using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;

using Resx = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.Data
{
   /// <summary>
   /// A job (commessa) of a pratica (table Commesse): its vehicle and client, its work sheet (SchedaLavori, whose
   /// DocCod is the job's code), its photos and the state of the locks this user holds on it.
   /// </summary>
   public partial class Commessa : INotifyPropertyChanged
   {
      private string m_strCuboMagnetico = "";
      private DateTime? m_dtDataEntrata;
      private DateTime? m_dtDataPrevistaConsegna;
      private string m_strStatoPratica;
      private Veicolo m_Veicolo = new Veicolo();
      private Cliente m_Cliente = new Cliente();
      private Reparto m_Reparto;
      private Reparti m_RepartiPerTipologiaLav = new Reparti();
      private string m_strCommessaLavStatusColorString = "";

      /// <summary>Locks found while locking (who holds what); a field, because BLL.LockCliente fills it by ref.</summary>
      public LockInfos m_LockInfos = new LockInfos();

      /// <summary>The list the job was loaded into; TerminaLavorazioni takes it out.</summary>
      internal Commesse m_Owner;
      /// <summary>The data facade that loaded or saved the job (for SpostaInReparto).</summary>
      internal HandleData m_HandleData;

      public Commessa(bool bIsNew)
      {
         IsNew = bIsNew;
         m_strStatoPratica = Resx.APPSTR_LAV_IN_CORSO;
      }

      public event PropertyChangedEventHandler PropertyChanged;
      protected void OnPropertyChanged(string strProp)
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strProp));
      }

      public bool IsNew { get; set; }
      public bool IsDeleted { get; set; }

      public string PraCod { get; set; } = "";
      /// <summary>The job as the lists of jobs show it (OperaioWnd, TFWnd): pratica and vehicle.</summary>
      public string ItemDescr { get { return (PraCod + " " + Veicolo.DescrizioneVerbose).Trim(); } }
      public string StatoPratica { get { return m_strStatoPratica; } set { m_strStatoPratica = value ?? ""; OnPropertyChanged("StatoPratica"); } }
      public bool IsLavorazioneInCorso { get { return m_strStatoPratica == Resx.APPSTR_LAV_IN_CORSO; } }
      public string CuboMagnetico { get { return m_strCuboMagnetico; } set { m_strCuboMagnetico = value ?? ""; OnPropertyChanged("CuboMagnetico"); } }

      public DateTime? DataEntrata
      {
         get { return m_dtDataEntrata; }
         set { m_dtDataEntrata = value; OnPropertyChanged("DataEntrata"); }
      }
      public DateTime? DataPrevistaConsegna
      {
         get { return m_dtDataPrevistaConsegna; }
         set { m_dtDataPrevistaConsegna = value; OnPropertyChanged("DataPrevistaConsegna"); }
      }
      /// <summary>The time of DataEntrata (the time picker): setting it changes only the time, the date stays. A change
      /// of the date raises no change of the time, so pushing the date picker first keeps the time the user typed.</summary>
      public DateTime? OraEntrata
      {
         get { return m_dtDataEntrata; }
         set { if (value.HasValue) DataEntrata = (m_dtDataEntrata ?? value.Value).Date + value.Value.TimeOfDay; }
      }
      /// <summary>The time of DataPrevistaConsegna; setting it changes only the time.</summary>
      public DateTime? OraPrevistaConsegna
      {
         get { return m_dtDataPrevistaConsegna; }
         set { if (value.HasValue) DataPrevistaConsegna = (m_dtDataPrevistaConsegna ?? value.Value).Date + value.Value.TimeOfDay; }
      }

      public int? TipoLavCod { get; set; }
      public int? RepCodCurrent { get; set; }
      /// <summary>Position of the current department in the sequence of the work type.</summary>
      public int? RepOrderNumber { get; set; }
      /// <summary>The current department (shown and sorted by the list), from RepCodCurrent when loaded.</summary>
      public Reparto Reparto { get { return m_Reparto; } set { m_Reparto = value; OnPropertyChanged("Reparto"); } }
      /// <summary>The departments of the job's work type: the choices of the list row.</summary>
      public Reparti RepartiPerTipologiaLav { get { return m_RepartiPerTipologiaLav; } set { m_RepartiPerTipologiaLav = value; OnPropertyChanged("RepartiPerTipologiaLav"); } }
      /// <summary>The departments of the work type after the current one, still to go through.</summary>
      public ICollection RepartiInSequenza { get; set; }

      public Veicolo Veicolo { get { return m_Veicolo; } set { m_Veicolo = value; OnPropertyChanged("Veicolo"); } }
      public Cliente Cliente { get { return m_Cliente; } set { m_Cliente = value; OnPropertyChanged("Cliente"); } }
      public SchedaLavori SchedaLavori { get; set; } = new SchedaLavori();
      public Fotografie Fotografie { get; set; } = new Fotografie();
      public StatiRicevimentoOrdineRicambi StatoOrdineRicambi { get; set; }

      /// <summary>The row colour of the list (scRGB text) and the sort key of its state column.</summary>
      public string CommessaLavStatusColorString
      {
         get { return m_strCommessaLavStatusColorString; }
         set { m_strCommessaLavStatusColorString = value; OnPropertyChanged("CommessaLavStatusColorString"); }
      }

      #region Locks
      public LockInfos LockInfos { get { return m_LockInfos; } }
      /// <summary>True while this user holds the pratica's lock; null before any attempt.</summary>
      public bool? IsLockedPratica { get; set; }
      public bool IsLockedVeicolo { get; set; }
      public bool IsLockedPraticaByAnotherUser { get; set; }
      public bool IsLockedVeicoloByAnotherUser { get; set; }
      /// <summary>Some lock asked for is held by another user (or could not be checked): the job is read-only.</summary>
      public bool IsLockedByAnotherUser { get; set; }
      /// <summary>The last lock attempt got every lock it asked for.</summary>
      public bool IsLockOk { get; set; }

      public void ResetInfoLocksCliente()
      {
         m_LockInfos.Items.RemoveAll(i => i.Tipo == BLL.TipoCliente);
         Cliente.IsLockedByAnotherUser = false;
      }
      #endregion

      /// <summary>A copy with its own vehicle and client, for restoring what the job window changes.</summary>
      public Commessa Clone()
      {
         Commessa c = (Commessa)MemberwiseClone();
         c.PropertyChanged = null;
         c.m_Veicolo = m_Veicolo.Clone();
         c.m_Cliente = m_Cliente.Clone();
         c.m_LockInfos = new LockInfos();
         return c;
      }

      /// <summary>
      /// Ends the job: with bSalvaStato the state becomes APPSTR_LAV_TERMINATE and is saved with the end date
      /// (without it the state was already saved, e.g. by the job window). The job then leaves the list it was
      /// loaded into, which lstCommesse shows. Returns false with the error in sbMsg.
      /// </summary>
      public bool TerminaLavorazioni(object lstCommesse, HandleData handleData, bool bSalvaStato, StringBuilder sbMsg)
      {
         if (bSalvaStato)
         {
            if (!handleData.TerminaCommessa(this, sbMsg))
               return false;
            StatoPratica = Resx.APPSTR_LAV_TERMINATE;
         }
         m_Owner?.Remove(this);
         return true;
      }

      /// <summary>
      /// Moves the job to the department at position iRepOrderNumber of its work type's sequence (the caller then sets
      /// RepCodCurrent and Reparto). The job stays in the list that shows it (lstCommesse), which is not needed here. Returns false with the error in sbMsg.
      /// </summary>
      public bool SpostaInReparto(object lstCommesse, int iRepOrderNumber, StringBuilder sbMsg)
      {
         if (m_HandleData == null)
         {
            sbMsg.Append(Resx.USRMSGTXT_MEM_FAILED);
            return false;
         }
         return m_HandleData.SpostaInReparto(this, iRepOrderNumber, sbMsg);
      }
   }

   /// <summary>A list of jobs, loaded by HandleData.Load in the order given at construction (an ORDER BY of Commesse).</summary>
   public partial class Commesse : ObservableCollection<Commessa>
   {
      public Commesse(string strOrderBy)
      {
         OrderBy = strOrderBy ?? "";
      }

      public string OrderBy { get; private set; }
   }
}
