using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using DRAROTEC.Common.Sys;
using Microsoft.Data.Sqlite;

namespace DRAROTEC.Touch.Data
{
   /// <summary>The terminals and their settings (TouchFlow database: tables Terminali and Behaviors).</summary>
   public partial class HandleData
   {
      internal const string BehaviorsSelect = "SELECT ID, TermCod, Tipo, Descrizione, Abilitato, UIControlValue, TestoDelMessaggio, TestoPredefinitoDelMessaggio FROM Behaviors";
      private const string TerminaliSelect = "SELECT TermCod, DescrizioneTerminale, ModalitaOperativa, SkinName, ConBottoniEntUsc, TimerOperazioniAbilitato, " +
         "DurataMaxInattivitaOperatoreInSecondi, SentPSrvrName, OltreDbConnStr, AssociazioniTermOpeManAbilitate, AssociazioniTermOpeLavAbilitate FROM Terminali";

      /// <summary>The options every page of "Config all TF" finds in UIControlsState, with their default state.</summary>
      private static readonly Dictionary<BehaviorIDs, bool> s_OpzioniDefault = new Dictionary<BehaviorIDs, bool>
      {
         { BehaviorIDs.BH_ADD_VOCI_SCHEDA_LAV, false }, { BehaviorIDs.BH_RILEVA_SHOW_FOTO, false },
         { BehaviorIDs.VIS_STATO_ATTOPE_OPT, true }, { BehaviorIDs.VISUALIZZA_PREZZO_VOCI_PREDEF_SL, false },
         { BehaviorIDs.CompletedEnabled, false }, { BehaviorIDs.Turni24OreEnabled, false }, { BehaviorIDs.Industria40Enabled, false }
      };

      /// <summary>
      /// The options of one terminal (TFWnd): rows of Behaviors under its TermCod, saved and loaded with it. The price
      /// one is the option of PageVisualizzaPrezzoVociPredef, whose row for all terminals holds where a terminal has none.
      /// </summary>
      private static readonly (BehaviorIDs ID, Func<Terminale, bool> Get, Action<Terminale, bool> Set)[] s_OpzioniTerminale =
      {
         (BehaviorIDs.TerminaLavEnabled, t => t.TerminaLavAbilitato, (t, b) => t.TerminaLavAbilitato = b),
         (BehaviorIDs.DurataLavoroEnabled, t => t.DurataLavoroAbilitata, (t, b) => t.DurataLavoroAbilitata = b),
         (BehaviorIDs.VISUALIZZA_PREZZO_VOCI_PREDEF_SL, t => t.VisualizzaPrezziAbilitato, (t, b) => t.VisualizzaPrezziAbilitato = b),
         (BehaviorIDs.SpostaLavEnabled, t => t.SpostaLavAbilitato, (t, b) => t.SpostaLavAbilitato = b)
      };

      public Terminali Terminali { get; private set; } = new Terminali();
      /// <summary>The options for all terminals (the on/off pages).</summary>
      public Behaviors UIControlsState { get; private set; } = new Behaviors();
      /// <summary>The texts of the automatic warnings of the terminals.</summary>
      public Behaviors AvvisiAutomatismi { get; private set; } = new Behaviors();
      /// <summary>The sort orders of the jobs, exactly one enabled.</summary>
      public Behaviors OrdinamentiLav { get; private set; } = new Behaviors();
      /// <summary>The differentiation mode in force; null when none is stored.</summary>
      public Behavior DifferenziazioneCorrente { get; set; }

      partial void PreLoadTerminali(StringBuilder sbMsg)
      {
         LoadTerminali(0, sbMsg);
         LoadUIControlsState(sbMsg);
         LoadDifferenziazioneCorrente();
      }

      #region Load
      /// <summary>Fills Terminali with the terminal iTermCod, or with every terminal when it is 0.</summary>
      public bool LoadTerminali(int iTermCod, StringBuilder sbMsg)
      {
         try
         {
            List<Terminale> list = iTermCod == 0
               ? Db.Query(DbTarget.Touch, TerminaliSelect + " ORDER BY TermCod", ReadTerminale)
               : Db.Query(DbTarget.Touch, TerminaliSelect + " WHERE TermCod = @p0", ReadTerminale, iTermCod);
            LoadOpzioniTerminali(list);
            Terminali.Clear();
            foreach (Terminale t in list)
               Terminali.Add(t);
            return true;
         }
         catch (Exception ex)
         {
            return FailedTerminali(ex, "LoadTerminali", sbMsg);
         }
      }

