/*
 * Tests clock-in pairs in the OreBadge table against fresh temporary databases. Each test seeds
 * rows with raw SQL through AddPair, then reads them back through
 * HandleData.LoadOreBadgeDaAssegnare via Load, which sets the kind filter first. The filter object
 * in HandleData.FiltriTimbrature keeps its settings between Load calls within a test. The tests
 * cover filtering, saving with rollback, archiving into presence and company hours, the export to
 * a separate Selesta database, and the lookups used for workers and jobs.
 */
using System.Text;
using DRAROTEC.Touch.Data;
using Microsoft.Data.Sqlite;

namespace DRAROTEC.Touch.Data.Tests
{
   /// <summary>PageTimbrature (CRUD_TIMBRATURE), MainWnd's EXPORT_TO_SELESTA and the clock-in rules of PageOperai/PageLavorazioni.</summary>
   public class TimbratureTests
   {
      /// <summary>
      /// Evaluated once; every time is an offset from midnight today, so Oggi.AddHours(8) is 08:00
      /// today.
      /// </summary>
      private static readonly DateTime Oggi = DateTime.Today;

      /// <summary>A clock-in pair as the terminals write it (OreBadge).</summary>
      private static void AddPair(TestDb t, int iOpeCod, int iTipo, DateTime? inizio, DateTime? fine, int iStato = (int)StatoTimbratura.DaAssegnare,
                                  CausaleTimbratura causale = CausaleTimbratura.Nessuna, int iDocNumero = 0)
      {
         // Times are written as "yyyy-MM-dd HH:mm:ss" text, and a null Fine stays NULL, which
         // makes an open pair. DocAnno is 2024 only when a job number is given, otherwise 0.
         t.HandleDb.Exec(DbTarget.Oltre, "INSERT INTO OreBadge (OpeCod, TipoOre, Causale, Inizio, Fine, Stato, DocAnno, DocNumero) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                         iOpeCod, iTipo, (int)causale, inizio?.ToString("yyyy-MM-dd HH:mm:ss"), fine?.ToString("yyyy-MM-dd HH:mm:ss"), iStato,
                         iDocNumero == 0 ? 0 : 2024, iDocNumero);
      }

      /// <summary>
      /// Load returns the list object that HandleData holds, so later edits to it are what
      /// SaveOreBadge sees. The row count it reports must equal that list's count.
      /// </summary>
      private static OreBadge Load(TestDb t, int iKind)
      {
         var sb = new StringBuilder();
         t.HandleData.FiltriTimbrature.FilterBySelectedIndex = iKind;
         Assert.True(t.HandleData.LoadOreBadgeDaAssegnare(true, out int iRows, sb), sb.ToString());
         Assert.Equal(t.HandleData.OreBadgeDaAssegnare.Count, iRows);
         return t.HandleData.OreBadgeDaAssegnare;
      }

      [Fact]
      public void PairsLoadedByKindAndFilters()
      {
         using var t = new TestDb();
         t.HandleDb.Exec(DbTarget.Oltre, "INSERT INTO Veicoli (VeiCod, Targa, Descrizione) VALUES (1, 'AB123CD', 'Fiat Panda')");
         t.HandleDb.Exec(DbTarget.Oltre, "INSERT INTO Commesse (DocAnno, DocNumero, VeiCod) VALUES (2024, 7, 1)");
         AddPair(t, 1, 0, Oggi.AddHours(8), Oggi.AddHours(12));
         // Midnight on the first of the previous month; in January, AddMonths(-1) gives 1 December
         // of the year before.
         DateTime meseScorso = new DateTime(Oggi.Year, Oggi.Month, 1).AddMonths(-1);
         AddPair(t, 1, 0, meseScorso.AddHours(8), meseScorso.AddHours(12));
         // This pair is Chiusa, so kind 0 loads only the two open-state pairs seeded at the lines
         // above.
         AddPair(t, 2, 0, Oggi.AddHours(8), Oggi.AddHours(9), iStato: (int)StatoTimbratura.Chiusa);
         // Job 2024/7 belongs to vehicle 1, so this pair is reached by the plate and description
         // filters.
         AddPair(t, 1, 1, Oggi.AddHours(9), Oggi.AddHours(10), iDocNumero: 7);
         AddPair(t, 2, 1, Oggi.AddHours(9), null);
         AddPair(t, 3, 2, Oggi.AddHours(14), Oggi.AddHours(16));

         // The kind only (closed pairs are never loaded).
         Assert.Equal(2, Load(t, 0).Count);
         Assert.Equal(2, Load(t, 1).Count);
         Assert.Single(Load(t, 2));

         // The popup: date switch with a preset, vehicle and plate.
         var f = t.HandleData.FiltriTimbrature;
         f.SetPeriodoDataInizio(PeriodiDataInizio.OGGI);
         // The preset alone filters nothing until IsFiltroDataInizio is switched on.
         Assert.Equal(2, Load(t, 0).Count);          // the switch is off
         f.IsFiltroDataInizio = true;
         Assert.Equal(Oggi.AddHours(8), Assert.Single(Load(t, 0)).Inizio);
         f.SetPeriodoDataInizio(PeriodiDataInizio.LAST_MESE);
         // LAST_MESE keeps only the pair seeded on the first of last month.
         Assert.Equal(meseScorso.AddHours(8), Assert.Single(Load(t, 0)).Inizio);
         // Clears the date filter, so only the plate counts below.
         f.ResetFiltri();
         // The lower-case fragment "ab123" still matches "AB123CD"; the kind-1 pair without a job
         // is left out.
         f.Targa = "ab123";
         Assert.Equal(7, Assert.Single(Load(t, 1)).DocNumero);
         f.Targa = "";
         f.VeiDescr = "Golf";
         // A description matching no vehicle leaves nothing, including the pair without a job.
         Assert.Empty(Load(t, 1));
      }

