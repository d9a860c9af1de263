/*
 * Exercises the data calls of the worker and task screens on a TestDb. It covers saving, listing,
 * refreshing and marking deleted both workers and tasks, the per-terminal associations that
 * OperaioWnd saves, and the precedence of PageOperai's status colours. NewMansione saves a task
 * and also adds it to AttivitaOperaiList, because SetMansCorr and SetHaCorrispondenzeStatus work
 * on that in-memory list. Deleting means setting IsCancellato and saving. After that, a refresh or
 * reload of the record fails with messages, and full loads leave the record out.
 */
using System.Text;
using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Data.Utility;

namespace DRAROTEC.Touch.Data.Tests
{
   /// <summary>OperaioWnd / PageOperai (INS_OPE, ENUM_OPE) and MansioneWnd / PageMansioni (INS_MANS, ENUM_MANS).</summary>
   public class OperaiMansioniTests
   {
      private static AttivitaOperai NewMansione(TestDb t, string strDescr)
      {
         // AttBaseCod 1 is used as given, and messages go to the TestDb's own buffer.
         var att = new AttivitaOperai { AttOpeDescr = strDescr, AttBaseCod = 1 };
         Assert.True(t.HandleData.Save(att, t.Messages), t.Messages.ToString());
         t.HandleData.AttivitaOperaiList.Add(att);
         return att;
      }

      [Fact]
      public void OperaioSavedReloadedEditedAndDeleted()
      {
         using var t = new TestDb();
         var hd = t.HandleData;
         var sb = new StringBuilder();
         AttivitaOperai att = NewMansione(t, "Verniciatore");
         // Covers several kinds of field at once: text, a date, a count, a flag, a PIN kept as
         // text with its leading zeros, photo bytes and a task key.
         var op = new Operaio2(true) { OpeNome = "Mario Rossi", OpeCitta = "Torino", OpeDataNascita = new DateTime(1980, 5, 2), OpeNumFigli = 2,
                                       OpeConiugato = true, OpePin = "0042", OpeFotoData = new byte[] { 1, 2, 3 }, AttOpeKey = att.AttOpeKey };
         Assert.True(hd.Save(op, sb), sb.ToString());
         // Save assigns both a key and a code, and each is positive.
         Assert.True(op.OpeKey > 0 && op.OpeCod > 0);

         Assert.True(hd.LoadOperai(LoadTypes.ALL, "", false, sb), sb.ToString());
         Operaio2 letto = Assert.Single(hd.OperaiList);
         // AttOpeDescr reads back as the task's text, although only AttOpeKey was set on the
         // worker.
         Assert.Equal(("Mario Rossi", "Torino", new DateTime(1980, 5, 2), 2, true, "0042", "Verniciatore"),
                      (letto.OpeNome, letto.OpeCitta, letto.OpeDataNascita.Value, letto.OpeNumFigli, letto.OpeConiugato, letto.OpePin, letto.AttOpeDescr));
         Assert.Equal(new byte[] { 1, 2, 3 }, letto.OpeFotoData);

         op.OpeNome = "Mario Bianchi";
         Assert.True(hd.Save(op, sb), sb.ToString());
         // Refresh rereads the Operai row into the other instance, so the new name seen there came
         // from the database.
         Assert.True(DAL.Oltre.Refresh(letto, sb, "Operai"), sb.ToString());
         Assert.Equal("Mario Bianchi", letto.OpeNome);

         // Deleting is a flag written through the same Save call.
         letto.IsCancellato = true;
         Assert.True(hd.Save(letto, sb), sb.ToString());
         // Refreshing the deleted worker fails and puts its name in the messages.
         Assert.False(DAL.Oltre.Refresh(op, sb, "Operai"));
         Assert.Contains("Mario Bianchi", sb.ToString());
         Assert.True(hd.LoadOperai(LoadTypes.ALL, "", false, sb));
         // The deleted worker is left out of the reloaded list.
         Assert.Empty(hd.OperaiList);
      }

