using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;
using DRAROTEC.Common.Sys;
using Res = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.Data
{
   /// <summary>The clock-ins (timbrature): the pairs still to assign, presence hours, company hours, export to Selesta.</summary>
   public partial class HandleData
   {
      private const string DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
      private const string DATE_FORMAT = "yyyy-MM-dd";

      public FiltriTimbrature FiltriTimbrature { get; private set; } = new FiltriTimbrature();
      public OreBadge OreBadgeDaAssegnare { get; private set; } = new OreBadge();

      private static object ToDb(DateTime? dt, string strFormat)
      {
         return dt != null ? dt.Value.ToString(strFormat, CultureInfo.InvariantCulture) : null;
      }

      private static DateTime? FromDb(SqliteDataReader rdr, string strColumn)
      {
         int i = rdr.GetOrdinal(strColumn);
         return rdr.IsDBNull(i) ? (DateTime?)null : DateTime.Parse(rdr.GetString(i), CultureInfo.InvariantCulture);
      }

      /// <summary>
      /// Fills OreBadgeDaAssegnare with the pairs still to assign of the kind chosen in FiltriTimbrature; with
      /// bApplicaFiltri also by the start-date range (when on) and the vehicle description and plate of the job.
      /// </summary>
      public bool LoadOreBadgeDaAssegnare(bool bApplicaFiltri, out int iRowsLoaded, StringBuilder sbMsg)
      {
         iRowsLoaded = 0;
         FiltriTimbrature f = FiltriTimbrature;
         List<object> values = new List<object> { (int)StatoTimbratura.DaAssegnare, f.FilterBySelectedIndex };
         StringBuilder sql = new StringBuilder(
            "SELECT ob.* FROM OreBadge ob " +
            "LEFT JOIN Commesse c ON c.DocAnno = ob.DocAnno AND c.DocNumero = ob.DocNumero " +
            "LEFT JOIN Veicoli v ON v.VeiCod = c.VeiCod " +
            "WHERE ob.Stato = @p0 AND ob.TipoOre = @p1");
         if (bApplicaFiltri)
         {
            if (f.IsFiltroDataInizio && f.DaDataInizio != null)
            {
               sql.Append(" AND ob.Inizio >= @p" + values.Count);
               values.Add(ToDb(f.DaDataInizio.Value.Date, DATETIME_FORMAT));
            }
            if (f.IsFiltroDataInizio && f.ADataInizio != null)
            {
               sql.Append(" AND ob.Inizio < @p" + values.Count);
               values.Add(ToDb(f.ADataInizio.Value.Date.AddDays(1), DATETIME_FORMAT));
            }
            if (f.VeiDescr.Trim().Length > 0)
            {
               sql.Append(" AND v.Descrizione LIKE @p" + values.Count);
               values.Add("%" + f.VeiDescr.Trim() + "%");
            }
            if (f.Targa.Trim().Length > 0)
            {
               sql.Append(" AND v.Targa LIKE @p" + values.Count);
               values.Add("%" + f.Targa.Trim() + "%");
            }
         }
         sql.Append(" ORDER BY ob.Inizio, ob.ObaKey");
         try
         {
            List<OraBadge> list = Db.Query(DbTarget.Oltre, sql.ToString(), rdr => new OraBadge
            {
               ObaKey = rdr.GetInt64(rdr.GetOrdinal("ObaKey")),
               OpeCod = rdr.GetInt32(rdr.GetOrdinal("OpeCod")),
               TipoOre = rdr.GetInt32(rdr.GetOrdinal("TipoOre")),
               Causale = (CausaleTimbratura)rdr.GetInt32(rdr.GetOrdinal("Causale")),
               Inizio = FromDb(rdr, "Inizio"),
               Fine = FromDb(rdr, "Fine"),
               Stato = (StatoTimbratura)rdr.GetInt32(rdr.GetOrdinal("Stato")),
               BadgeAttCod = rdr.GetInt16(rdr.GetOrdinal("BadgeAttCod")),
               DocAnno = rdr.GetInt32(rdr.GetOrdinal("DocAnno")),
               DocNumero = rdr.GetInt32(rdr.GetOrdinal("DocNumero"))
            }, values.ToArray());
            OreBadgeDaAssegnare.Clear();
            foreach (OraBadge ob in list)
               OreBadgeDaAssegnare.Add(ob);
            iRowsLoaded = list.Count;
            return true;
         }
         catch (Exception ex)
         {
            ExceptionsLogManager.WriteLog(ex, "HandleData.LoadOreBadgeDaAssegnare");
            sbMsg.AppendLine(ex.Message);
            return false;
         }
      }

      /// <summary>
      /// Writes the pairs of OreBadgeDaAssegnare: deletes those flagged IsDeleted, inserts the new ones and updates the
      /// modified ones, in one transaction. bNeedUpdate asks for a reload when deleted rows are still in the list.
      /// </summary>
      public bool SaveOreBadge(out bool bNeedUpdate, StringBuilder sbMsg)
      {
         bNeedUpdate = false;
         List<OraBadge> inserted = new List<OraBadge>();
         try
         {
            using (SqliteConnection conn = Db.Open(DbTarget.Oltre))
            using (SqliteTransaction tr = conn.BeginTransaction())
            {
               foreach (OraBadge ob in OreBadgeDaAssegnare)
               {
                  if (ob == null)
                     continue;
                  if (ob.IsDeleted)
                  {
                     bNeedUpdate = true;
                     if (ob.ObaKey != 0)
                        HandleDb.Exec(tr, "DELETE FROM OreBadge WHERE ObaKey = @p0", ob.ObaKey);
                  }
                  else if (ob.ObaKey == 0)
                  {
                     HandleDb.Exec(tr, "INSERT INTO OreBadge (OpeCod, TipoOre, Causale, Inizio, Fine, Stato, BadgeAttCod, DocAnno, DocNumero) " +
                                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                          ob.OpeCod, ob.TipoOre, (int)ob.Causale, ToDb(ob.Inizio, DATETIME_FORMAT), ToDb(ob.Fine, DATETIME_FORMAT),
                          (int)ob.Stato, ob.BadgeAttCod, ob.DocAnno, ob.DocNumero);
                     using (SqliteCommand cmd = HandleDb.Command(tr, "SELECT last_insert_rowid()"))
                     {
                        ob.ObaKey = (long)cmd.ExecuteScalar();
                     }
                     inserted.Add(ob);
                  }
                  else if (ob.IsModified)
                  {
                     HandleDb.Exec(tr, "UPDATE OreBadge SET OpeCod = @p0, Inizio = @p1, Fine = @p2, Stato = @p3 WHERE ObaKey = @p4",
                          ob.OpeCod, ToDb(ob.Inizio, DATETIME_FORMAT), ToDb(ob.Fine, DATETIME_FORMAT), (int)ob.Stato, ob.ObaKey);
                  }
               }
               tr.Commit();
            }
            foreach (OraBadge ob in OreBadgeDaAssegnare)
               if (ob != null)
                  ob.IsModified = false;
            return true;
         }
         catch (Exception ex)
         {
            // The transaction is rolled back, so the pairs inserted in it are new again.
            foreach (OraBadge ob in inserted)
               ob.ObaKey = 0;
            ExceptionsLogManager.WriteLog(ex, "HandleData.SaveOreBadge");
            sbMsg.AppendLine(ex.Message);
            return false;
         }
      }

      /// <summary>Inserts the new presence hours of the list (archived pairs); nothing to do for null.</summary>
      public bool SaveOrePre(List<OraPresenza> listOrePre, StringBuilder sbMsg)
      {
         if (listOrePre == null)
            return true;
         try
         {
            using (SqliteConnection conn = Db.Open(DbTarget.Oltre))
            using (SqliteTransaction tr = conn.BeginTransaction())
            {
               foreach (OraPresenza op in listOrePre)
                  if (op != null && op.IsNew)
                     HandleDb.Exec(tr, "INSERT INTO OrePresenza (OpeKey, DataTimbrature, OraEntrata, MinEntrata, OraUscita, MinUscita) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                          op.OpeKey, ToDb(op.DataTimbrature, DATE_FORMAT), op.OraEntrata, op.MinEntrata, op.OraUscita, op.MinUscita);
               tr.Commit();
            }
            foreach (OraPresenza op in listOrePre)
               if (op != null)
                  op.IsNew = false;
            return true;
         }
         catch (Exception ex)
         {
            ExceptionsLogManager.WriteLog(ex, "HandleData.SaveOrePre");
            sbMsg.AppendLine(ex.Message);
            return false;
         }
      }

      /// <summary>Inserts the new company hours of the list (archived pairs); nothing to do for null.</summary>
      public bool SaveOreAzi(List<OraAzienda> listOreAzi, StringBuilder sbMsg)
      {
         if (listOreAzi == null)
            return true;
         try
         {
            using (SqliteConnection conn = Db.Open(DbTarget.Oltre))
            using (SqliteTransaction tr = conn.BeginTransaction())
            {
               foreach (OraAzienda oa in listOreAzi)
                  if (oa != null && oa.IsNew)
                     HandleDb.Exec(tr, "INSERT INTO OreAzienda (OpeKey, DataTimbrature, Ore, Minuti) VALUES (@p0, @p1, @p2, @p3)",
                          oa.OpeKey, ToDb(oa.DataTimbrature, DATE_FORMAT), oa.Ore, oa.Minuti);
               tr.Commit();
            }
            foreach (OraAzienda oa in listOreAzi)
               if (oa != null)
                  oa.IsNew = false;
            return true;
         }
         catch (Exception ex)
         {
            ExceptionsLogManager.WriteLog(ex, "HandleData.SaveOreAzi");
            sbMsg.AppendLine(ex.Message);
            return false;
         }
      }

      /// <summary>
      /// True when the worker has company hours in progress: an azienda pair still to assign with the entry and no exit
      /// (with bSoloOggi, only one entered today). False also when the lookup fails (error in sbMsg).
      /// </summary>
      public bool ExistsOreAziendaInLav(int iOpeCod, bool bSoloOggi, StringBuilder sbMsg)
      {
         return ExistsOreBadge("OpeCod = @p0 AND TipoOre = 2 AND Stato = @p1 AND Inizio IS NOT NULL AND Fine IS NULL" +
                               (bSoloOggi ? " AND Inizio >= @p2" : ""),
                               sbMsg, iOpeCod, (int)StatoTimbratura.DaAssegnare, ToDb(DateTime.Today, DATETIME_FORMAT));
      }

      /// <summary>
      /// True when a clock-in with the reason exists: of the worker iOpeCod when bFiltraOperaio, of the job
      /// docAnno/docNumero when bFiltraCommessa, only among the pairs still to assign when bSoloDaAssegnare, only
      /// entered today when bSoloOggi. The clock-ins of both operating modes are in the same table, so
      /// bModalitaOperativaEsterna selects nothing more. False also when the lookup fails (error in sbMsg).
      /// </summary>
      public bool ExistsTimbratura(CausaleTimbratura causale, bool bFiltraOperaio, bool bFiltraCommessa, bool bSoloDaAssegnare,
                                   bool bSoloOggi, bool bModalitaOperativaEsterna, int iOpeCod, int iDocAnno, int iDocNumero,
                                   StringBuilder sbMsg)
      {
         StringBuilder where = new StringBuilder("Causale = @p0");
         if (bFiltraOperaio)
            where.Append(" AND OpeCod = @p1");
         if (bFiltraCommessa)
            where.Append(" AND DocAnno = @p2 AND DocNumero = @p3");
         if (bSoloDaAssegnare)
            where.Append(" AND Stato = @p4");
         if (bSoloOggi)
            where.Append(" AND Inizio >= @p5");
         return ExistsOreBadge(where.ToString(), sbMsg, (int)causale, iOpeCod, iDocAnno, iDocNumero,
                               (int)StatoTimbratura.DaAssegnare, ToDb(DateTime.Today, DATETIME_FORMAT));
      }

      /// <summary>
      /// Sets op.ExistsEntrataSenzaUscita: the worker has a presenza pair still to assign with the entry and no exit
      /// (with bSoloOggi, one entered today). Returns false when the lookup fails (error in sbMsg).
      /// </summary>
      public bool GetDataEntrataSenzaUscita(Operaio2 op, bool bSoloOggi, StringBuilder sbMsg)
      {
         int iLength = sbMsg.Length;
         op.ExistsEntrataSenzaUscita = ExistsOreBadge(
            "OpeCod = @p0 AND TipoOre = 0 AND Stato = @p1 AND Inizio IS NOT NULL AND Fine IS NULL" + (bSoloOggi ? " AND Inizio >= @p2" : ""),
            sbMsg, op.OpeCod, (int)StatoTimbratura.DaAssegnare, ToDb(DateTime.Today, DATETIME_FORMAT));
         return sbMsg.Length == iLength;
      }

      private bool ExistsOreBadge(string strWhere, StringBuilder sbMsg, params object[] values)
      {
         try
         {
            return Db.Scalar(DbTarget.Oltre, "SELECT EXISTS (SELECT 1 FROM OreBadge WHERE " + strWhere + ")", values) is long l && l != 0;
         }
         catch (Exception ex)
         {
            ExceptionsLogManager.WriteLog(ex, "HandleData.ExistsOreBadge");
            sbMsg.AppendLine(ex.Message);
            return false;
         }
      }

      /// <summary>
      /// Writes the presence hours not yet exported to the attendance system Selesta, as entry ('E') and exit ('U')
      /// clock-ins with the worker's badge code, into the table strTabella ("" = SelestaTimbrature) of the database
      /// strDatabase of the server strServer (here the SQLite file strDatabase.db in the folder strServer; user and
      /// password have no use for it). The exported hours are marked, so each is written once. The outcome is in sbMsg.
      /// </summary>
      public bool ExportToSelesta(string strServer, string strUser, string strPassword, string strDatabase, string strTabella, StringBuilder sbMsg)
      {
         if (strTabella == null || strTabella.Length == 0)
            strTabella = "SelestaTimbrature";
         try
         {
            var rows = Db.Query(DbTarget.Oltre,
               "SELECT p.OprKey, o.OpeCod, p.DataTimbrature, p.OraEntrata, p.MinEntrata, p.OraUscita, p.MinUscita " +
               "FROM OrePresenza p JOIN Operai o ON o.OpeKey = p.OpeKey WHERE p.Esportata = 0 AND p.DataTimbrature IS NOT NULL ORDER BY p.DataTimbrature, p.OprKey",
               rdr => new
               {
                  OprKey = rdr.GetInt64(0),
                  Badge = rdr.GetInt32(1),
                  Data = DateTime.Parse(rdr.GetString(2), CultureInfo.InvariantCulture),
                  Entrata = rdr.IsDBNull(3) ? (TimeSpan?)null : new TimeSpan(rdr.GetInt32(3), rdr.IsDBNull(4) ? 0 : rdr.GetInt32(4), 0),
                  Uscita = rdr.IsDBNull(5) ? (TimeSpan?)null : new TimeSpan(rdr.GetInt32(5), rdr.IsDBNull(6) ? 0 : rdr.GetInt32(6), 0)
               });
            if (rows.Count == 0)
            {
               sbMsg.Append(Res.USRMSGTXT_SELESTA_NIENTE);
               return true;
            }
            string strFile = Path.Combine(Path.GetFullPath(strServer != null && strServer.Length > 0 ? strServer : "."), strDatabase + HandleDb.DbFileExtension);
            int iCount = 0;
            using (SqliteConnection conn = HandleDb.OpenFile(strFile))
            using (SqliteTransaction tr = conn.BeginTransaction())
            {
               string strTab = "\"" + strTabella.Replace("\"", "\"\"") + "\"";
               HandleDb.Exec(tr, "CREATE TABLE IF NOT EXISTS " + strTab + " (Badge INTEGER NOT NULL, DataOra TEXT NOT NULL, Verso TEXT NOT NULL)");
               foreach (var row in rows)
               {
                  if (row.Entrata != null)
                  {
                     HandleDb.Exec(tr, "INSERT INTO " + strTab + " (Badge, DataOra, Verso) VALUES (@p0, @p1, 'E')", row.Badge, ToDb(row.Data.Date + row.Entrata.Value, DATETIME_FORMAT));
                     iCount++;
                  }
                  if (row.Uscita != null)
                  {
                     // A pair keeps the entry's date: an exit earlier than its entry (a night shift) is on the next day.
                     DateTime dtUscita = row.Data.Date.AddDays(row.Uscita < row.Entrata ? 1 : 0) + row.Uscita.Value;
                     HandleDb.Exec(tr, "INSERT INTO " + strTab + " (Badge, DataOra, Verso) VALUES (@p0, @p1, 'U')", row.Badge, ToDb(dtUscita, DATETIME_FORMAT));
                     iCount++;
                  }
               }
               tr.Commit();
            }
            using (SqliteConnection conn = Db.Open(DbTarget.Oltre))
            using (SqliteTransaction tr = conn.BeginTransaction())
            {
               foreach (var row in rows)
                  HandleDb.Exec(tr, "UPDATE OrePresenza SET Esportata = 1 WHERE OprKey = @p0", row.OprKey);
               tr.Commit();
            }
            sbMsg.Append(Res.USRMSGTXT_SELESTA_EXPORT_OK.Replace(Res.APPSTR_PLACEHOLDER_PARAM1, iCount.ToString())
                                                       .Replace(Res.APPSTR_PLACEHOLDER_PARAM2, strDatabase));
            return true;
         }
         catch (Exception ex)
         {
            ExceptionsLogManager.WriteLog(ex, "HandleData.ExportToSelesta");
            sbMsg.AppendLine(ex.Message);
            return false;
         }
      }
   }
}