      [Fact]
      public void EditedAddedAndDeletedPairsSavedAndReloaded()
      {
         using var t = new TestDb();
         var sb = new StringBuilder();
         AddPair(t, 1, 0, Oggi.AddHours(8), null);
         AddPair(t, 2, 0, Oggi.AddHours(8), Oggi.AddHours(17));
         var list = Load(t, 0);

         // A cell edit (EditCommitted), an insertion row copying the selected pair, a Delete on the grid.
         OraBadge edited = list.Single(o => o.OpeCod == 1);
         // The flag is set by hand, as the grid's EditCommitted does.
         edited.Fine = Oggi.AddHours(12);
         edited.IsModified = true;
         var added = new OraBadge();
         // The new pair takes the selected pair's fields, OpeCod 1 included, before getting its
         // own 13:00–17:00 times.
         edited.CopyToNew(added);
         added.Inizio = Oggi.AddHours(13);
         added.Fine = Oggi.AddHours(17);
         list.Add(added);
         // Deletion is only a flag here; the row is removed by SaveOreBadge.
         list.Single(o => o.OpeCod == 2).IsDeleted = true;

         Assert.True(t.HandleData.SaveOreBadge(out bool bNeedUpdate, sb), sb.ToString());
         Assert.True(bNeedUpdate);
         list = Load(t, 0);
         Assert.Equal(2, list.Count);
         Assert.All(list, o => Assert.Equal(1, o.OpeCod));
         // Durata is Fine minus Inizio: 08:00–12:00 and 13:00–17:00 both give 4 hours.
         Assert.Equal(new[] { TimeSpan.FromHours(4), TimeSpan.FromHours(4) }, list.Select(o => o.Durata));

         // A save that the database refuses halfway (here at the second new pair) is undone as a whole: the edits stay
         // pending, and the next OK saves both pairs.
         list.Add(new OraBadge { OpeCod = 3, Inizio = Oggi.AddHours(8) });
         list.Add(new OraBadge { OpeCod = 4, Inizio = Oggi.AddHours(8) });
         // The trigger aborts the insert of OpeCod 4 after OpeCod 3 has gone in.
         t.HandleDb.Exec(DbTarget.Oltre, "CREATE TRIGGER Rifiuta BEFORE INSERT ON OreBadge WHEN NEW.OpeCod = 4 BEGIN SELECT RAISE(ABORT, 'rifiutata'); END");
         Assert.False(t.HandleData.SaveOreBadge(out _, sb));
         t.HandleDb.Exec(DbTarget.Oltre, "DROP TRIGGER Rifiuta");
         Assert.True(t.HandleData.SaveOreBadge(out _, sb), sb.ToString());
         // OpeCod 3 appears once, so the first insert of the failed save was rolled back and both
         // new pairs stayed pending.
         Assert.Equal(new[] { 1, 1, 3, 4 }, Load(t, 0).Select(o => o.OpeCod).OrderBy(i => i));
      }

