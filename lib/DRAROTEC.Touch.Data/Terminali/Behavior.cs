using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;

namespace DRAROTEC.Touch.Data
{
   /// <summary>Kinds of Behavior (column Tipo of the table Behaviors).</summary>
   public enum BehaviorTypes
   {
      StatoControlliUtente = 1,
      Interrogazione = 2,
      OPZIONE = 3,
      Diff = 4,
      AvvisoAutomatismo = 5,
      OrdinamentoLav = 6
   }

   /// <summary>What a Behavior sets (column ID of the table Behaviors).</summary>
   public enum BehaviorIDs
   {
      ControlloUtente_MainWindowState = 1,
      ControlloUtente_MainWindowStyle = 2,
      BH_ADD_VOCI_SCHEDA_LAV = 10,
      BH_RILEVA_SHOW_FOTO = 11,
      VIS_STATO_ATTOPE_OPT = 12,
      VISUALIZZA_PREZZO_VOCI_PREDEF_SL = 13,
      CompletedEnabled = 14,
      Turni24OreEnabled = 15,
      Industria40Enabled = 16,
      // Options of one terminal (TFWnd), under its TermCod only.
      TerminaLavEnabled = 17,
      DurataLavoroEnabled = 18,
      SpostaLavEnabled = 19,
      DifferenziazioneAttiva = 20,
      DifferenziazioneAnaliticaAttiva = 21,
      DifferenziazioneNonAttiva = 22,
      // Differenziazione per reparto attiva / non attiva, as PageReparti names them.
      MultiReparto = DifferenziazioneAttiva,
      MonoReparto = DifferenziazioneNonAttiva
   }

   /// <summary>A setting of the terminals: a row of the table Behaviors of the TouchFlow database (TermCod 0 = all terminals).</summary>
   public partial class Behavior : INotifyPropertyChanged
   {
      private bool m_Abilitato;
      private string m_TestoDelMessaggio = "";

      public event PropertyChangedEventHandler PropertyChanged;

      protected void OnPropertyChanged(string strPropName)
      {
         if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(strPropName));
      }

      public BehaviorIDs ID { get; set; }
      public BehaviorTypes Tipo { get; set; }
      public string Descrizione { get; set; } = "";
      public string UIControlValue { get; set; } = "";
      public int TermCod { get; set; }
      public bool IsNew { get; set; }
      public bool IsModified { get; set; }
      /// <summary>The key the row was read or last saved with: a changed ID or TermCod is saved on that row.</summary>
      internal BehaviorIDs OriginalID { get; set; }
      internal int OriginalTermCod { get; set; }

      public bool Abilitato
      {
         get { return m_Abilitato; }
         set { m_Abilitato = value; OnPropertyChanged("Abilitato"); }
      }

      public string TestoDelMessaggio
      {
         get { return m_TestoDelMessaggio; }
         set
         {
            if (m_TestoDelMessaggio != value)
               IsModified = true;
            m_TestoDelMessaggio = value ?? "";
            OnPropertyChanged("TestoDelMessaggio");
         }
      }

      public string TestoPredefinitoDelMessaggio { get; set; } = "";

      public bool IsMainWindowState { get { return ID == BehaviorIDs.ControlloUtente_MainWindowState; } }
      public bool IsMainWindowStyle { get { return ID == BehaviorIDs.ControlloUtente_MainWindowStyle; } }
      public bool IsDiffPerReparto { get { return ID == BehaviorIDs.DifferenziazioneAttiva; } }
      public bool IsDiffAnalitica { get { return ID == BehaviorIDs.DifferenziazioneAnaliticaAttiva; } }
      public bool IsDiffDisabilitata { get { return ID == BehaviorIDs.DifferenziazioneNonAttiva; } }

      public override string ToString() { return Descrizione; }
   }

   public partial class Behaviors : ObservableCollection<Behavior>
   {
      /// <summary>The values of the last query of GetLoadQuery, bound to its @p0, @p1, ... by HandleData.LoadBehaviors.</summary>
      internal List<object> LoadQueryValues { get; } = new List<object>();

      /// <summary>The first behavior with this ID, or null.</summary>
      public Behavior GetBehavior(BehaviorIDs id)
      {
         foreach (Behavior b in this)
            if (b.ID == id)
               return b;
         return null;
      }

      /// <summary>
      /// The query of the behaviors of a kind (only the enabled ones if bSoloAbilitati) with the given IDs, for a
      /// terminal. The text names its values as @p0, @p1, ...; they stay with this list for HandleData.LoadBehaviors.
      /// </summary>
      public StringBuilder GetLoadQuery(BehaviorTypes tipo, bool bSoloAbilitati, List<BehaviorIDs> ids, int iTermCod)
      {
         LoadQueryValues.Clear();
         LoadQueryValues.Add((int)tipo);
         LoadQueryValues.Add(iTermCod);
         StringBuilder sbSql = new StringBuilder(HandleData.BehaviorsSelect).Append(" WHERE Tipo = @p0 AND TermCod = @p1");
         if (bSoloAbilitati)
            sbSql.Append(" AND Abilitato = 1");
         if (ids != null && ids.Count > 0)
         {
            sbSql.Append(" AND ID IN (");
            for (int i = 0; i < ids.Count; i++)
            {
               sbSql.Append(i > 0 ? ", " : "").Append("@p").Append(LoadQueryValues.Count);
               LoadQueryValues.Add((int)ids[i]);
            }
            sbSql.Append(")");
         }
         return sbSql.Append(" ORDER BY ID");
      }
   }
}
