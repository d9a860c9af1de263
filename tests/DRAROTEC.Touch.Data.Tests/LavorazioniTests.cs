/*
 * Drives job records through the data layer in the same calls the job screens make, and each test
 * gets its own TestDb. Jobs are saved with HandleData.Save, listed with Load by category into a
 * Commesse collection, reloaded by DocCod, locked by two BLL instances sharing one database, and
 * moved between departments. NuovaCommessa saves a minimal job and Carica loads the list with or
 * without the shared FiltriLavorazioni. Both fail the test with the collected messages when the
 * call returns false. The assertions check both the objects in memory and values read back with
 * raw SQL.
 */
using System.Text;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Data.Utility;
using Resx = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.Data.Tests
{
   /// <summary>The jobs (APRI_LAV: LavorazioneWnd; ENUM_LAV: PageLavorazioni) through the calls of those screens.</summary>
   public class LavorazioniTests
   {
      /// <summary>
      /// Saves a job whose CuboMagnetico is "C" plus the first character of the plate, so "AA111AA"
      /// gives "CA". The plate must not be empty, or Substring throws.
      /// </summary>
      private static Commessa NuovaCommessa(TestDb t, string strTarga, DateTime dtEntrata)
      {
         Commessa c = new Commessa(true) { CuboMagnetico = "C" + strTarga.Substring(0, 1), DataEntrata = dtEntrata };
         c.Veicolo.Targa = strTarga;
         c.Veicolo.Descrizione = "Panda";
         c.Cliente.CliCognome = "Rossi";
         StringBuilder sb = new StringBuilder();
         // The StringBuilder collects the save's messages so that a failed Save shows them as the
         // assertion text.
         Assert.True(t.HandleData.Save(c, sb, true), sb.ToString());
         return c;
      }

      /// <summary>
      /// Loads the job list by category with the given order and row cap, and bApplicaFiltri
      /// decides whether HandleData.FiltriLavorazioni applies. Both out counts are discarded here;
      /// Load_FiltriOrdineERigheMassime reads them directly.
      /// </summary>
      private static Commesse Carica(TestDb t, bool bApplicaFiltri, string strOrderBy = "DataEntrata DESC", int iMaxRows = 100)
      {
         Commesse commesse = new Commesse(strOrderBy);
         StringBuilder sb = new StringBuilder();
         Assert.True(t.HandleData.Load(LoadTypes.ByCategory, 0, 0, commesse, false, bApplicaFiltri, iMaxRows, out int _, out int _, sb, true), sb.ToString());
         return commesse;
      }

      [Fact]
      public void Commessa_CreataRicaricataModificataTerminata()
      {
         using var t = new TestDb();
         StringBuilder sb = new StringBuilder();
         Commessa nuova = new Commessa(true) { CuboMagnetico = "A1", DataEntrata = new DateTime(2025, 3, 10) };
         // Only the time part counts: after reload, DataEntrata joins the date 2025-03-10 with
         // 08:30, and the 2000-01-01 date is not used.
         nuova.OraEntrata = new DateTime(2000, 1, 1, 8, 30, 0);
         nuova.Veicolo.Targa = "AB123CD";
         nuova.Veicolo.TipoSmalto = SmaltoTypes.Metallizzato;
         nuova.Cliente.CliCognome = "Rossi";
         nuova.Cliente.CliTelefono = "0123";
         Assert.True(t.HandleData.Save(nuova, sb, true), sb.ToString());
         // The first job saved in a fresh database is expected to get PraCod "2025/1".
         Assert.Equal("2025/1", nuova.PraCod);

         Commesse commesse = Carica(t, true);
         Commessa c = Assert.Single(commesse);
         Assert.Equal(new DateTime(2025, 3, 10, 8, 30, 0), c.DataEntrata);
         Assert.Equal(SmaltoTypes.Metallizzato, c.Veicolo.TipoSmalto);
         Assert.Equal("0123", c.Cliente.CliTelefono);
         // A freshly saved job reads back with the in-progress state text.
         Assert.Equal(Resx.APPSTR_LAV_IN_CORSO, c.StatoPratica);

         // Edited as LavorazioneWnd pushes it: the date first, then its time. The date raises no change of the time,
         // which would reload the time picker and drop what was typed.
         var changed = new List<string>();
         c.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
         c.DataPrevistaConsegna = new DateTime(2025, 3, 12);
         Assert.DoesNotContain("OraPrevistaConsegna", changed);
         // Once reloaded, the separate date and time come back joined as 2025-03-12 17:45.
         c.OraPrevistaConsegna = new DateTime(2000, 1, 1, 17, 45, 0);
         c.Veicolo.Colore = "Blu";
         Assert.True(t.HandleData.Save(c, sb, true), sb.ToString());
         // This is a new object holding only the DocCod, so the assertions see what ReLoadCommessa
         // read from the database and not values kept in memory.
         Commessa riletta = new Commessa(false);
         riletta.SchedaLavori.DocCod = c.SchedaLavori.DocCod;
         Assert.True(t.HandleData.ReLoadCommessa(riletta, sb));
         Assert.Equal(new DateTime(2025, 3, 12, 17, 45, 0), riletta.DataPrevistaConsegna);
         Assert.Equal("Blu", riletta.Veicolo.Colore);

         // Terminating removes the job from the very list it was loaded into, as well as from
         // filtered loads. Only the unfiltered load still returns it, with the terminated state.
         Assert.True(c.TerminaLavorazioni(null, t.HandleData, true, sb), sb.ToString());
         Assert.Empty(commesse);
         Assert.Empty(Carica(t, true));
         Assert.Equal(Resx.APPSTR_LAV_TERMINATE, Assert.Single(Carica(t, false)).StatoPratica);

         // A DocCod with no matching row makes ReLoadCommessa return false.
         riletta.SchedaLavori.DocCod = "999";
         Assert.False(t.HandleData.ReLoadCommessa(riletta, sb));
      }

      [Fact]
      public void Load_FiltriOrdineERigheMassime()
      {
         using var t = new TestDb();
         NuovaCommessa(t, "AA111AA", new DateTime(2025, 1, 5));
         NuovaCommessa(t, "BB222BB", new DateTime(2025, 2, 5));
         NuovaCommessa(t, "CC333CC", new DateTime(2025, 3, 5));

         // The default order DataEntrata DESC puts March first and January last.
         Assert.Equal(new[] { "CC333CC", "BB222BB", "AA111AA" }, Carica(t, true).Select(c => c.Veicolo.Targa));
         Assert.Equal(new[] { "AA111AA", "BB222BB", "CC333CC" }, Carica(t, true, "DataEntrata ASC").Select(c => c.Veicolo.Targa));
         // An order that is not a list of columns is not used.
         Assert.Equal(3, Carica(t, true, "1; DROP TABLE Commesse").Count);

         FiltriLavorazioni f = t.HandleData.FiltriLavorazioni;
         // The plate filter matches a fragment regardless of case: "bb2" finds only "BB222BB".
         f.Targa = "bb2";
         Assert.Equal("BB222BB", Assert.Single(Carica(t, true)).Veicolo.Targa);
         // Reset clears the plate filter, so that only the date range applies next.
         f.Reset();
         f.IsEnabledDataEntrataFilter = true;
         f.DataEntrataDal = new DateTime(2025, 2, 1);
         // The range 1 Feb to 5 Mar keeps the 5 Feb and 5 Mar jobs and drops 5 Jan, which gives 2.
         // A job dated exactly on the upper bound is included.
         f.DataEntrataAl = new DateTime(2025, 3, 5);
         Assert.Equal(2, Carica(t, true).Count);
         // With bApplicaFiltri false, the same filter settings are ignored and all three jobs
         // return.
         Assert.Equal(3, Carica(t, false).Count);

         Commesse commesse = new Commesse("DataEntrata DESC");
         StringBuilder sb = new StringBuilder();
         // With a row cap of 2 over 3 jobs, iLoaded counts the rows placed in the list and iCount
         // counts every matching row.
         Assert.True(t.HandleData.Load(LoadTypes.ByCategory, 0, 0, commesse, false, false, 2, out int iLoaded, out int iCount, sb, true));
         Assert.Equal((2, 3), (iLoaded, iCount));
      }

      [Fact]
      public void Lock_UnAltroUtenteERifiutatoFinoAllUnlock()
      {
         using var t = new TestDb();
         // Two BLL instances with different user and machine names share the test database and act
         // as two users.
         BLL io = new BLL("io", "pc1") { Db = t.HandleDb };
         BLL altro = new BLL("altro", "pc2") { Db = t.HandleDb };
         Commessa c = NuovaCommessa(t, "AA111AA", new DateTime(2025, 1, 5));
         // sua is a separately loaded copy of the same job, as the other user would hold it.
         Commessa sua = Carica(t, true)[0];
         StringBuilder sb = new StringBuilder();

         Assert.True(io.Lock(c, true, true, true, sb));
         // Locking again as the same user still succeeds; only the other user is refused.
         Assert.True(io.Lock(c, true, true, true, sb));
         Assert.False(altro.Lock(sua, true, true, true, sb));
         // A refusal marks on the other copy which parts are held elsewhere: the job, the vehicle,
         // and the whole.
         Assert.True(sua.IsLockedPraticaByAnotherUser && sua.IsLockedVeicoloByAnotherUser && sua.IsLockedByAnotherUser);
         // The lock text names the holder as user followed by machine in brackets.
         Assert.Contains("io (pc1)", sua.LockInfos.GetLockInfoHtmlText("Blue", "Black"));
         Assert.Equal(NotificheIO.LockedByAnotherUser, altro.TryLockPratica(sua, 2, 1));
         Assert.False(sua.IsLockOk);
         LockInfos infos = new LockInfos();
         // io's lock also covers the client, so LockCliente fails for altro.
         Assert.False(altro.LockCliente(sua.Cliente, ref infos));

         io.Unlock(c);
         // Once io releases everything, altro gets both the job lock and the client lock.
         Assert.Equal(NotificheIO.Nessuna, altro.TryLockPratica(sua, 1, 0));
         Assert.True(sua.IsLockOk);
         Assert.True(altro.LockCliente(sua.Cliente, ref infos));

         // PageLavorazioni's order, lock then reload: the client that the other user still holds is not written.
         altro.UnlockPratica(sua);
         // io's full lock now fails, because altro still holds the client.
         Assert.False(io.Lock(c, true, true, true, sb));
         Assert.True(t.HandleData.ReLoadCommessa(c, sb));
         c.Cliente.CliTelefono = "999";
         Assert.True(t.HandleData.Save(c, sb, true), sb.ToString());
         // The phone read back is still "" and not "999", so the save skipped the client row.
         Assert.Equal("", t.HandleDb.Scalar(DbTarget.Oltre, "SELECT CliTelefono FROM Clienti"));

         // The same with only the vehicle held by the other user: its colour is not written.
         altro.UnlockCliente(sua.Cliente);
         // With the flags false, true, false, altro takes only the vehicle, as the next failing
         // lock and the unchanged colour show.
         Assert.True(altro.Lock(sua, false, true, false, sb));
         Assert.False(io.Lock(c, true, true, true, sb));
         Assert.True(t.HandleData.ReLoadCommessa(c, sb));
         c.Veicolo.Colore = "Rosso";
         Assert.True(t.HandleData.Save(c, sb, true), sb.ToString());
         Assert.Equal("", t.HandleDb.Scalar(DbTarget.Oltre, "SELECT Colore FROM Veicoli"));
      }

      /// <summary>LavorazioneWnd in analytic mode: job 1 opened with its worker rows, then a new job with no worker ticked.</summary>
      [Fact]
      public void NuovaCommessa_NonEreditaLeCorrispondenzeDellUltimaAperta()
      {
         using var t = new TestDb();
         StringBuilder sb = new StringBuilder();
         var op = new Operaio2(true) { OpeNome = "Rossi" };
         // The worker must be in OperaiList, reloaded after saving, because the loop below walks
         // that list.
         Assert.True(t.HandleData.Save(op, sb) && t.HandleData.LoadOperai(LoadTypes.ALL, "", false, sb), sb.ToString());
         Commessa c1 = NuovaCommessa(t, "AA111AA", new DateTime(2025, 1, 5));
         // One OPERAIO_LAVORAZIONI row ties the worker to job 1 on terminal "1".
         var righe = new CCorrispondenzaIdList { new CCorrispondenzaId(CorrAssociazioneTypes.OPERAIO_LAVORAZIONI, "1", op.OpeKey.ToString(), c1.SchedaLavori.DocCod) };
         Assert.True(t.HandleData.Save(righe, sb), sb.ToString());
         // Fills each worker's in-memory rows for job 1, as opening job 1 does.
         Assert.True(t.HandleData.LoadCorrispondenzeOperai(CorrAssociazioneTypes.TerminaleOperaioLavoroEffettivo, c1.SchedaLavori.DocCod, sb), sb.ToString());

         // No worker is ticked for the new job.
         t.HandleData.OperaiList.SetHaCorrispondenzeStatus(false);
         Commessa c2 = NuovaCommessa(t, "BB222BB", new DateTime(2025, 1, 6));
         // Rows already stored for job 2 are deleted before its rows are saved; there are none
         // yet.
         Assert.True(t.HandleData.DeleteCorrId(DataUtility.GetCorrIdSqlCmd(CorrIdSqlCmdTypes.AssociazioniTerminaleLavoro, CorrAssociazioneTypes.TerminaleOperaioLavoroEffettivo, "", "", c2.SchedaLavori.DocCod), sb));
         foreach (Operaio2 o in t.HandleData.OperaiList)
         {
            // The rows still held from job 1 are pointed at job 2's code before each worker's list
            // is saved.
            foreach (CCorrispondenzaId corr in o.LavorazioniPerOperaioPerTerminale)
               corr.CorrId2 = c2.SchedaLavori.DocCod;
            Assert.True(t.HandleData.Save(o.LavorazioniPerOperaioPerTerminale, sb), sb.ToString());
         }

         // The group_concat of every Id2 is job 1's code alone: no row for job 2 was written and
         // job 1's row is kept.
         Assert.Equal(c1.SchedaLavori.DocCod, t.HandleDb.Scalar(DbTarget.Touch, "SELECT group_concat(Id2) FROM CorrispondenzeId"));
      }

      [Fact]
      public void SpostaInReparto_CambiaRepartoESequenza()
      {
         using var t = new TestDb();
         // Job type 1 runs through department 1 and then department 2, by RepOrderNumber.
         t.HandleDb.Exec(DbTarget.Oltre, "INSERT INTO Reparti (RepCod, Descrizione) VALUES (1, 'Lattoneria'), (2, 'Verniciatura');");
         t.HandleDb.Exec(DbTarget.Oltre, "INSERT INTO TipologieLav (TipoLavCod, Descrizione) VALUES (1, 'Carrozzeria');");
         t.HandleDb.Exec(DbTarget.Oltre, "INSERT INTO RepartiPerTipologiaLav (TipoLavCod, RepCod, RepOrderNumber) VALUES (1, 1, 1), (1, 2, 2);");
         StringBuilder sb = new StringBuilder();
         // PreLoadData reads these tables so the job can resolve its department and its sequence.
         Assert.True(t.HandleData.PreLoadData(false, sb), sb.ToString());
         Commessa nuova = new Commessa(true) { DataEntrata = new DateTime(2025, 1, 5), TipoLavCod = 1, RepCodCurrent = 1, RepOrderNumber = 1 };
         Assert.True(t.HandleData.Save(nuova, sb, true), sb.ToString());

         Commessa c = Assert.Single(Carica(t, true));
         Assert.Equal("Lattoneria", c.Reparto.Descrizione);
         Assert.Single(c.RepartiInSequenza);
         // Moving to the second entry's order number, 2, updates RepOrderNumber and empties
         // RepartiInSequenza, which held one entry before. The new department also reads back from
         // the database.
         Assert.True(c.SpostaInReparto(null, c.RepartiPerTipologiaLav[1].RepOrderNumber4GivenTipologiaLav, sb), sb.ToString());
         Assert.Equal(2, c.RepOrderNumber);
         Assert.Empty(c.RepartiInSequenza);
         Assert.Equal("Verniciatura", Assert.Single(Carica(t, true)).Reparto.Descrizione);
         // Order number 9 has no department for this job type, so the move fails.
         Assert.False(c.SpostaInReparto(null, 9, sb));
      }
   }
}
