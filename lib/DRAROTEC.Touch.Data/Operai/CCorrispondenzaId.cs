using System.Collections.ObjectModel;
using DRAROTEC.Touch.Data.Utility;

namespace DRAROTEC.Touch.Data
{
   /// <summary>
   /// Kinds of correspondence (rows of CorrispondenzeId in the TouchFlow database). Names that stand for the same
   /// association share one value.
   /// </summary>
   public enum CorrAssociazioneTypes
   {
      /// <summary>Department - terminal: Id0 = RepCod, Id1 = TermCod.</summary>
      REPARTI_TERMINALI = 1,

      /// <summary>Worker - task on a terminal: Id0 = TermCod, Id1 = OpeKey, Id2 = AttOpeKey.</summary>
      OPERAIO_DALTO_ATTIVITA = 2,
      AssociazioneOperaioMansione = 2,

      /// <summary>Worker - job on a terminal: Id0 = TermCod, Id1 = OpeKey, Id2 = DocCod.</summary>
      OPERAIO_LAVORAZIONI = 3,
      OPERAIO_DALTO_LAVORAZIONI = 3,
      TerminaleOperaioLavoroEffettivo = 3,
      TerminaleIndentificativoLavoro = 3,
      OperaioTerminaleLavoro = 3,

      /// <summary>Worker - task in a department: Id0 = RepCod, Id1 = OpeKey, Id2 = AttOpeKey.</summary>
      OP_MANSIONI_X_REPARTO = 4,
      MANSIONI_OPERAI_X_REPARTO = 4,

      /// <summary>The worker on a terminal: no rows of its own, it stands for his task and job rows of the terminal together.</summary>
      AssociazioneOperaioTerm = 5,
      AssociazioneOperaioMansioneTerm = 5
   }

   /// <summary>Which rows a command of DataUtility.GetCorrIdSqlCmd deletes.</summary>
   public enum CorrIdSqlCmdTypes
   {
      /// <summary>The rows of a child (Id1), e.g. of a worker.</summary>
      BY_CHILD_ID,
      /// <summary>Every row of a parent (Id0), e.g. of a department.</summary>
      DELETE_ALL_ID0,
      /// <summary>Every row of a terminal (Id0).</summary>
      PurgeByID,
      /// <summary>Every row of a job (Id2) on any terminal.</summary>
      AssociazioniTerminaleLavoro
   }

   /// <summary>One correspondence row: its kind and up to three ids (as text).</summary>
   public partial class CCorrispondenzaId
   {
      public CCorrispondenzaId(CorrAssociazioneTypes tipo, string strId0, string strId1, string strId2)
      {
         Tipo = tipo;
         CorrId0 = strId0 ?? "";
         CorrId1 = strId1 ?? "";
         CorrId2 = strId2 ?? "";
      }

      public CorrAssociazioneTypes Tipo { get; private set; }
      public string CorrId0 { get; set; }
      public string CorrId1 { get; set; }
      public string CorrId2 { get; set; }

      /// <summary>The command that deletes every row of this kind with this Id0.</summary>
      public string GetDeleteAllId1PerId0Cmd()
      {
         return DataUtility.GetCorrIdSqlCmd(CorrIdSqlCmdTypes.DELETE_ALL_ID0, Tipo, CorrId0);
      }
   }

   public partial class CCorrispondenzaIdList : Collection<CCorrispondenzaId>
   {
   }
}