      public bool LoadDifferenziazioneCorrente()
      {
         Behaviors list = new Behaviors();
         bool bRet = LoadBehaviors(list, BehaviorsSelect + " WHERE Tipo = @p0 AND TermCod = 0", null, (int)BehaviorTypes.Diff);
         DifferenziazioneCorrente = list.Count > 0 ? list[0] : null;
         return bRet;
      }

      /// <summary>
      /// Fills UIControlsState with the options for all terminals (only the given IDs, if any). An option that is not
      /// stored yet is added with its default state, as new, so every page finds its own.
      /// </summary>
      public bool LoadUIControlsState(StringBuilder sbMsg, IEnumerable<BehaviorIDs> onlyIDs = null)
      {
         bool bRet = LoadBehaviors(UIControlsState, BehaviorsSelect + " WHERE Tipo IN (@p0, @p1) AND TermCod = 0 ORDER BY ID", sbMsg,
                                   (int)BehaviorTypes.Interrogazione, (int)BehaviorTypes.OPZIONE);
         List<BehaviorIDs> ids = new List<BehaviorIDs>(onlyIDs ?? s_OpzioniDefault.Keys);
         for (int i = UIControlsState.Count - 1; i >= 0; i--)
            if (!ids.Contains(UIControlsState[i].ID))
               UIControlsState.RemoveAt(i);
         foreach (BehaviorIDs id in ids)
            if (UIControlsState.GetBehavior(id) == null && s_OpzioniDefault.ContainsKey(id))
               UIControlsState.Add(new Behavior
               {
                  IsNew = true,
                  ID = id,
                  Tipo = id == BehaviorIDs.Turni24OreEnabled || id == BehaviorIDs.Industria40Enabled ? BehaviorTypes.Interrogazione : BehaviorTypes.OPZIONE,
                  Descrizione = id.ToString(),
                  Abilitato = s_OpzioniDefault[id]
               });
         return bRet;
      }

      public bool LoadAvvisiAutomatismi(StringBuilder sbMsg)
      {
         return LoadBehaviors(AvvisiAutomatismi, BehaviorsSelect + " WHERE Tipo = @p0 AND TermCod = 0 ORDER BY ID", sbMsg, (int)BehaviorTypes.AvvisoAutomatismo);
      }

      public bool LoadOrdinamentiLav(StringBuilder sbMsg)
      {
         return LoadBehaviors(OrdinamentiLav, BehaviorsSelect + " WHERE Tipo = @p0 AND TermCod = 0 ORDER BY ID", sbMsg, (int)BehaviorTypes.OrdinamentoLav);
      }

      /// <summary>The ORDER BY of the jobs: the enabled sort order (empty when none is).</summary>
      public bool LoadDefaultOrderCommesse(out string strOrderQry)
      {
         strOrderQry = "";
         bool bRet = LoadOrdinamentiLav(null);
         foreach (Behavior b in OrdinamentiLav)
            if (b.Abilitato)
            {
               strOrderQry = b.UIControlValue;
               break;
            }
         return bRet;
      }

      /// <summary>Fills the list with the rows of a query of Behaviors.GetLoadQuery, bound to the values that list keeps.</summary>
      public bool LoadBehaviors(Behaviors list, string strSqlQuery, StringBuilder sbMsg)
      {
         return LoadBehaviors(list, strSqlQuery, sbMsg, list.LoadQueryValues.ToArray());
      }

      private bool LoadBehaviors(Behaviors list, string strSqlQuery, StringBuilder sbMsg, params object[] values)
      {
         try
         {
            List<Behavior> rows = Db.Query(DbTarget.Touch, strSqlQuery, ReadBehavior, values);
            list.Clear();
            foreach (Behavior b in rows)
               list.Add(b);
            return true;
         }
         catch (Exception ex)
         {
            return FailedTerminali(ex, "LoadBehaviors", sbMsg);
         }
      }

