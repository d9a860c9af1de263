using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace DRAROTEC.Touch.Data
{
   /// <summary>A worker (Operai table of the Oltre database) with his correspondences per terminal and per department.</summary>
   public partial class Operaio2 : INotifyPropertyChanged
   {
      public Operaio2(bool bIsNew)
      {
         IsNew = bIsNew;
      }

      public event PropertyChangedEventHandler PropertyChanged;

      protected void OnPropertyChanged(string strName)
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strName));
      }

      /// <summary>The database that the worker was read from or saved to (DAL.Oltre.Refresh reads him again there).</summary>
      internal HandleDb Db { get; set; }

      public bool IsNew { get; set; }
      public bool IsCancellato { get; set; }

      public int OpeKey { get; set; }
      /// <summary>The worker's badge code (the clock-ins refer to it).</summary>
      public int OpeCod { get; set; }

      private string m_strOpeNome = "";
      public string OpeNome
      {
         get { return m_strOpeNome; }
         set { m_strOpeNome = value ?? ""; OnPropertyChanged("OpeNome"); OnPropertyChanged("ItemDescr"); }
      }

      public string ItemDescr { get { return OpeNome; } }

      public string OpeIndirizzo { get; set; } = "";
      public string OpeCitta { get; set; } = "";
      public string OpeCodFisc { get; set; } = "";
      public DateTime? OpeDataNascita { get; set; }
      public DateTime? OpeDataAssunzione { get; set; }
      public int OpePercOreProd { get; set; }
      public bool OpeIsOperaio { get; set; }
      public bool OpeIsImpiegato { get; set; }
      public string OpePin { get; set; } = "";
      public bool OpeConiugato { get; set; }
      public bool OpeConiugeACarico { get; set; }
      public int OpeNumFigli { get; set; }
      public int OpeNumFigliACarico { get; set; }
      public string OpeTelefono { get; set; } = "";
      public string OpeCellulare { get; set; } = "";

      /// <summary>The worker's main task.</summary>
      public int AttOpeKey { get; set; }
      public string AttOpeDescr { get; set; } = "";

      /// <summary>The photo as stored.</summary>
      public byte[] OpeFotoData { get; set; }

      private object m_ItemImageSource;
      /// <summary>What the photo shows: the stored bytes or the image the window made of them.</summary>
      public object ItemImageSource
      {
         get { return m_ItemImageSource; }
         set { m_ItemImageSource = value; OnPropertyChanged("ItemImageSource"); }
      }

      private bool m_bHaCorrispondenze;
      public bool HaCorrispondenze
      {
         get { return m_bHaCorrispondenze; }
         set { m_bHaCorrispondenze = value; OnPropertyChanged("HaCorrispondenze"); }
      }

      private string m_strOpeStatusColorString = "sc#1, 0.35, 0.35, 0.35";
      /// <summary>The colour of the worker's status (scRGB) in the list of workers.</summary>
      public string OpeStatusColorString
      {
         get { return m_strOpeStatusColorString; }
         set { m_strOpeStatusColorString = value; OnPropertyChanged("OpeStatusColorString"); }
      }

      /// <summary>Set by HandleData.GetDataEntrataSenzaUscita: the worker has clocked in and not out.</summary>
      public bool ExistsEntrataSenzaUscita { get; set; }

      /// <summary>Worker - task rows per terminal (OPERAIO_DALTO_ATTIVITA).</summary>
      public CCorrispondenzaIdList MansioniPerOperaioPerTerminale { get; } = new CCorrispondenzaIdList();
      /// <summary>Worker - job rows per terminal (OPERAIO_LAVORAZIONI).</summary>
      public CCorrispondenzaIdList LavorazioniPerOperaioPerTerminale { get; } = new CCorrispondenzaIdList();
      /// <summary>Worker - task rows per department (MANSIONI_OPERAI_X_REPARTO).</summary>
      public CCorrispondenzaIdList MansioniPerOperaioPerReparto { get; } = new CCorrispondenzaIdList();

      /// <summary>Rewrites the worker's task rows of the terminal from the ticked tasks; bForzaReset leaves none.</summary>
      public void SetMansCorr(string strTermCod, CAttivitaOperaiList listAtt, bool bForzaReset)
      {
         SetCorr(MansioniPerOperaioPerTerminale, CorrAssociazioneTypes.OPERAIO_DALTO_ATTIVITA, strTermCod,
                 bForzaReset ? null : listAtt.Where(att => att != null && att.HaCorrispondenze).Select(att => att.AttOpeKey.ToString()));
      }

      /// <summary>Rewrites the worker's job rows of the terminal from the ticked jobs; bForzaReset leaves none.</summary>
      public void SetLavCorr(string strTermCod, Commesse commesse, bool bForzaReset)
      {
         SetCorr(LavorazioniPerOperaioPerTerminale, CorrAssociazioneTypes.OPERAIO_LAVORAZIONI, strTermCod,
                 bForzaReset ? null : commesse.Where(c => c != null && c.HaCorrispondenze).Select(c => c.SchedaLavori.DocCod));
      }

      /// <summary>
      /// The worker's row of one job on the terminal follows his tick (HaCorrispondenze); bSostituisci drops the row
      /// held before.
      /// </summary>
      public void SetLavCorr(Terminale terminale, string strDocCod, bool bSostituisci)
      {
         string strTermCod = terminale.TermCod.ToString();
         CCorrispondenzaId corr = LavorazioniPerOperaioPerTerminale.FirstOrDefault(c => c.CorrId0 == strTermCod && c.CorrId2 == strDocCod);
         if (corr != null && bSostituisci)
         {
            LavorazioniPerOperaioPerTerminale.Remove(corr);
            corr = null;
         }
         if (corr == null && HaCorrispondenze)
            LavorazioniPerOperaioPerTerminale.Add(new CCorrispondenzaId(CorrAssociazioneTypes.OPERAIO_LAVORAZIONI, strTermCod, OpeKey.ToString(), strDocCod));
      }

      /// <summary>Rewrites the worker's task rows of the department from the ticked tasks; bForzaReset leaves none.</summary>
      public void SetMansPerOpePerRepCorr(string strRepCod, CAttivitaOperaiList listAtt, bool bForzaReset)
      {
         // The list holds one department at a time: rows left from another one (a new department has none) go.
         MansioniPerOperaioPerReparto.Clear();
         SetCorr(MansioniPerOperaioPerReparto, CorrAssociazioneTypes.MANSIONI_OPERAI_X_REPARTO, strRepCod,
                 bForzaReset ? null : listAtt.Where(att => att != null && att.HaCorrispondenze).Select(att => att.AttOpeKey.ToString()));
      }

      private void SetCorr(CCorrispondenzaIdList list, CorrAssociazioneTypes tipo, string strId0, System.Collections.Generic.IEnumerable<string> ids2)
      {
         foreach (CCorrispondenzaId corr in list.Where(c => c.CorrId0 == strId0).ToList())
            list.Remove(corr);
         if (ids2 != null)
            foreach (string strId2 in ids2)
               list.Add(new CCorrispondenzaId(tipo, strId0, OpeKey.ToString(), strId2));
      }

      public override string ToString() { return OpeNome; }
   }

   /// <summary>The workers (HandleData.OperaiList).</summary>
   public partial class Operai : ObservableCollection<Operaio2>
   {
      public Operaio2 GetOperaio(int iOpeCod)
      {
         return this.FirstOrDefault(op => op != null && op.OpeCod == iOpeCod);
      }

      /// <summary>Ticks or unticks every worker; false starts a new job or department, so the workers' link rows of
      /// the last one opened go too.</summary>
      public void SetHaCorrispondenzeStatus(bool bHaCorrispondenze)
      {
         foreach (Operaio2 op in this)
            if (op != null)
            {
               op.HaCorrispondenze = bHaCorrispondenze;
               if (!bHaCorrispondenze)
               {
                  op.LavorazioniPerOperaioPerTerminale.Clear();
                  op.MansioniPerOperaioPerReparto.Clear();
               }
            }
      }

      /// <summary>Ticks the workers that have a row of the job on the terminal.</summary>
      public void SetHaCorrispondenzeStatus(CorrAssociazioneTypes tipo, string strTermCod, string strDocCod)
      {
         foreach (Operaio2 op in this)
            if (op != null)
               op.HaCorrispondenze = op.LavorazioniPerOperaioPerTerminale.Any(c => c.Tipo == tipo && c.CorrId0 == strTermCod && c.CorrId2 == strDocCod);
      }
   }
}
