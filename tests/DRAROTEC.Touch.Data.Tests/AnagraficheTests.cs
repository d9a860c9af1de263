/*
 * Tests HandleData's save, reload, edit and delete paths for Reparto, TipologiaLav, RisorsaI40
 * with its SensoreI40 rows, and UnitaDiMisura, each test on its own fresh TestDb. A test saves
 * through HandleData and updates the in-memory lists the way the windows do, then calls Restart
 * for a second HandleData that proves the rows reached the databases. Deletes are checked twice:
 * refused while a Commesse row or a sensor still refers to the item, and allowed once it does not.
 * One StringBuilder per test collects error text from every call and serves as the assertion
 * message. It is cleared before calls whose text must not carry an earlier refusal.
 */
using System.Text;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Data.Utility;
using Resx = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.Data.Tests
{
   /// <summary>RepartoWnd/PageReparti, TipologiaLavWnd/PageTipologieLav, RisorsaI40Wnd/SensoreI40Wnd/PageRisorseI40, UnitaDiMisuraWnd/PageUnitaDiMisure.</summary>
   public class AnagraficheTests
   {
      /// <summary>A job (a row of Commesse) in a department, of a work type, in a state.</summary>
      private static void AddPratica(TestDb t, int iNumero, int? iRepCod, int? iTipoLavCod, string strStato)
      {
         // The values bind by position: @p0 is the number, @p1 the state, @p2 the type and @p3 the
         // department. Callers pass null for the one a test does not need. Number 1 and number 2
         // in the same test give two distinct rows.
         t.HandleDb.Exec(DbTarget.Oltre, "INSERT INTO Commesse (DocAnno, DocNumero, StatoPratica, TipoLavCod, RepCodCurrent) VALUES (2024, @p0, @p1, @p2, @p3);",
                         iNumero, strStato, iTipoLavCod, iRepCod);
      }

      /// <summary>The lists of a fresh start on the same databases (HandleData.PreLoadData).</summary>
      private static HandleData Restart(TestDb t)
      {
         // A new HandleData on the same HandleDb holds none of the objects the test built. Its
         // lists therefore show only what PreLoadData reads back from storage.
         var hd = new HandleData(t.HandleDb);
         hd.PreLoadData(false, new StringBuilder());
         return hd;
      }

      [Fact]
      public void RepartoSavedEditedAndDeletedUnlessJobsAreInIt()
      {
         using var t = new TestDb();
         var sb = new StringBuilder();
         var hd = t.HandleData;

         // RepartoWnd (new): Save, then Reparti.Add and ResetDefault.
         var verniciatura = new Reparto(true) { Descrizione = "Verniciatura", IsDefault = true };
         Assert.True(hd.Save(verniciatura, sb), sb.ToString());
         hd.Reparti.Add(verniciatura);
         var lattoneria = new Reparto(true) { Descrizione = "Lattoneria", IsDefault = true };
         Assert.True(hd.Save(lattoneria, sb), sb.ToString());
         hd.Reparti.Add(lattoneria);
         hd.Reparti.ResetDefault(lattoneria.RepCod);
         Assert.NotEqual(verniciatura.RepCod, lattoneria.RepCod);
         Assert.False(verniciatura.IsDefault);

         // PageReparti reloads; RepartoWnd (edit) saves the changed description.
         Assert.True(hd.LoadReparti(sb, true), sb.ToString());
         // The expected order is alphabetical by description, not the order in which the
         // departments were added.
         Assert.Equal(new[] { "Lattoneria", "Verniciatura" }, hd.Reparti.Select(r => r.Descrizione));
         Assert.Equal(lattoneria.RepCod, hd.Reparti.Single(r => r.IsDefault).RepCod);
         Reparto rep = hd.Reparti.Single(r => r.RepCod == verniciatura.RepCod);
         rep.Descrizione = "Verniciatura 2";
         Assert.True(hd.Save(rep, sb), sb.ToString());
         // Reading the edited description through Restart shows the save reached the database, not
         // just the object in hd.Reparti.
         Assert.Equal("Verniciatura 2", Restart(t).Reparti.Single(r => r.RepCod == rep.RepCod).Descrizione);

         // PageReparti's delete: refused while a job is in the department.
         AddPratica(t, 1, rep.RepCod, null, Resx.APPSTR_LAV_IN_CORSO);
         Assert.False(hd.CanDeleteReparto(rep, sb));
         Assert.Contains("Verniciatura 2", sb.ToString());

         // RepartoWnd's terminal links (REPARTI_TERMINALI) go with the department.
         sb.Clear();
         Reparto other = hd.Reparti.Single(r => r.RepCod == lattoneria.RepCod);
         // The department's code, as a string, is the link's first id, so the link belongs to this
         // department.
         other.TerminaliPerReparto.Add(new CCorrispondenzaId(CorrAssociazioneTypes.REPARTI_TERMINALI, other.RepCod.ToString(), "1", ""));
         Assert.True(hd.Save(other.TerminaliPerReparto, sb), sb.ToString());
         Assert.True(hd.CanDeleteReparto(other, sb), sb.ToString());
         // DeleteReparto does not touch hd.Reparti, so the item is removed from the list
         // separately, as PageReparti would do.
         Assert.True(hd.DeleteReparto(other, sb), sb.ToString());
         hd.Reparti.Remove(other);
         Assert.Equal(new[] { rep.RepCod }, Restart(t).Reparti.Select(r => r.RepCod));
         // Reloading the links of the deleted department succeeds but yields none. This shows the
         // REPARTI_TERMINALI rows were deleted with it.
         Assert.True(hd.LoadCorrispondenze(other.TerminaliPerReparto, CorrAssociazioneTypes.REPARTI_TERMINALI, other.RepCod.ToString(), "", "", sb));
         Assert.Empty(other.TerminaliPerReparto);
      }

      /// <summary>RepartoWnd: department A opened with Rossi's task, then a new one where Rossi is ticked but never selected.</summary>
      [Fact]
      public void NewRepartoTakesNoWorkerTaskOfTheLastOneOpened()
      {
         using var t = new TestDb();
         var sb = new StringBuilder();
         var hd = t.HandleData;
         var a = new Reparto(true) { Descrizione = "A" };
         var rossi = new Operaio2(true) { OpeNome = "Rossi" };
         Assert.True(hd.Save(a, sb) && hd.Save(rossi, sb) && hd.LoadOperai(LoadTypes.ALL, "", false, sb), sb.ToString());
         var righe = new CCorrispondenzaIdList { new CCorrispondenzaId(CorrAssociazioneTypes.MANSIONI_OPERAI_X_REPARTO, a.RepCod.ToString(), rossi.OpeKey.ToString(), "1") };
         Assert.True(hd.Save(righe, sb), sb.ToString());
         // After this load, hd.OperaiList holds Rossi with A's task row in
         // MansioniPerOperaioPerReparto.
         Assert.True(hd.LoadCorrispondenzeOperai(CorrAssociazioneTypes.OP_MANSIONI_X_REPARTO, a.RepCod.ToString(), sb), sb.ToString());

         // Clearing every worker's flag and then ticking Rossi again mirrors the window opening a
         // new department. Rossi's rows from A are still held in memory.
         hd.OperaiList.SetHaCorrispondenzeStatus(false);
         // Assert.Single both checks that exactly one worker is loaded and returns him.
         Operaio2 op = Assert.Single(hd.OperaiList);
         op.HaCorrispondenze = true;
         var b = new Reparto(true) { Descrizione = "B" };
         Assert.True(hd.Save(b, sb), sb.ToString());
         // The rows loaded for A are re-pointed to B, then B's rows are deleted and the collection
         // is saved, as the window does on save.
         foreach (CCorrispondenzaId corr in op.MansioniPerOperaioPerReparto)
            corr.CorrId0 = b.RepCod.ToString();
         Assert.True(hd.DeleteCorrId(DataUtility.GetCorrIdSqlCmd(CorrIdSqlCmdTypes.DELETE_ALL_ID0, CorrAssociazioneTypes.MANSIONI_OPERAI_X_REPARTO, b.RepCod.ToString(), "", ""), sb));
         Assert.True(hd.Save(op.MansioniPerOperaioPerReparto, sb), sb.ToString());

         // group_concat joins every Id0 with commas. If A's row and a new B row were both stored,
         // the result would be A's code, a comma and B's code. Equality with A's code alone means
         // exactly one row is stored, A's, and none was written for B.
         Assert.Equal(a.RepCod.ToString(), t.HandleDb.Scalar(DbTarget.Touch, "SELECT group_concat(Id0) FROM CorrispondenzeId"));
      }

      [Fact]
      public void TipologiaLavKeepsItsDepartmentsInOrderAndOneDefault()
      {
         using var t = new TestDb();
         var sb = new StringBuilder();
         var hd = t.HandleData;
         // The indexes are 0 for Smontaggio, 1 for Lattoneria and 2 for Verniciatura.
         var reparti = new[] { "Smontaggio", "Lattoneria", "Verniciatura" }.Select(d => new Reparto(true) { Descrizione = d }).ToList();
         foreach (Reparto r in reparti)
            Assert.True(hd.Save(r, sb), sb.ToString());

         // TipologiaLavWnd (new): the type with its departments, then TipologieLav.Add/ResetDefault.
         var carrozzeria = new TipologiaLav(true) { Descrizione = "Carrozzeria", IsDefault = true };
         // Verniciatura is added before Smontaggio, the reverse of alphabetical order. The reload
         // below must keep this order.
         carrozzeria.RepartiPerTipologiaLav.Add(reparti[2]);
         carrozzeria.RepartiPerTipologiaLav.Add(reparti[0]);
         Assert.True(hd.Save(carrozzeria, sb), sb.ToString());
         hd.TipologieLav.Add(carrozzeria);
         var meccanica = new TipologiaLav(true) { Descrizione = "Meccanica", IsDefault = true };
         meccanica.RepartiPerTipologiaLav.Add(reparti[1]);
         Assert.True(hd.Save(meccanica, sb), sb.ToString());
         hd.TipologieLav.Add(meccanica);
         hd.TipologieLav.ResetDefault(meccanica.TipoLavCod);
         // DefaultItem must be the very instance that ResetDefault marked, not an equal copy.
         Assert.Same(meccanica, hd.TipologieLav.DefaultItem);

         // At start each type comes with its departments in order; only one type is default.
         HandleData hd2 = Restart(t);
         Assert.Equal(meccanica.TipoLavCod, hd2.TipologieLav.Single(x => x.IsDefault).TipoLavCod);
         TipologiaLav tipo = hd2.TipologieLav.Single(x => x.TipoLavCod == carrozzeria.TipoLavCod);
         Assert.Equal(new[] { "Verniciatura", "Smontaggio" }, tipo.RepartiPerTipologiaLav.Select(r => r.Descrizione));
         // The stored positions start at 1 and follow the order in which the departments were
         // added.
         Assert.Equal(new[] { 1, 2 }, tipo.RepartiPerTipologiaLav.Select(r => r.RepOrderNumber4GivenTipologiaLav));

         // TipologiaLavWnd (edit): a department removed, the name changed, made default again.
         Assert.False(hd2.ExistPraticaStatoLavInCorsoPerTipologiaLav(tipo, sb));
         Assert.True(hd2.LoadRepartiPerTipologia(tipo, sb), sb.ToString());
         // Index 0 is Verniciatura, so only Smontaggio remains.
         tipo.RepartiPerTipologiaLav.RemoveAt(0);
         tipo.Descrizione = "Carrozzeria leggera";
         tipo.IsDefault = true;
         Assert.True(hd2.Save(tipo, sb), sb.ToString());
         HandleData hd3 = Restart(t);
         // Single over IsDefault shows that saving Carrozzeria leggera as default took the flag
         // away from Meccanica, which Restart had loaded as default.
         TipologiaLav reloaded = hd3.TipologieLav.Single(x => x.IsDefault);
         Assert.Equal("Carrozzeria leggera", reloaded.Descrizione);
         Assert.Equal(new[] { "Smontaggio" }, reloaded.RepartiPerTipologiaLav.Select(r => r.Descrizione));

         // PageTipologieLav's delete: refused while a job of the type is in progress, not for a finished one.
         AddPratica(t, 1, null, meccanica.TipoLavCod, Resx.APPSTR_LAV_TERMINATE);
         Assert.True(hd3.CanDeleteTipologiaLav(meccanica, sb), sb.ToString());
         AddPratica(t, 2, null, meccanica.TipoLavCod, Resx.APPSTR_LAV_IN_CORSO);
         Assert.True(hd3.ExistPraticaStatoLavInCorsoPerTipologiaLav(meccanica, sb));
         Assert.False(hd3.CanDeleteTipologiaLav(meccanica, sb));
         Assert.Contains("Meccanica", sb.ToString());

         // Clearing drops the refusal text so it cannot appear in the messages of the calls that
         // follow.
         sb.Clear();
         Assert.True(hd3.CanDeleteTipologiaLav(reloaded, sb), sb.ToString());
         Assert.True(hd3.DeleteTipologiaLav(reloaded, sb), sb.ToString());
         Assert.Equal(new[] { "Meccanica" }, Restart(t).TipologieLav.Select(x => x.Descrizione));
      }

      [Fact]
      public void RisorsaI40IsSavedWithItsSensors()
      {
         using var t = new TestDb();
         var sb = new StringBuilder();
         var hd = t.HandleData;
         var pezzi = new UnitaDiMisura(true) { Descrizione = "Pezzi", Abbreviazione = "pz" };
         var ore = new UnitaDiMisura(true) { Descrizione = "Ore", Abbreviazione = "h" };
         Assert.True(hd.Save(pezzi, sb) && hd.Save(ore, sb), sb.ToString());

         // RisorsaI40Wnd (new): sensors added through SensoreI40Wnd, then Save and RisorseI40.Add.
         var ris = new RisorsaI40(true) { Descrizione = "Forno", IdEsterno = 7, Token = "abc", Stato = StatiRisorsaI40.NonAttiva };
         // Sensors are loaded before any are added, as RisorsaI40Wnd does. The load must succeed
         // for a resource that is not yet saved.
         Assert.True(hd.LoadSensoriPerRisorsaI40(ris, sb), sb.ToString());
         ris.SensoriPerRisorsaI40.Add(new SensoreI40(true) { Descrizione = "Temperatura", IdEsterno = "T1", UmCod = ore.UmCod });
         ris.SensoriPerRisorsaI40.Add(new SensoreI40(true) { Descrizione = "Cicli", IdEsterno = "C1", UmCod = pezzi.UmCod });
         Assert.True(hd.Save(ris, sb), sb.ToString());
         hd.RisorseI40.Add(ris);

         // PageRisorseI40 at start, then RisorsaI40Wnd (edit) loading the sensors.
         RisorsaI40 loaded = Restart(t).RisorseI40.Single();
         Assert.Equal(("Forno", 7, "abc", StatiRisorsaI40.NonAttiva), (loaded.Descrizione, loaded.IdEsterno, loaded.Token, loaded.Stato));
         // This is true here because the saved resource has sensors; after the delete it turns
         // false.
         Assert.True(hd.ExistsSubRisorseIndustria40(loaded, sb));
         Assert.True(hd.LoadSensoriPerRisorsaI40(loaded, sb), sb.ToString());
         Assert.Equal(new[] { ("Temperatura", "T1", ore.UmCod), ("Cicli", "C1", pezzi.UmCod) },
                      loaded.SensoriPerRisorsaI40.Select(s => (s.Descrizione, s.IdEsterno, s.UmCod ?? 0)));

         // One sensor removed, one changed, one added; saving the resource saves them all.
         loaded.SensoriPerRisorsaI40.RemoveAt(0);
         loaded.SensoriPerRisorsaI40[0].UmCod = ore.UmCod;
         loaded.SensoriPerRisorsaI40.Add(new SensoreI40(true) { Descrizione = "Pressione", IdEsterno = "P1", UmCod = pezzi.UmCod });
         loaded.Stato = StatiRisorsaI40.Attiva;
         Assert.True(hd.Save(loaded, sb), sb.ToString());
         // The info is read back into ris, the object saved first, not into loaded. Edits made
         // through loaded show up in ris only by way of the database.
         Assert.True(hd.LoadRisorsaI40Info(ris, sb), sb.ToString());
         Assert.Equal(StatiRisorsaI40.Attiva, ris.Stato);
         Assert.Equal(new[] { ("Cicli", ore.UmCod), ("Pressione", pezzi.UmCod) }, ris.SensoriPerRisorsaI40.Select(s => (s.Descrizione, s.UmCod ?? 0)));

         // PageRisorseI40's delete takes the sensors with it; a click on the row then finds it gone.
         Assert.True(DAL.Oltre.Refresh(loaded, sb, "Risorsa"), sb.ToString());
         Assert.True(hd.CanDeleteRisorsaI40(ris, sb) && hd.DeleteRisorsaI40(ris, sb), sb.ToString());
         Assert.False(DAL.Oltre.Refresh(loaded, sb, "Risorsa"));
         Assert.Contains("Forno", sb.ToString());
         Assert.Empty(Restart(t).RisorseI40);
         Assert.False(hd.ExistsSubRisorseIndustria40(ris, sb));
         // Once the resource is deleted, both its sensor check and its info load fail.
         Assert.False(hd.LoadRisorsaI40Info(ris, sb));
      }

      [Fact]
      public void UnitaDiMisuraSavedEditedAndDeletedUnlessASensorUsesIt()
      {
         using var t = new TestDb();
         var sb = new StringBuilder();
         var hd = t.HandleData;

         // UnitaDiMisuraWnd (new, then edit).
         var um = new UnitaDiMisura(true) { Descrizione = "Litri", Abbreviazione = "l", PrezzoUnitario = 2.5m };
         Assert.True(hd.Save(um, sb), sb.ToString());
         hd.UnitaDiMisure.Add(um);
         um.Descrizione = "Litro";
         um.PrezzoUnitario = 3.25m;
         Assert.True(hd.Save(um, sb), sb.ToString());
         Assert.True(hd.LoadUnitaDiMisure(sb), sb.ToString());
         UnitaDiMisura loaded = hd.UnitaDiMisure.Single();
         Assert.Equal(("Litro", "l", 3.25m), (loaded.Descrizione, loaded.Abbreviazione, loaded.PrezzoUnitario));

         // PageUnitaDiMisure's delete: refused while a sensor uses the unit.
         var ris = new RisorsaI40(true) { Descrizione = "Serbatoio" };
         ris.SensoriPerRisorsaI40.Add(new SensoreI40(true) { Descrizione = "Livello", IdEsterno = "L1", UmCod = loaded.UmCod });
         // The resource is saved but never added to hd.RisorseI40; its sensor row alone is what
         // blocks the unit's delete.
         Assert.True(hd.Save(ris, sb), sb.ToString());
         Assert.False(hd.CanDeleteUnitaDiMisura(loaded, sb));
         Assert.Contains("Litro", sb.ToString());

         sb.Clear();
         // Saving the resource with an empty sensor list deletes its stored sensors, as in the
         // test above. That removes the last reference to the unit.
         ris.SensoriPerRisorsaI40.Clear();
         Assert.True(hd.Save(ris, sb), sb.ToString());
         Assert.True(hd.CanDeleteUnitaDiMisura(loaded, sb), sb.ToString());
         Assert.True(hd.DeleteUnitaDiMisura(loaded, sb), sb.ToString());
         Assert.Empty(Restart(t).UnitaDiMisure);
      }
   }
}