      /// <summary>True when some terminal has the analytic associations (worker-task or worker-job) enabled.</summary>
      public bool ExistAlmenoUnTerminaleCheUsaDiffAnalitiche(StringBuilder sbMsg)
      {
         try
         {
            return System.Convert.ToInt64(Db.Scalar(DbTarget.Touch, "SELECT COUNT(*) FROM Terminali WHERE AssociazioniTermOpeManAbilitate = 1 OR AssociazioniTermOpeLavAbilitate = 1")) > 0;
         }
         catch (Exception ex)
         {
            return FailedTerminali(ex, "ExistAlmenoUnTerminaleCheUsaDiffAnalitiche", sbMsg);
         }
      }
      #endregion

      #region Save
      /// <summary>Saves the terminal; a changed TermCod is saved on the row it was read with.</summary>
      public bool Save(Terminale t, StringBuilder sbMsg)
      {
         try
         {
            object[] values = { t.TermCod, t.DescrizioneTerminale, t.ModalitaOperativa, t.SkinName, t.ConBottoniEntUsc, t.TimerOperazioniAbilitato,
                                t.DurataMaxInattivitaOperatoreInSecondi, t.SentPSrvrName, t.OltreDbConnStr.ToString(),
                                t.AssociazioniTermOpeManAbilitate, t.AssociazioniTermOpeLavAbilitate, t.IsNew ? t.TermCod : t.OriginalTermCod };
            int iRows = Db.Exec(DbTarget.Touch, "UPDATE Terminali SET TermCod = @p0, DescrizioneTerminale = @p1, ModalitaOperativa = @p2, SkinName = @p3, " +
               "ConBottoniEntUsc = @p4, TimerOperazioniAbilitato = @p5, DurataMaxInattivitaOperatoreInSecondi = @p6, SentPSrvrName = @p7, " +
               "OltreDbConnStr = @p8, AssociazioniTermOpeManAbilitate = @p9, AssociazioniTermOpeLavAbilitate = @p10 WHERE TermCod = @p11", values);
            if (iRows == 0)
               Db.Exec(DbTarget.Touch, "INSERT INTO Terminali (TermCod, DescrizioneTerminale, ModalitaOperativa, SkinName, ConBottoniEntUsc, " +
                  "TimerOperazioniAbilitato, DurataMaxInattivitaOperatoreInSecondi, SentPSrvrName, OltreDbConnStr, AssociazioniTermOpeManAbilitate, " +
                  "AssociazioniTermOpeLavAbilitate) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)", values);
            SaveOpzioniTerminale(t, t.IsNew ? t.TermCod : t.OriginalTermCod);
            t.IsNew = false;
            t.OriginalTermCod = t.TermCod;
            return true;
         }
         catch (Exception ex)
         {
            return FailedTerminali(ex, "Save(Terminale)", sbMsg);
         }
      }

      /// <summary>Saves the behavior, new or read (a changed ID or TermCod is saved on the row it was read with).</summary>
      public bool Save(Behavior b, StringBuilder sbMsg)
      {
         try
         {
            object[] values = { (int)b.ID, b.TermCod, (int)b.Tipo, b.Descrizione, b.Abilitato, b.UIControlValue, b.TestoDelMessaggio,
                                b.TestoPredefinitoDelMessaggio, (int)(b.IsNew ? b.ID : b.OriginalID), b.IsNew ? b.TermCod : b.OriginalTermCod };
            int iRows = Db.Exec(DbTarget.Touch, "UPDATE Behaviors SET ID = @p0, TermCod = @p1, Tipo = @p2, Descrizione = @p3, Abilitato = @p4, " +
               "UIControlValue = @p5, TestoDelMessaggio = @p6, TestoPredefinitoDelMessaggio = @p7 WHERE ID = @p8 AND TermCod = @p9", values);
            if (iRows == 0)
               Db.Exec(DbTarget.Touch, "INSERT INTO Behaviors (ID, TermCod, Tipo, Descrizione, Abilitato, UIControlValue, TestoDelMessaggio, " +
                  "TestoPredefinitoDelMessaggio) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", values);
            b.IsNew = false;
            b.IsModified = false;
            b.OriginalID = b.ID;
            b.OriginalTermCod = b.TermCod;
            return true;
         }
         catch (Exception ex)
         {
            return FailedTerminali(ex, "Save(Behavior)", sbMsg);
         }
      }