      [Fact]
      public void MansioneSavedReloadedEditedAndDeleted()
      {
         using var t = new TestDb();
         var hd = t.HandleData;
         var sb = new StringBuilder();
         // This task with code 3 is inserted directly and is the only one left at the end of the
         // test.
         t.HandleDb.Exec(DbTarget.Oltre, "INSERT INTO AttivitaOperai (AttOpeCod, AttOpeDescr, AttBaseCod) VALUES (3, 'Predefinita', 1)");
         Assert.True(hd.LoadAllMansioni(sb), sb.ToString());
         CAttivitaBase attBase = hd.AttivitaBaseList.Single(b => b.AttBaseCod == 2);   // shipped with the schema

         var att = new AttivitaOperai { AttOpeDescr = "Lattoniere", AttBaseCod = attBase.AttBaseCod, AttBaseDescr = attBase.AttBaseDescr };
         Assert.True(hd.Save(att, sb), sb.ToString());
         // Code 9 comes out even though the inserted row holds 3.
         Assert.Equal(9, att.AttOpeCod);   // new codes follow the predefined 1-8

         Assert.True(hd.LoadAllMansioni(sb), sb.ToString());
         AttivitaOperai letta = hd.AttivitaOperaiList.Single(a => a.AttOpeKey == att.AttOpeKey);
         // The base text "Lattoneria" is the one belonging to base task 2.
         Assert.Equal(("Lattoniere", "Lattoneria"), (letta.AttOpeDescr, letta.AttBaseDescr));

         att.AttOpeDescr = "Lattoniere esperto";
         Assert.True(hd.Save(att, sb), sb.ToString());
         // ReLoadMansione rereads into the other instance, so the edited text came from the
         // database.
         Assert.True(hd.ReLoadMansione(letta, sb), sb.ToString());
         Assert.Equal("Lattoniere esperto", letta.AttOpeDescr);

         letta.IsCancellato = true;
         Assert.True(hd.Save(letta, sb), sb.ToString());
         // Reloading the deleted task fails and writes a message.
         Assert.False(hd.ReLoadMansione(att, sb));
         Assert.NotEqual("", sb.ToString());
         Assert.True(hd.LoadAllMansioni(sb));
         // Only the directly inserted task remains in the list.
         Assert.Equal("Predefinita", Assert.Single(hd.AttivitaOperaiList).AttOpeDescr);
      }

      /// <summary>OperaioWnd: ticks per terminal, OK (save, delete old rows, save rows), then opened again.</summary>
      [Fact]
      public void OperaioCorrispondenzeSavedAndReloadedPerTerminale()
      {
         using var t = new TestDb();
         var hd = t.HandleData;
         var sb = new StringBuilder();
         AttivitaOperai attA = NewMansione(t, "A"), attB = NewMansione(t, "B");
         var commessa = new Commessa(true);
         // The job needs only a DocCod, 7, to take part in associations.
         commessa.SchedaLavori.DocCod = "7";
         var commesse = new Commesse("") { commessa };
         // The terminals are never saved; only their TermCod is used.
         Terminale term1 = new Terminale(true) { TermCod = 1 }, term2 = new Terminale(true) { TermCod = 2 };

         var op = new Operaio2(true) { OpeNome = "Luca" };
         // Loads both association lists by the worker's key into the lists of the object passed
         // in.
         Func<Operaio2, bool> apri = o =>
            hd.LoadCorrispondenze(o.LavorazioniPerOperaioPerTerminale, CorrAssociazioneTypes.OPERAIO_LAVORAZIONI, "", o.OpeKey.ToString(), "", sb) &&
            hd.LoadCorrispondenze(o.MansioniPerOperaioPerTerminale, CorrAssociazioneTypes.OPERAIO_DALTO_ATTIVITA, "", o.OpeKey.ToString(), "", sb);
         // Saves the worker, deletes its stored rows by child id, then saves both lists, so saving
         // twice does not add copies.
         Action<Operaio2> ok = o =>
         {
            Assert.True(hd.Save(o, sb), sb.ToString());
            Assert.True(hd.DeleteCorrId(DataUtility.GetCorrIdSqlCmd(CorrIdSqlCmdTypes.BY_CHILD_ID, CorrAssociazioneTypes.OPERAIO_DALTO_ATTIVITA, "", o.OpeKey.ToString(), ""), sb));
            Assert.True(hd.DeleteCorrId(DataUtility.GetCorrIdSqlCmd(CorrIdSqlCmdTypes.BY_CHILD_ID, CorrAssociazioneTypes.OPERAIO_DALTO_LAVORAZIONI, "", o.OpeKey.ToString(), ""), sb));
            Assert.True(hd.Save(o.MansioniPerOperaioPerTerminale, sb) && hd.Save(o.LavorazioniPerOperaioPerTerminale, sb), sb.ToString());
         };
         Assert.True(apri(op), sb.ToString());
         // For terminal 1, task A and the job are ticked; the set calls then turn the ticked items
         // into rows for terminal "1".
         attA.HaCorrispondenze = true;
         commessa.HaCorrispondenze = true;
         op.SetMansCorr("1", hd.AttivitaOperaiList, false);
         op.SetLavCorr("1", commesse, false);
         // Resets the ticks from terminal 2's rows, of which there are none, so only task B is
         // ticked for terminal "2".
         hd.AttivitaOperaiList.SetHaCorrispondenzeStatus(op, term2);
         attB.HaCorrispondenze = true;
         op.SetMansCorr("2", hd.AttivitaOperaiList, false);
         ok(op);

         // A fresh object carrying only the key, so everything below comes from the database.
         var riaperto = new Operaio2(false) { OpeKey = op.OpeKey };
         Assert.True(apri(riaperto), sb.ToString());
         // The ticks come back per terminal: terminal 1 has A and the job, terminal 2 has only B.
         hd.AttivitaOperaiList.SetHaCorrispondenzeStatus(riaperto, term1);
         commesse.SetHaCorrispondenzeStatus(riaperto, term1);
         Assert.Equal((true, false, true), (attA.HaCorrispondenze, attB.HaCorrispondenze, commessa.HaCorrispondenze));
         hd.AttivitaOperaiList.SetHaCorrispondenzeStatus(riaperto, term2);
         commesse.SetHaCorrispondenzeStatus(riaperto, term2);
         Assert.Equal((false, true, false), (attA.HaCorrispondenze, attB.HaCorrispondenze, commessa.HaCorrispondenze));

         // Terminal 2 unticked: its rows go, terminal 1 keeps its own, nothing doubles.
         riaperto.SetMansCorr("2", hd.AttivitaOperaiList, true);
         // With the last argument true, terminal 2's task rows go, as the check after reopening
         // shows.
         ok(riaperto);
         Assert.True(apri(riaperto), sb.ToString());
         // One row of each kind remains, and both are for terminal "1".
         Assert.Equal(new[] { "1" }, riaperto.MansioniPerOperaioPerTerminale.Select(c => c.CorrId0));
         Assert.Equal(new[] { "1" }, riaperto.LavorazioniPerOperaioPerTerminale.Select(c => c.CorrId0));
      }

