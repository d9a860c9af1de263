/*
 * Exercises the terminal configuration calls on a TestDb: per-terminal edits as TFWnd saves them,
 * options set on every terminal at once, the job order, warning texts, and the differentiation
 * mode. AddTerminali registers terminals 1 and 2. Only the first gets an Oltre connection string,
 * and it can have worker-task associations enabled. Each test reloads with LoadTerminali or the
 * matching Load call after writing, so the assertions check what the database holds. Settings
 * meant for every terminal are checked on each loaded terminal with Assert.All.
 */
using System.Text;
using DRAROTEC.Touch.Data;

namespace DRAROTEC.Touch.Data.Tests
{
   /// <summary>The terminal configuration jobs (Config TF / Config all TF), through the calls of their screens.</summary>
   public class TerminaliTests
   {
      /// <summary>Two terminals as the terminals themselves register in the TouchFlow database.</summary>
      private static void AddTerminali(TestDb t, bool bAnalitico1 = false)
      {
         StringBuilder sb = new StringBuilder();
         // Terminal 1's AssociazioniTermOpeManAbilitate flag is what makes it the analytic
         // terminal in the last test.
         Assert.True(t.HandleData.Save(new Terminale(true) { TermCod = 1, DescrizioneTerminale = "TF 1", AssociazioniTermOpeManAbilitate = bAnalitico1,
                                                             OltreDbConnStr = new ConnStringBuilder("Data Source=srv;Initial Catalog=Oltre1") }, sb), sb.ToString());
         Assert.True(t.HandleData.Save(new Terminale(true) { TermCod = 2, DescrizioneTerminale = "TF 2" }, sb), sb.ToString());
      }

      [Fact]
      public void EnumTF_TFWnd_SavesTerminaleAndWindowSettings()
      {
         using var t = new TestDb();
         AddTerminali(t);
         StringBuilder sb = new StringBuilder();
         // PageEnumTF
         Assert.True(t.HandleData.LoadTerminali(0, sb), sb.ToString());
         Assert.Equal(2, t.HandleData.Terminali.Count);
         // The catalog name is read back from the stored connection string.
         Assert.Equal("Oltre1", t.HandleData.Terminali[0].OltreDbConnStr.InitialCatalog);
         Terminale term = t.HandleData.Terminali[0];
         // TFWnd: no window settings stored yet, then new ones with the edited code
         Behaviors ui = new Behaviors();
         var ids = new List<BehaviorIDs> { BehaviorIDs.ControlloUtente_MainWindowState, BehaviorIDs.ControlloUtente_MainWindowStyle };
         // Window settings are looked up by terminal code 1 and the two IDs; none exist yet.
         Assert.True(t.HandleData.LoadBehaviors(ui, ui.GetLoadQuery(BehaviorTypes.StatoControlliUtente, false, ids, term.TermCod).ToString(), null));
         Assert.Empty(ui);
         // The code changes before saving, so the row has to move under code 7.
         term.TermCod = 7;
         term.DescrizioneTerminale = "Banco";
         term.SkinName = "Rozo";
         term.AssociazioniTermOpeLavAbilitate = true;
         ui.Add(new Behavior { ID = BehaviorIDs.ControlloUtente_MainWindowState, Tipo = BehaviorTypes.StatoControlliUtente, UIControlValue = "Maximized", TermCod = 7, IsNew = true });
         ui.Add(new Behavior { ID = BehaviorIDs.ControlloUtente_MainWindowStyle, Tipo = BehaviorTypes.StatoControlliUtente, UIControlValue = "None", TermCod = 7, IsNew = true });
         // Both the window settings and the terminal are saved with code 7.
         Assert.True(t.HandleData.Save(ui, sb) && t.HandleData.Save(term, sb), sb.ToString());
         // Opened again: the row under its new code, the settings updated in place
         Assert.True(t.HandleData.LoadTerminali(0, sb));
         // Code 1 no longer appears; only codes 2 and 7 remain.
         Assert.Equal(new[] { 2, 7 }, t.HandleData.Terminali.Select(x => x.TermCod).OrderBy(x => x));
         Terminale saved = t.HandleData.Terminali.Single(x => x.TermCod == 7);
         Assert.True(saved.DescrizioneTerminale == "Banco" && saved.SkinName == "Rozo" && saved.AssociazioniTermOpeLavAbilitate);
         Behaviors ui2 = new Behaviors();
         Assert.True(t.HandleData.LoadBehaviors(ui2, ui2.GetLoadQuery(BehaviorTypes.StatoControlliUtente, false, ids, 7).ToString(), null));
         // Only the window state changes. Saving again updates the stored rows instead of adding
         // to them, as the two values read back show.
         ui2.GetBehavior(BehaviorIDs.ControlloUtente_MainWindowState).UIControlValue = "Normal";
         Assert.True(t.HandleData.Save(ui2, sb), sb.ToString());
         Assert.True(t.HandleData.LoadBehaviors(ui, ui.GetLoadQuery(BehaviorTypes.StatoControlliUtente, false, ids, 7).ToString(), null));
         // The values come back in the order of the IDs list.
         Assert.Equal(new[] { "Normal", "None" }, ui.Select(b => b.UIControlValue));
      }