      /// <summary>Saves every behavior of the list; stops at the first failure.</summary>
      public bool Save(Behaviors list, StringBuilder sbMsg)
      {
         foreach (Behavior b in list)
            if (!Save(b, sbMsg))
               return false;
         return true;
      }
      #endregion

      #region Update4AllTF
      public bool UpdateEnableEntUsc4AllTF(bool bEnable, StringBuilder sbMsg) { return UpdateColumn4AllTF("ConBottoniEntUsc", bEnable, sbMsg); }
      public bool UpdateEnableTimerOp4AllTF(bool bEnable, StringBuilder sbMsg) { return UpdateColumn4AllTF("TimerOperazioniAbilitato", bEnable, sbMsg); }
      public bool UpdateDurataTimerOp4AllTF(short shSecondi, StringBuilder sbMsg) { return UpdateColumn4AllTF("DurataMaxInattivitaOperatoreInSecondi", shSecondi, sbMsg); }
      public bool UpdateSkinInUso4AllTF(string strSkin, StringBuilder sbMsg) { return UpdateColumn4AllTF("SkinName", strSkin, sbMsg); }
      public bool UpdateModalitaOperativa4AllTF(string strModalita, StringBuilder sbMsg) { return UpdateColumn4AllTF("ModalitaOperativa", strModalita, sbMsg); }
      public bool UpdateSentPSrvrName4AllTF(string strHost, StringBuilder sbMsg) { return UpdateColumn4AllTF("SentPSrvrName", strHost, sbMsg); }

      /// <summary>Every terminal works on the Oltre database dbName from now on.</summary>
      public bool UpdateDatabaseInUso4AllTF(string dbName, StringBuilder sbMsg)
      {
         if (!LoadTerminali(0, sbMsg))
            return false;
         foreach (Terminale t in Terminali)
         {
            t.OltreDbConnStr.InitialCatalog = dbName;
            if (!Save(t, sbMsg))
               return false;
         }
         return true;
      }

      /// <summary>Saves the sort orders of the jobs as OrdinamentiLav holds them (the enabled one is in force).</summary>
      public bool UpdateOrderLav4AllTF(StringBuilder sbMsg) { return Save(OrdinamentiLav, sbMsg); }

      public bool UpdateEnableAddVociSchedaLav4AllTF(bool bEnable, StringBuilder sbMsg) { return UpdateOpzione4AllTF(BehaviorIDs.BH_ADD_VOCI_SCHEDA_LAV, bEnable, sbMsg); }
      public bool UpdateEnableVisFoto4AllTF(bool bEnable, StringBuilder sbMsg) { return UpdateOpzione4AllTF(BehaviorIDs.BH_RILEVA_SHOW_FOTO, bEnable, sbMsg); }
      public bool UpdateEnableVisStatoAttOpe4AllTF(bool bEnable, StringBuilder sbMsg) { return UpdateOpzione4AllTF(BehaviorIDs.VIS_STATO_ATTOPE_OPT, bEnable, sbMsg); }
      public bool UpdateEnableCompletedVoceSchedaLav4AllTF(bool bEnable, StringBuilder sbMsg) { return UpdateOpzione4AllTF(BehaviorIDs.CompletedEnabled, bEnable, sbMsg); }
      public bool UpdateEnablePrezzoVocePredefSchedaLav4AllTF(bool bEnable, StringBuilder sbMsg) { return UpdateOpzione4AllTF(BehaviorIDs.VISUALIZZA_PREZZO_VOCI_PREDEF_SL, bEnable, sbMsg); }
      public bool UpdateEnableTurni24Ore(bool bEnable, StringBuilder sbMsg) { return UpdateOpzione4AllTF(BehaviorIDs.Turni24OreEnabled, bEnable, sbMsg); }
      public bool UpdateEnableIndustria40(bool bEnable, StringBuilder sbMsg) { return UpdateOpzione4AllTF(BehaviorIDs.Industria40Enabled, bEnable, sbMsg); }