      [Fact]
      public void CompletePairsArchivedIntoPresenceAndCompanyHours()
      {
         using var t = new TestDb();
         var sb = new StringBuilder();
         AddPair(t, 5, 0, Oggi.AddHours(8).AddMinutes(5), Oggi.AddHours(12).AddMinutes(30));
         AddPair(t, 5, 2, Oggi.AddHours(14), Oggi.AddHours(16).AddMinutes(45));

         // As XCEED_DG_CELL_CONTEXT_MENU_ARCHIVIA_SEL_CMD_Click builds the records of the selected pairs, then DoSave.
         OraBadge pre = Assert.Single(Load(t, 0));
         // Both times are present and in order: 08:05–12:30.
         Assert.True(pre.HasTimbratureCompilateECoerenti);
         // The presence record splits the times into hour and minute fields by hand: 8:05 becomes
         // 8 and 5.
         var listPre = new List<OraPresenza> { new OraPresenza { DataTimbrature = pre.Inizio, OraEntrata = 8, MinEntrata = 5, OraUscita = 12, MinUscita = 30, OpeKey = 50, IsNew = true } };
         pre.IsModified = true;
         pre.Stato = StatoTimbratura.Chiusa;
         // A null list is accepted as nothing to save, so the three saves can run in the same
         // order for either kind.
         Assert.True(t.HandleData.SaveOreBadge(out _, sb) && t.HandleData.SaveOrePre(listPre, sb) && t.HandleData.SaveOreAzi(null, sb), sb.ToString());

         OraBadge azi = Assert.Single(Load(t, 2));
         // 14:00 to 16:45 gives a Durata of 2:45, stored as Ore 2 and Minuti 45.
         var listAzi = new List<OraAzienda> { new OraAzienda { DataTimbrature = azi.Inizio, Ore = (byte)azi.Durata.Hours, Minuti = (byte)azi.Durata.Minutes, OpeKey = 50, IsNew = true } };
         azi.IsModified = true;
         azi.Stato = StatoTimbratura.Chiusa;
         Assert.True(t.HandleData.SaveOreBadge(out _, sb) && t.HandleData.SaveOrePre(null, sb) && t.HandleData.SaveOreAzi(listAzi, sb), sb.ToString());

         // Closed pairs are never loaded, so both kinds are now empty.
         Assert.Empty(Load(t, 0));
         Assert.Empty(Load(t, 2));
         // SQLite concatenates the integers without padding, hence "8:5".
         Assert.Equal(Oggi.ToString("yyyy-MM-dd") + "|8:5-12:30",
                      t.HandleDb.Scalar(DbTarget.Oltre, "SELECT DataTimbrature || '|' || OraEntrata || ':' || MinEntrata || '-' || OraUscita || ':' || MinUscita FROM OrePresenza WHERE OpeKey = 50"));
         Assert.Equal("2:45", t.HandleDb.Scalar(DbTarget.Oltre, "SELECT Ore || ':' || Minuti FROM OreAzienda WHERE OpeKey = 50"));
      }

      [Fact]
      public void ExportWritesPresenceHoursIntoTheNamedDatabaseOnce()
      {
         using var t = new TestDb();
         var sb = new StringBuilder();
         // OpeCod 105 is what the export writes as Badge for the records with OpeKey 50.
         t.HandleDb.Exec(DbTarget.Oltre, "INSERT INTO Operai (OpeKey, OpeCod, OpeNome) VALUES (50, 105, 'Rossi')");
         // The second record runs from 22:00 to 06:00 and crosses midnight.
         Assert.True(t.HandleData.SaveOrePre(new List<OraPresenza> { new OraPresenza { DataTimbrature = Oggi, OraEntrata = 8, MinEntrata = 0, OraUscita = 17, MinUscita = 15, OpeKey = 50, IsNew = true },
                                                                     new OraPresenza { DataTimbrature = Oggi, OraEntrata = 22, MinEntrata = 0, OraUscita = 6, MinUscita = 0, OpeKey = 50, IsNew = true } }, sb));

         // MainWnd: ExportToSelesta(server = folder of the databases, user, password, database, "", sb).
         Assert.True(t.HandleData.ExportToSelesta(t.Folder, "oltre", "oltre", "Selesta", "", sb), sb.ToString());
         // Two records give four punches.
         Assert.Contains("4", sb.ToString());
         // With pooling off, the SQLite file is released on close, so TestDb.Dispose can delete
         // the folder.
         using (var conn = new SqliteConnection("Data Source=" + Path.Combine(t.Folder, "Selesta.db") + ";Pooling=False"))
         {
            conn.Open();
            // The subquery orders by DataOra before group_concat joins the rows; E marks an entry
            // and U an exit.
            using var cmd = new SqliteCommand("SELECT group_concat(Badge || ' ' || DataOra || ' ' || Verso, ',') FROM (SELECT * FROM SelestaTimbrature ORDER BY DataOra)", conn);
            // The night pair's exit is on the next day.
            Assert.Equal($"105 {Oggi:yyyy-MM-dd} 08:00:00 E,105 {Oggi:yyyy-MM-dd} 17:15:00 U,105 {Oggi:yyyy-MM-dd} 22:00:00 E,105 {Oggi.AddDays(1):yyyy-MM-dd} 06:00:00 U", cmd.ExecuteScalar());
         }

         sb.Clear();
         Assert.True(t.HandleData.ExportToSelesta(t.Folder, "oltre", "oltre", "Selesta", "", sb), sb.ToString());
         // Records already exported are not written again, and the message reports that there is
         // nothing to export.
         Assert.Equal(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_SELESTA_NIENTE, sb.ToString());
      }