      [Fact]
      public void EnumTF_TFWnd_TerminalOptionsComeBackWithTheTerminal()
      {
         using var t = new TestDb();
         AddTerminali(t);
         StringBuilder sb = new StringBuilder();
         // Prices shown on all terminals; TFWnd ticks the other three on terminal 1, clears its price and gives it code 7
         Assert.True(t.HandleData.UpdateEnablePrezzoVocePredefSchedaLav4AllTF(true, sb) && t.HandleData.LoadTerminali(0, sb), sb.ToString());
         Terminale term = t.HandleData.Terminali[0];
         term.TermCod = 7;
         term.TerminaLavAbilitato = term.DurataLavoroAbilitata = term.SpostaLavAbilitato = true;
         term.VisualizzaPrezziAbilitato = false;
         Assert.True(t.HandleData.Save(term, sb), sb.ToString());
         // PageEnumTF
         Assert.True(t.HandleData.LoadTerminali(0, sb), sb.ToString());
         Terminale saved = t.HandleData.Terminali.Single(x => x.TermCod == 7), other = t.HandleData.Terminali.Single(x => x.TermCod == 2);
         Assert.True(saved.TerminaLavAbilitato && saved.DurataLavoroAbilitata && saved.SpostaLavAbilitato && !saved.VisualizzaPrezziAbilitato);
         // Terminal 2 keeps its defaults apart from the price, which the call for all terminals
         // switched on.
         Assert.True(!other.TerminaLavAbilitato && !other.DurataLavoroAbilitata && !other.SpostaLavAbilitato && other.VisualizzaPrezziAbilitato);
         // The page for all terminals reaches terminal 7's own price too
         Assert.True(t.HandleData.UpdateEnablePrezzoVocePredefSchedaLav4AllTF(true, sb) && t.HandleData.LoadTerminali(0, sb), sb.ToString());
         // Terminal 7 had its price cleared, and it is switched on again here.
         Assert.All(t.HandleData.Terminali, x => Assert.True(x.VisualizzaPrezziAbilitato));
      }

      [Fact]
      public void ConfigAllTF_TerminalSettings_ReachEveryTerminal()
      {
         using var t = new TestDb();
         AddTerminali(t);
         StringBuilder sb = new StringBuilder();
         Assert.True(t.HandleData.UpdateSkinInUso4AllTF("Basic", sb), sb.ToString());
         Assert.True(t.HandleData.UpdateEnableEntUsc4AllTF(true, sb), sb.ToString());
         Assert.True(t.HandleData.UpdateEnableTimerOp4AllTF(true, sb), sb.ToString());
         Assert.True(t.HandleData.UpdateDurataTimerOp4AllTF(90, sb), sb.ToString());
         Assert.True(t.HandleData.UpdateModalitaOperativa4AllTF("Esterna", sb), sb.ToString());
         Assert.True(t.HandleData.UpdateSentPSrvrName4AllTF("licsrv", sb), sb.ToString());
         // Only the catalog changes; the server part of each connection string is kept.
         Assert.True(t.HandleData.UpdateDatabaseInUso4AllTF("Oltre2", sb), sb.ToString());
         Assert.True(t.HandleData.LoadTerminali(0, sb));
         Assert.All(t.HandleData.Terminali, x => Assert.True(x.SkinName == "Basic" && x.ConBottoniEntUsc && x.TimerOperazioniAbilitato
            && x.DurataMaxInattivitaOperatoreInSecondi == 90 && x.ModalitaOperativa == "Esterna" && x.SentinelProtectionServerHostName == "licsrv"
            && x.OltreDbConnStr.InitialCatalog == "Oltre2"));
         // Terminal 1 keeps the server name "srv" from its original string.
         Assert.Equal("srv", t.HandleData.Terminali[0].OltreDbConnStr.DataSource);
      }