      /// <summary>
      /// Regenerates the terminals that use the analytic differentiation (worker-task or worker-job associations
      /// enabled): with DoGenerateXML each gets again, in DiffAnaliticheXml, the XML of its analytic settings and
      /// associations, which the terminal reads at start. The others lose theirs.
      /// </summary>
      public bool UpdateDiffAnalitiche4AllTF(bool DoGenerateXML, StringBuilder sbError)
      {
         if (!LoadTerminali(0, sbError))
            return false;
         try
         {
            foreach (Terminale t in Terminali)
            {
               bool bAnalitico = t.AssociazioniTermOpeManAbilitate || t.AssociazioniTermOpeLavAbilitate;
               string strXml = bAnalitico && DoGenerateXML ? GetDiffAnaliticheXml(t).ToString(SaveOptions.DisableFormatting) : null;
               if (bAnalitico && !DoGenerateXML)
                  continue;
               Db.Exec(DbTarget.Touch, "UPDATE Terminali SET DiffAnaliticheXml = @p0 WHERE TermCod = @p1", strXml, t.TermCod);
            }
            return true;
         }
         catch (Exception ex)
         {
            return FailedTerminali(ex, "UpdateDiffAnalitiche4AllTF", sbError);
         }
      }

      #endregion

      #region Private
      /// <summary>
      /// The analytic settings of a terminal: its switches and, for each one enabled, its worker-task (Mansione) or
      /// worker-job (Lavorazione) associations (table CorrispondenzeId).
      /// </summary>
      private XElement GetDiffAnaliticheXml(Terminale t)
      {
         XElement xml = new XElement("DiffAnalitiche",
            new XAttribute("TermCod", t.TermCod),
            new XAttribute("Mansioni", t.AssociazioniTermOpeManAbilitate),
            new XAttribute("Lavorazioni", t.AssociazioniTermOpeLavAbilitate));
         foreach (CCorrispondenzaId corr in Db.Query(DbTarget.Touch, "SELECT Tipo, Id1, Id2 FROM CorrispondenzeId WHERE Id0 = @p0 AND Tipo IN (@p1, @p2) ORDER BY Tipo, Id1, Id2",
                     rdr => new CCorrispondenzaId((CorrAssociazioneTypes)rdr.GetInt32(0), t.TermCod.ToString(), rdr.GetString(1), rdr.GetString(2)),
                     t.TermCod.ToString(), (int)CorrAssociazioneTypes.OPERAIO_DALTO_ATTIVITA, (int)CorrAssociazioneTypes.OPERAIO_LAVORAZIONI))
         {
            if (corr.Tipo == CorrAssociazioneTypes.OPERAIO_DALTO_ATTIVITA && t.AssociazioniTermOpeManAbilitate)
               xml.Add(new XElement("Mansione", new XAttribute("OpeKey", corr.CorrId1), new XAttribute("AttOpeKey", corr.CorrId2)));
            if (corr.Tipo == CorrAssociazioneTypes.OPERAIO_LAVORAZIONI && t.AssociazioniTermOpeLavAbilitate)
               xml.Add(new XElement("Lavorazione", new XAttribute("OpeKey", corr.CorrId1), new XAttribute("DocCod", corr.CorrId2)));
         }
         return xml;
      }

      private bool UpdateColumn4AllTF(string strColumn, object value, StringBuilder sbMsg)
      {
         try
         {
            // strColumn is one of the constant names above, never a text of the user.
            Db.Exec(DbTarget.Touch, "UPDATE Terminali SET " + strColumn + " = @p0", value);
         }
         catch (Exception ex)
         {
            return FailedTerminali(ex, "Update " + strColumn, sbMsg);
         }
         return LoadTerminali(0, sbMsg);
      }

      private bool UpdateOpzione4AllTF(BehaviorIDs id, bool bEnable, StringBuilder sbMsg)
      {
         Behavior b = UIControlsState.GetBehavior(id);
         if (b == null)
         {
            if (!LoadUIControlsState(sbMsg))
               return false;
            b = UIControlsState.GetBehavior(id);
         }
         b.Abilitato = bEnable;
         if (!Save(b, sbMsg))
            return false;
         try
         {
            // The terminals that hold the option as their own (TFWnd) take the choice too.
            Db.Exec(DbTarget.Touch, "UPDATE Behaviors SET Abilitato = @p0 WHERE ID = @p1 AND TermCod <> 0", bEnable, (int)id);
            return true;
         }
         catch (Exception ex)
         {
            return FailedTerminali(ex, "UpdateOpzione4AllTF", sbMsg);
         }
      }