      /// <summary>PageOperai's status colour: company hours in progress, else daily absence, else entry without exit, else none.</summary>
      [Fact]
      public void StatusColourRulesInOrderOfPrecedence()
      {
         using var t = new TestDb();
         var hd = t.HandleData;
         var sb = new StringBuilder();
         var op = new Operaio2(true) { OpeNome = "Anna" };
         Assert.True(hd.Save(op, sb), sb.ToString());
         // Checks the four colours in precedence order and stops at the first that matches. Each
         // row added below therefore overrides the colour before it.
         string Colore()
         {
            if (hd.ExistsOreAziendaInLav(op.OpeCod, false, sb)) op.OpeStatusColorString = "arancio";
            else if (hd.ExistsTimbratura(CausaleTimbratura.OreAssenzaGiornaliera, true, false, true, false, false, op.OpeCod, 0, 0, sb)) op.OpeStatusColorString = "rosso";
            else if (hd.GetDataEntrataSenzaUscita(op, false, sb) && op.ExistsEntrataSenzaUscita) op.OpeStatusColorString = "verde";
            else op.OpeStatusColorString = "grigio";
            return op.OpeStatusColorString;
         }
         // Inserts one OreBadge row for today starting at 08:00, where a null end leaves it open.
         // TipoOre 2 is the kind the last check reads as company hours.
         void Coppia(int iTipo, int iCausale, string strFine) =>
            t.HandleDb.Exec(DbTarget.Oltre, "INSERT INTO OreBadge (OpeCod, TipoOre, Causale, Inizio, Fine) VALUES (@p0, @p1, @p2, @p3, @p4)",
                            op.OpeCod, iTipo, iCausale, DateTime.Today.ToString("yyyy-MM-dd 08:00:00"), strFine);

         // With no rows, the colour is grey.
         Assert.Equal("grigio", Colore());
         Coppia(0, (int)CausaleTimbratura.Nessuna, null);           // entry without exit
         Assert.Equal("verde", Colore());
         // A closed row with the daily-absence cause takes precedence over the open entry.
         Coppia(0, (int)CausaleTimbratura.OreAssenzaGiornaliera, DateTime.Today.ToString("yyyy-MM-dd 17:00:00"));
         Assert.Equal("rosso", Colore());
         Coppia(2, (int)CausaleTimbratura.Nessuna, null);           // company hours in progress
         Assert.Equal("arancio", Colore());
         // None of the checks wrote a message.
         Assert.Equal("", sb.ToString());
      }
   }
}