      [Fact]
      public void ConfigAllTF_Options_EveryPageFindsItsOwnAndKeepsTheChoice()
      {
         using var t = new TestDb();
         StringBuilder sb = new StringBuilder();
         // Pairs each option ID with the method that sets that option on every terminal.
         var updates = new Dictionary<BehaviorIDs, Func<bool, StringBuilder, bool>>
         {
            { BehaviorIDs.BH_ADD_VOCI_SCHEDA_LAV, t.HandleData.UpdateEnableAddVociSchedaLav4AllTF },
            { BehaviorIDs.BH_RILEVA_SHOW_FOTO, t.HandleData.UpdateEnableVisFoto4AllTF },
            { BehaviorIDs.VIS_STATO_ATTOPE_OPT, t.HandleData.UpdateEnableVisStatoAttOpe4AllTF },
            { BehaviorIDs.VISUALIZZA_PREZZO_VOCI_PREDEF_SL, t.HandleData.UpdateEnablePrezzoVocePredefSchedaLav4AllTF },
            { BehaviorIDs.CompletedEnabled, t.HandleData.UpdateEnableCompletedVoceSchedaLav4AllTF },
            { BehaviorIDs.Turni24OreEnabled, t.HandleData.UpdateEnableTurni24Ore },
            { BehaviorIDs.Industria40Enabled, t.HandleData.UpdateEnableIndustria40 }
         };
         foreach (var u in updates)
         {
            // Each page: load, read the current state, confirm the other one; the next visit shows it.
            Assert.True(t.HandleData.LoadUIControlsState(sb, null), sb.ToString());
            // The test flips whatever state is stored, so it holds for either default.
            bool bOld = t.HandleData.UIControlsState.GetBehavior(u.Key).Abilitato;
            Assert.True(u.Value(!bOld, sb), sb.ToString());
            // The second reload passes no handler argument.
            Assert.True(t.HandleData.LoadUIControlsState(sb));
            Assert.Equal(!bOld, t.HandleData.UIControlsState.GetBehavior(u.Key).Abilitato);
         }
      }

      [Fact]
      public void OrderBy_EnabledOrderIsTheJobsOrder()
      {
         using var t = new TestDb();
         StringBuilder sb = new StringBuilder();
         Assert.True(t.HandleData.LoadOrdinamentiLav(sb), sb.ToString());
         // Exactly one of the stored orders starts enabled.
         Assert.Single(t.HandleData.OrdinamentiLav, b => b.Abilitato);
         // The last order is chosen and all the others are disabled.
         Behavior scelto = t.HandleData.OrdinamentiLav.Last();
         foreach (Behavior b in t.HandleData.OrdinamentiLav)
            b.Abilitato = false;
         scelto.Abilitato = true;
         Assert.True(t.HandleData.UpdateOrderLav4AllTF(sb), sb.ToString());
         // The default job order is the chosen entry's UIControlValue.
         t.HandleData.LoadDefaultOrderCommesse(out string strOrder);
         Assert.Equal(scelto.UIControlValue, strOrder);
         // After the update, exactly one order is enabled again.
         Assert.Single(t.HandleData.OrdinamentiLav, b => b.Abilitato);
      }

      [Fact]
      public void SetOptions_ChangedWarningTextIsSavedAndCanGoBackToDefault()
      {
         using var t = new TestDb();
         StringBuilder sb = new StringBuilder();
         Assert.True(t.HandleData.LoadAvvisiAutomatismi(sb), sb.ToString());
         // The first warning is edited and its default text remembered.
         Behavior avviso = t.HandleData.AvvisiAutomatismi[0];
         string strDefault = avviso.TestoPredefinitoDelMessaggio;
         avviso.TestoDelMessaggio = "Testo nuovo";
         // Setting the text marks the warning as modified.
         Assert.True(avviso.IsModified);
         Assert.True(t.HandleData.Save(avviso, sb), sb.ToString());
         Assert.True(t.HandleData.LoadAvvisiAutomatismi(sb));
         Assert.Equal("Testo nuovo", t.HandleData.AvvisiAutomatismi[0].TestoDelMessaggio);
         // The default text is kept apart from the changed text.
         Assert.Equal(strDefault, t.HandleData.AvvisiAutomatismi[0].TestoPredefinitoDelMessaggio);
      }