      /// <summary>Sets the options of the terminals from their rows, over the rows for all terminals (TermCod 0).</summary>
      private void LoadOpzioniTerminali(List<Terminale> list)
      {
         foreach (Behavior b in Db.Query(DbTarget.Touch, BehaviorsSelect + " WHERE ID IN (@p0, @p1, @p2, @p3) ORDER BY TermCod <> 0", ReadBehavior,
                                         Array.ConvertAll(s_OpzioniTerminale, o => (object)(int)o.ID)))
            foreach (Terminale t in list)
               if (b.TermCod == 0 || b.TermCod == t.TermCod)
                  Array.Find(s_OpzioniTerminale, o => o.ID == b.ID).Set(t, b.Abilitato);
      }

      /// <summary>Writes the options of the terminal as its rows, moved from iOldTermCod; TermCod 0 is the row for all terminals.</summary>
      private void SaveOpzioniTerminale(Terminale t, int iOldTermCod)
      {
         if (t.TermCod == 0)
            return;
         using (SqliteConnection conn = Db.Open(DbTarget.Touch))
         using (SqliteTransaction tx = conn.BeginTransaction())
         {
            foreach (var o in s_OpzioniTerminale)
            {
               HandleDb.Exec(tx, "DELETE FROM Behaviors WHERE ID = @p0 AND TermCod IN (@p1, @p2) AND TermCod <> 0", (int)o.ID, t.TermCod, iOldTermCod);
               HandleDb.Exec(tx, "INSERT INTO Behaviors (ID, TermCod, Tipo, Descrizione, Abilitato) VALUES (@p0, @p1, @p2, @p3, @p4)",
                             (int)o.ID, t.TermCod, (int)BehaviorTypes.OPZIONE, o.ID.ToString(), o.Get(t));
            }
            tx.Commit();
         }
      }

      private static Terminale ReadTerminale(SqliteDataReader rdr)
      {
         Terminale t = new Terminale(false)
         {
            TermCod = rdr.GetInt32(0),
            DescrizioneTerminale = rdr.GetString(1),
            ModalitaOperativa = rdr.GetString(2),
            SkinName = rdr.GetString(3),
            ConBottoniEntUsc = rdr.GetBoolean(4),
            TimerOperazioniAbilitato = rdr.GetBoolean(5),
            DurataMaxInattivitaOperatoreInSecondi = rdr.GetInt16(6),
            SentPSrvrName = rdr.GetString(7),
            OltreDbConnStr = new ConnStringBuilder(rdr.GetString(8)),
            AssociazioniTermOpeManAbilitate = rdr.GetBoolean(9),
            AssociazioniTermOpeLavAbilitate = rdr.GetBoolean(10)
         };
         t.OriginalTermCod = t.TermCod;
         return t;
      }

      private static Behavior ReadBehavior(SqliteDataReader rdr)
      {
         Behavior b = new Behavior
         {
            ID = (BehaviorIDs)rdr.GetInt32(0),
            TermCod = rdr.GetInt32(1),
            Tipo = (BehaviorTypes)rdr.GetInt32(2),
            Descrizione = rdr.GetString(3),
            Abilitato = rdr.GetBoolean(4),
            UIControlValue = rdr.GetString(5),
            TestoDelMessaggio = rdr.GetString(6),
            TestoPredefinitoDelMessaggio = rdr.GetString(7)
         };
         b.IsModified = false;
         b.OriginalID = b.ID;
         b.OriginalTermCod = b.TermCod;
         return b;
      }

      private static bool FailedTerminali(Exception ex, string strSource, StringBuilder sbMsg)
      {
         ExceptionsLogManager.WriteLog(ex, strSource);
         if (sbMsg != null)
            sbMsg.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED).AppendLine().Append(ex.Message);
         return false;
      }
      #endregion
   }
}
