/*
 * Moves a job's work-sheet lines, its recalculation flag, its vehicle and a practice's spare-parts
 * order between objects in memory and the SQLite database through HandleDb's helpers. Every method
 * catches exceptions, appends the message to the caller's StringBuilder and returns false.
 * LoadVociSchedaLavori replaces the lines in memory and clears their change marks.
 * SaveVociSchedaLavori writes deletions, inserts and updates in one transaction and resets the
 * marks after the commit, so a load followed by a save sends only what changed.
 */
using System;
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace DRAROTEC.Touch.Data
{
   /// <summary>Scheda lavori: voci, veicolo, stato di ricalcolo; ordini ricambi.</summary>
   public partial class HandleData
   {
      /// <summary>Rilegge dal database le voci della scheda lavori della commessa (sostituisce quelle in memoria).</summary>
      public bool LoadVociSchedaLavori(Commessa COMMESSA, StringBuilder sbMsg)
      {
         try
         {
            VociSchedaLavori VOCI = COMMESSA.SchedaLavori.VociSchedaLavori;
            // The reader's column indexes follow the SELECT list, so reordering the columns means
            // changing the indexes in the lambda; ORDER BY VocKey returns the lines in key order.
            var list = Db.Query(DbTarget.Oltre,
               "SELECT VocKey, DocCod, Descrizione, Quantita, Prezzo, AliqIva, IvaCod, OpeKey FROM VociSchedaLavori WHERE DocCod = @p0 ORDER BY VocKey",
               r => new VoceSchedaLavori { VocKey = r.GetInt64(0), DocCod = r.GetString(1), Descrizione = r.GetString(2), Quantita = r.GetDouble(3),
                                          Prezzo = r.GetDouble(4), VocAliqIva = r.GetDouble(5), IvaCod = r.GetString(6), OpeKey = r.GetInt32(7) },
               COMMESSA.SchedaLavori.DocCod ?? "");
            // The lists are cleared only after the query has succeeded, so a failed read leaves
            // the lines in memory as they were; lines removed but not yet deleted are dropped too.
            VOCI.Clear();
            VOCI.VociEliminate.Clear();
            foreach (VoceSchedaLavori VOCE in list)
            {
               // Marks each line as matching the database, so SaveVociSchedaLavori updates it only
               // after a later edit.
               VOCE.IsModified = false;
               VOCI.Add(VOCE);
            }
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>
      /// Salva le voci della scheda lavori: inserisce le nuove, aggiorna le modificate e, se bDelVoci, cancella quelle
      /// tolte. Le voci tolte che non si cancellano restano nel database.
      /// </summary>
      public bool SaveVociSchedaLavori(Commessa COMMESSA, bool bDelVoci, StringBuilder sbMsg)
      {
         VociSchedaLavori VOCI = COMMESSA.SchedaLavori.VociSchedaLavori;
         string strDocCod = COMMESSA.SchedaLavori.DocCod ?? "";
         try
         {
            // One transaction for all statements: if any of them fails, the exception skips
            // Commit, and disposing the transaction rolls the whole save back.
            using (SqliteConnection conn = Db.OpenOltre())
            using (SqliteTransaction tr = conn.BeginTransaction())
            {
               if (bDelVoci)
                  foreach (VoceSchedaLavori VOCE in VOCI.VociEliminate)
                     HandleDb.Exec(tr, "DELETE FROM VociSchedaLavori WHERE VocKey = @p0", VOCE.VocKey);
               foreach (VoceSchedaLavori VOCE in VOCI)
               {
                  if (VOCE == null)
                     continue;
                  // A key of 0 counts as new even when IsNew is false, so a line built in memory
                  // without a key is inserted, not updated.
                  if (VOCE.IsNew || VOCE.VocKey == 0)
                  {
                     // The SELECT after the INSERT returns the new row's key on the same
                     // connection; SQLite returns integers as Int64, so the cast to long holds.
                     using (SqliteCommand cmd = HandleDb.Command(tr,
                        "INSERT INTO VociSchedaLavori (DocCod, Descrizione, Quantita, Prezzo, AliqIva, IvaCod, OpeKey) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6); SELECT last_insert_rowid();",
                        strDocCod, VOCE.Descrizione, VOCE.Quantita, VOCE.Prezzo, VOCE.VocAliqIva, VOCE.IvaCod ?? "", VOCE.OpeKey))
                     {
                        VOCE.VocKey = (long)cmd.ExecuteScalar();
                     }
                  }
                  else if (VOCE.IsModified)
                     HandleDb.Exec(tr, "UPDATE VociSchedaLavori SET Descrizione = @p1, Quantita = @p2, Prezzo = @p3, AliqIva = @p4, IvaCod = @p5, OpeKey = @p6 WHERE VocKey = @p0",
                          VOCE.VocKey, VOCE.Descrizione, VOCE.Quantita, VOCE.Prezzo, VOCE.VocAliqIva, VOCE.IvaCod ?? "", VOCE.OpeKey);
               }
               tr.Commit();
            }
            // The marks are reset only after the commit, so on failure every line keeps IsNew and
            // IsModified for the next attempt; DocCod is set to the code the inserts used.
            foreach (VoceSchedaLavori VOCE in VOCI)
               if (VOCE != null)
               {
                  VOCE.DocCod = strDocCod;
                  VOCE.IsNew = VOCE.IsModified = false;
               }
            // Cleared even when bDelVoci is false: those lines stay in the database and are no
            // longer tracked for deletion.
            VOCI.VociEliminate.Clear();
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>Segna la scheda lavori da ricalcolare alla prossima operazione.</summary>
      public bool UpdateStatoRicalcoloSchedaLavori(Commessa COMMESSA, StringBuilder sbMsg)
      {
         try
         {
            // SQLite requires a unique index or key on DocCod for this ON CONFLICT target; the
            // first call inserts the row, and later calls set the flag again and refresh the time,
            // which is local time formatted with the invariant culture so regional settings don't
            // change the text.
            Db.Exec(DbTarget.Oltre,
               "INSERT INTO SchedeLavoriRicalcolo (DocCod, DaRicalcolare, DataModifica) VALUES (@p0, 1, @p1) " +
               "ON CONFLICT(DocCod) DO UPDATE SET DaRicalcolare = 1, DataModifica = @p1",
               COMMESSA.SchedaLavori.DocCod ?? "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>Scrive i dati del veicolo (riga VeiCod della tabella Veicoli).</summary>
      public bool UpdateVeicolo(Veicolo VEICOLO, StringBuilder sbMsg)
      {
         try
         {
            // TipoSmalto is stored as its enum number; an empty customer code, as IsEmpty judges
            // it, is passed as null rather than as text.
            Db.Exec(DbTarget.Oltre, "UPDATE Veicoli SET Targa = @p1, Descrizione = @p2, Colore = @p3, TipoSmalto = @p4, CliCod = @p5 WHERE VeiCod = @p0",
                    VEICOLO.VeiCod, VEICOLO.Targa ?? "", VEICOLO.Descrizione ?? "", VEICOLO.Colore ?? "", (int)VEICOLO.TipoSmalto,
                    VEICOLO.CliCod.IsEmpty() ? null : VEICOLO.CliCod);
            // Cleared only after the write succeeds, so a failed update leaves the vehicle marked
            // as changed.
            VEICOLO.IsModified = false;
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>Legge l'ordine ricambi della pratica; false (senza messaggio) se la pratica non ne ha.</summary>
      public bool LoadOrdineRicambi(string strPraCod, OrdineRicambi ORDINE, StringBuilder sbMsg)
      {
         try
         {
            // IFNULL turns a missing order date into text, since GetString cannot read NULL.
            var list = Db.Query(DbTarget.Oltre, "SELECT NumOrdine, IFNULL(DataOrdine, ''), Fornitore, StatoRicevimento FROM OrdiniRicambi WHERE PraCod = @p0",
               r => new OrdineRicambi { NumOrdine = r.GetString(0), DataOrdine = r.GetString(1), Fornitore = r.GetString(2), StatoRicevimento = r.GetInt32(3) },
               strPraCod ?? "");
            // The lines are cleared before the empty check, but the header fields are not: for a
            // practice without an order, ORDINE keeps the previous order's number, date, supplier
            // and state, with no lines.
            ORDINE.Righe.Clear();
            if (list.Count == 0)
               return false;
            ORDINE.PraCod = strPraCod;
            // If several rows share the practice code, only the first row read fills the header.
            ORDINE.NumOrdine = list[0].NumOrdine;
            ORDINE.DataOrdine = list[0].DataOrdine;
            ORDINE.Fornitore = list[0].Fornitore;
            ORDINE.StatoRicevimento = list[0].StatoRicevimento;
            foreach (RigaOrdineRicambi RIGA in Db.Query(DbTarget.Oltre, "SELECT CodArticolo, Descrizione, Quantita FROM RigheOrdiniRicambi WHERE PraCod = @p0 ORDER BY RigaKey",
                        r => new RigaOrdineRicambi { CodArticolo = r.GetString(0), Descrizione = r.GetString(1), Quantita = r.GetDouble(2) }, strPraCod))
               ORDINE.Righe.Add(RIGA);
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>Scrive lo stato di ricevimento dell'ordine ricambi.</summary>
      public bool SaveStatoOrdineRicambi(OrdineRicambi ORDINE, StringBuilder sbMsg)
      {
         try
         {
            Db.Exec(DbTarget.Oltre, "UPDATE OrdiniRicambi SET StatoRicevimento = @p1 WHERE PraCod = @p0", ORDINE.PraCod, ORDINE.StatoRicevimento);
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

   }

   public partial class HandleDb
   {
      /// <summary>Legge lo stato di ricevimento dell'ordine ricambi della pratica; false se non c'è ordine.</summary>
      public bool SetStatoOrdineRicambi(string strPraCod, out int iStatoOrdRic, StringBuilder sbMsg)
      {
         // Set before the try, so the out value is -1 on every false return.
         iStatoOrdRic = -1;
         try
         {
            // A null result is taken as no order for the practice; Convert.ToInt32 accepts the
            // Int64 that SQLite returns.
            object obj = Scalar(DbTarget.Oltre, "SELECT StatoRicevimento FROM OrdiniRicambi WHERE PraCod = @p0", strPraCod ?? "");
            if (obj == null)
               return false;
            iStatoOrdRic = Convert.ToInt32(obj);
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }
   }
}