      [Fact]
      public void Differenziazioni_AnalyticModeRegeneratesTheAnalyticTerminals()
      {
         using var t = new TestDb();
         AddTerminali(t, bAnalitico1: true);
         StringBuilder sb = new StringBuilder();
         // A new database starts with no differentiation; a terminal is analytic
         Assert.True(t.HandleData.LoadDifferenziazioneCorrente());
         Assert.True(t.HandleData.DifferenziazioneCorrente.IsDiffDisabilitata);
         // Terminal 1's flag counts as at least one analytic terminal.
         Assert.True(t.HandleData.ExistAlmenoUnTerminaleCheUsaDiffAnalitiche(sb));
         // Worker 5 has task 9 and job 40 on terminal 1 (worker-task associations enabled there), job 41 on terminal 2
         Assert.True(t.HandleData.Save(new CCorrispondenzaIdList { new CCorrispondenzaId(CorrAssociazioneTypes.OPERAIO_DALTO_ATTIVITA, "1", "5", "9"),
            new CCorrispondenzaId(CorrAssociazioneTypes.OPERAIO_LAVORAZIONI, "1", "5", "40"), new CCorrispondenzaId(CorrAssociazioneTypes.OPERAIO_LAVORAZIONI, "2", "5", "41") }, sb), sb.ToString());
         // Analytic chosen
         t.HandleData.DifferenziazioneCorrente.ID = BehaviorIDs.DifferenziazioneAnaliticaAttiva;
         t.HandleData.DifferenziazioneCorrente.IsModified = true;
         Assert.True(t.HandleData.Save(t.HandleData.DifferenziazioneCorrente, sb), sb.ToString());
         // The XML is built only for terminal 1. It holds task 9 for worker 5 with Mansioni true
         // and Lavorazioni false, and the job rows 40 and 41 are left out.
         Assert.True(t.HandleData.UpdateDiffAnalitiche4AllTF(DoGenerateXML: true, sbError: sb), sb.ToString());
         Assert.Equal("<DiffAnalitiche TermCod=\"1\" Mansioni=\"true\" Lavorazioni=\"false\"><Mansione OpeKey=\"5\" AttOpeKey=\"9\" /></DiffAnalitiche>",
                      (string)t.HandleDb.Scalar(DbTarget.Touch, "SELECT DiffAnaliticheXml FROM Terminali WHERE TermCod = 1"));
         // Terminal 2 gets no XML and the column stays null.
         Assert.Null(t.HandleDb.Scalar(DbTarget.Touch, "SELECT DiffAnaliticheXml FROM Terminali WHERE TermCod = 2"));
         t.HandleData.LoadDifferenziazioneCorrente();
         Assert.True(t.HandleData.DifferenziazioneCorrente.IsDiffAnalitica);
         // Per department, then PageReparti after the last department: MultiReparto becomes MonoReparto (disabled)
         t.HandleData.DifferenziazioneCorrente.ID = BehaviorIDs.DifferenziazioneAttiva;
         Assert.True(t.HandleData.Save(t.HandleData.DifferenziazioneCorrente, sb));
         t.HandleData.LoadDifferenziazioneCorrente();
         // Saving DifferenziazioneAttiva reads back as MultiReparto.
         Assert.Equal(BehaviorIDs.MultiReparto, t.HandleData.DifferenziazioneCorrente.ID);
         t.HandleData.DifferenziazioneCorrente.ID = BehaviorIDs.MonoReparto;
         Assert.True(t.HandleData.Save(t.HandleData.DifferenziazioneCorrente, sb));
         t.HandleData.LoadDifferenziazioneCorrente();
         // MonoReparto reads back as differentiation disabled.
         Assert.True(t.HandleData.DifferenziazioneCorrente.IsDiffDisabilitata);
      }
   }
}
