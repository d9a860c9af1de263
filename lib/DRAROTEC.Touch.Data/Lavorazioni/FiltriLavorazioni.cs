using System;

namespace DRAROTEC.Touch.Data
{
   /// <summary>
   /// The filters of the job list (PopUpFiltriPratiche), used by HandleData.Load when it is asked to apply them:
   /// entry dates (when IsEnabledDataEntrataFilter), part of the plate, the state (empty = any state).
   /// </summary>
   public partial class FiltriLavorazioni
   {
      public FiltriLavorazioni()
      {
         Reset();
      }

      public bool IsEnabledDataEntrataFilter { get; set; }
      public DateTime? DataEntrataDal { get; set; }
      public DateTime? DataEntrataAl { get; set; }
      public string Targa { get; set; }
      public string StatoPratica { get; set; }

      /// <summary>The filters of a new session: the jobs in progress.</summary>
      public void Reset()
      {
         IsEnabledDataEntrataFilter = false;
         DataEntrataDal = null;
         DataEntrataAl = null;
         Targa = "";
         StatoPratica = DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_LAV_IN_CORSO;
      }
   }
}
