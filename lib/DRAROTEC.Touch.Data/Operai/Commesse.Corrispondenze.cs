using System.Collections.Generic;
using System.Linq;

namespace DRAROTEC.Touch.Data
{
   public partial class Commessa
   {
      private bool m_bHaCorrispondenze;
      /// <summary>The job is ticked for the worker shown (worker - job correspondence).</summary>
      public bool HaCorrispondenze
      {
         get { return m_bHaCorrispondenze; }
         set { m_bHaCorrispondenze = value; OnPropertyChanged("HaCorrispondenze"); }
      }
   }

   public partial class Commesse
   {
      /// <summary>Ticks the jobs that the worker has (LavorazioniPerOperaioPerTerminale as loaded); null unticks all.</summary>
      public void SetHaCorrispondenzeStatus(Operaio2 op)
      {
         SetHaCorrispondenzeStatus(op, null);
      }

      /// <summary>Ticks the jobs that the worker has on the terminal (any terminal when null).</summary>
      public void SetHaCorrispondenzeStatus(Operaio2 op, Terminale terminale)
      {
         string strTermCod = terminale?.TermCod.ToString();
         foreach (Commessa c in this)
            if (c != null)
               c.HaCorrispondenze = op != null && op.LavorazioniPerOperaioPerTerminale.Any(corr => (strTermCod == null || corr.CorrId0 == strTermCod) &&
                                                                                                 corr.CorrId2 == c.SchedaLavori.DocCod);
      }
   }

   public partial class HandleData
   {
      /// <summary>The jobs, those ticked (HaCorrispondenze) first.</summary>
      public List<Commessa> GetCommesseDaLavOrderedByCorrStatus(Commesse commesse)
      {
         return commesse.Where(c => c != null).OrderByDescending(c => c.HaCorrispondenze).ToList();
      }
   }
}