      [Fact]
      public void WorkerAndJobStatusRules()
      {
         using var t = new TestDb();
         var sb = new StringBuilder();
         var hd = t.HandleData;
         AddPair(t, 1, 2, Oggi.AddHours(9), null);                                     // company hours in progress
         AddPair(t, 2, 2, Oggi.AddHours(9), Oggi.AddHours(10));                        // ended
         AddPair(t, 3, 0, Oggi.AddDays(-1), null, causale: CausaleTimbratura.OreAssenzaGiornaliera);
         AddPair(t, 4, 0, Oggi.AddHours(8), null);                                     // entry without exit
         AddPair(t, 5, 0, Oggi.AddHours(8), null, iStato: (int)StatoTimbratura.Chiusa);
         AddPair(t, 6, 1, Oggi.AddHours(8), Oggi.AddHours(9), causale: CausaleTimbratura.Scarico, iDocNumero: 7);

         // PageOperai
         Assert.True(hd.ExistsOreAziendaInLav(1, false, sb));
         // A company-hours pair that has ended does not count as in progress.
         Assert.False(hd.ExistsOreAziendaInLav(2, false, sb));
         Assert.True(hd.ExistsTimbratura(CausaleTimbratura.OreAssenzaGiornaliera, true, false, true, false, false, 3, 0, 0, sb));
         // The fifth argument differs from the line above, and the pair started yesterday, so the
         // check fails.
         Assert.False(hd.ExistsTimbratura(CausaleTimbratura.OreAssenzaGiornaliera, true, false, true, true, false, 3, 0, 0, sb));  // not today
         Assert.False(hd.ExistsTimbratura(CausaleTimbratura.OreAssenzaGiornaliera, true, false, true, false, false, 4, 0, 0, sb));
         var op4 = new Operaio2(false) { OpeCod = 4 };
         var op5 = new Operaio2(false) { OpeCod = 5 };
         // Worker 4 has an entry with no Fine, so the flag is set.
         Assert.True(hd.GetDataEntrataSenzaUscita(op4, false, sb) && op4.ExistsEntrataSenzaUscita);
         // The call succeeds, but a Chiusa pair does not set the flag.
         Assert.True(hd.GetDataEntrataSenzaUscita(op5, false, sb) && !op5.ExistsEntrataSenzaUscita);   // archived
         // PageLavorazioni: a Scarico of the job, whoever clocked it.
         Assert.True(hd.ExistsTimbratura(CausaleTimbratura.Scarico, false, true, true, false, false, 0, 2024, 7, sb));
         // Job 2024/8 has no Scarico.
         Assert.False(hd.ExistsTimbratura(CausaleTimbratura.Scarico, false, true, true, false, true, 0, 2024, 8, sb));
         // Successful lookups write nothing to the messages.
         Assert.Equal("", sb.ToString());

         // A failed lookup (no table) answers false with the error.
         t.HandleDb.Exec(DbTarget.Oltre, "DROP TABLE OreBadge");
         // Without the table the query fails, and the call returns false instead of throwing.
         Assert.False(hd.GetDataEntrataSenzaUscita(op4, false, sb));
         Assert.NotEqual("", sb.ToString());
      }
   }
}
