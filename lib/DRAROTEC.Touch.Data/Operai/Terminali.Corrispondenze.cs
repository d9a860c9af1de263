using System.Linq;

namespace DRAROTEC.Touch.Data
{
   /// <summary>The ticks (HaCorrispondenze) of the terminals from the correspondences held in memory.</summary>
   public partial class Terminali
   {
      /// <summary>Ticks the terminals where the worker has task or job rows.</summary>
      public void SetHaCorrispondenzeStatus(Operaio2 op)
      {
         foreach (Terminale t in this)
         {
            string strTermCod = t.TermCod.ToString();
            t.HaCorrispondenze = op.MansioniPerOperaioPerTerminale.Concat(op.LavorazioniPerOperaioPerTerminale).Any(c => c.CorrId0 == strTermCod);
         }
      }

      /// <summary>Ticks the terminals of the department.</summary>
      public void SetHaCorrispondenzeStatus(Reparto reparto)
      {
         foreach (Terminale t in this)
            t.HaCorrispondenze = reparto.TerminaliPerReparto.Any(c => c.CorrId1 == t.TermCod.ToString());
      }

      /// <summary>Ticks the terminals where one of the workers has a row of the job.</summary>
      public void SetHaCorrispondenzeStatus(Operai operai, string strDocCod)
      {
         foreach (Terminale t in this)
         {
            string strTermCod = t.TermCod.ToString();
            t.HaCorrispondenze = operai.Any(op => op != null && op.LavorazioniPerOperaioPerTerminale.Any(c => c.CorrId0 == strTermCod && c.CorrId2 == strDocCod));
         }
      }
   }
}
