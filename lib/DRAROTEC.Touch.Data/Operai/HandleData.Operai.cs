/*
 * Loads workers and tasks from the Oltre database into collections that are cleared and refilled
 * in place, saves them back, and reads and writes their correspondence rows in the TouchFlow
 * database. Worker and task rows are mapped by column position, so each SELECT column list and its
 * reader must change together. Correspondences are fetched once per call and then split in memory
 * among the workers by OpeKey, which each row holds in CorrId1 as text. Every public method
 * catches its exceptions, appends the message to sbMsg and returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;
using DRAROTEC.Touch.Data.Utility;
using Res = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.Data
{
   /// <summary>Operai e mansioni (Oltre) e le loro corrispondenze per terminale e per reparto (TouchFlow).</summary>
   public partial class HandleData
   {
      /// <summary>
      /// The column order here is the index order ReadOperaio reads, from OpeKey at 0 to Foto at
      /// 20; the LEFT JOIN gives a worker with no matching task an empty AttOpeDescr instead of
      /// NULL.
      /// </summary>
      internal const string OperaiColumns = "OpeKey, OpeCod, OpeNome, Indirizzo, Citta, CodFisc, DataNascita, DataAssunzione, PercOreProd, " +
                                            "IsOperaio, IsImpiegato, Pin, Coniugato, ConiugeACarico, NumFigli, NumFigliACarico, Telefono, " +
                                            "Cellulare, O.AttOpeKey, IFNULL(A.AttOpeDescr, ''), Foto " +
                                            "FROM Operai O LEFT JOIN AttivitaOperai A ON A.AttOpeKey = O.AttOpeKey";
      /// <summary>
      /// Dates are stored as text in this invariant format; ReadDate and DateValue both depend on
      /// it.
      /// </summary>
      private const string DateFormat = "yyyy-MM-dd";

      /// <summary>
      /// These collections are never replaced, only cleared and refilled, so whatever holds a
      /// reference to them sees each reload.
      /// </summary>
      public Operai OperaiList { get; private set; } = new Operai();
      public CAttivitaOperaiList AttivitaOperaiList { get; private set; } = new CAttivitaOperaiList();
      public CAttivitaBaseList AttivitaBaseList { get; private set; } = new CAttivitaBaseList();

      /// <summary>
      /// The two loads run one after the other whatever the first returns; their messages collect
      /// in the same sbMsg.
      /// </summary>
      partial void PreLoadOperaiMansioni(bool bModalitaOperativaEsterna, StringBuilder sbMsg)
      {
         LoadAllMansioni(sbMsg);
         LoadOperai(LoadTypes.ALL, "", bModalitaOperativaEsterna, sbMsg);
      }

      #region Operai
      /// <summary>Reloads the workers not deleted, by name. The list is the same for every operating mode.</summary>
      public bool LoadOperai(LoadTypes loadType, string strNome, bool bModalitaOperativaEsterna, StringBuilder sbMsg)
      {
         try
         {
            // The query runs into a separate list before OperaiList is touched, so a failing query
            // or a date that does not parse leaves the current workers in place.
            List<Operaio2> list = Db.Query(DbTarget.Oltre, "SELECT " + OperaiColumns + " WHERE O.IsCancellato = 0 ORDER BY OpeNome",
                                           r => ReadOperaio(r, new Operaio2(false), Db));
            OperaiList.Clear();
            foreach (Operaio2 op in list)
               OperaiList.Add(op);
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>
      /// Fills the given object instead of creating one, so it can reuse an existing worker; the
      /// photo bytes go to both OpeFotoData and ItemImageSource as the same array.
      /// </summary>
      internal static Operaio2 ReadOperaio(SqliteDataReader r, Operaio2 op, HandleDb db)
      {
         op.Db = db;
         op.OpeKey = r.GetInt32(0);
         op.OpeCod = r.GetInt32(1);
         op.OpeNome = r.GetString(2);
         op.OpeIndirizzo = r.GetString(3);
         op.OpeCitta = r.GetString(4);
         op.OpeCodFisc = r.GetString(5);
         // A date not in yyyy-MM-dd makes ParseExact throw, which fails the whole load in
         // LoadOperai.
         op.OpeDataNascita = ReadDate(r, 6);
         op.OpeDataAssunzione = ReadDate(r, 7);
         op.OpePercOreProd = r.GetInt32(8);
         op.OpeIsOperaio = r.GetBoolean(9);
         op.OpeIsImpiegato = r.GetBoolean(10);
         op.OpePin = r.GetString(11);
         op.OpeConiugato = r.GetBoolean(12);
         op.OpeConiugeACarico = r.GetBoolean(13);
         op.OpeNumFigli = r.GetInt32(14);
         op.OpeNumFigliACarico = r.GetInt32(15);
         op.OpeTelefono = r.GetString(16);
         op.OpeCellulare = r.GetString(17);
         op.AttOpeKey = r.GetInt32(18);
         op.AttOpeDescr = r.GetString(19);
         // Foto is a BLOB that may be NULL; a worker without a photo gets null for both the data
         // and the image.
         op.OpeFotoData = r.IsDBNull(20) ? null : (byte[])r[20];
         op.ItemImageSource = op.OpeFotoData;
         op.IsNew = false;
         return op;
      }

      private static DateTime? ReadDate(SqliteDataReader r, int i)
      {
         return r.IsDBNull(i) ? (DateTime?)null : DateTime.ParseExact(r.GetString(i), DateFormat, CultureInfo.InvariantCulture);
      }

      private static object DateValue(DateTime? date)
      {
         // No date gives null, so the column gets no date rather than a default one.
         return date.HasValue ? date.Value.ToString(DateFormat, CultureInfo.InvariantCulture) : null;
      }

      /// <summary>
      /// Inserts a new worker (his badge code is the next free one when not given) or updates him; IsCancellato marks
      /// him deleted. The correspondences held for a new worker take his new key.
      /// </summary>
      public bool Save(Operaio2 op, StringBuilder sbMsg)
      {
         try
         {
            // Deleting only sets the flag; the worker's correspondence rows are left as they are.
            if (op.IsCancellato)
            {
               Db.Exec(DbTarget.Oltre, "UPDATE Operai SET IsCancellato = 1 WHERE OpeKey = @p0", op.OpeKey);
               return true;
            }
            // The array positions are the parameter numbers: OpeCod is @p18 and OpeKey @p19; the
            // UPDATE skips @p18, so an existing worker's badge code never changes here.
            object[] values = { op.OpeNome, op.OpeIndirizzo, op.OpeCitta, op.OpeCodFisc, DateValue(op.OpeDataNascita),
                                DateValue(op.OpeDataAssunzione), op.OpePercOreProd, op.OpeIsOperaio, op.OpeIsImpiegato, op.OpePin,
                                op.OpeConiugato, op.OpeConiugeACarico, op.OpeNumFigli, op.OpeNumFigliACarico, op.OpeTelefono,
                                op.OpeCellulare, op.AttOpeKey, op.OpeFotoData, op.OpeCod, op.OpeKey };
            if (op.IsNew || op.OpeKey == 0)
            {
               // With OpeCod 0 and a highest code of 41 in the table, the CASE stores 42; a given
               // code above zero is kept as it is.
               op.OpeKey = Convert.ToInt32(Db.Scalar(DbTarget.Oltre,
                  "INSERT INTO Operai (OpeNome, Indirizzo, Citta, CodFisc, DataNascita, DataAssunzione, PercOreProd, IsOperaio, IsImpiegato, " +
                  "Pin, Coniugato, ConiugeACarico, NumFigli, NumFigliACarico, Telefono, Cellulare, AttOpeKey, Foto, OpeCod) " +
                  "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, " +
                  "CASE WHEN @p18 > 0 THEN @p18 ELSE (SELECT IFNULL(MAX(OpeCod), 0) + 1 FROM Operai) END); SELECT last_insert_rowid();",
                  values));
               // The code chosen inside the INSERT is read back, because only the new key comes
               // out of last_insert_rowid.
               op.OpeCod = Convert.ToInt32(Db.Scalar(DbTarget.Oltre, "SELECT OpeCod FROM Operai WHERE OpeKey = @p0", op.OpeKey));
               op.IsNew = false;
               op.Db = Db;
               // Correspondences added before the worker had a key are given the new OpeKey as
               // Id1, so a later Save of those lists writes rows that point at him.
               foreach (CCorrispondenzaId corr in op.MansioniPerOperaioPerTerminale.Concat(op.LavorazioniPerOperaioPerTerminale)
                                                                                      .Concat(op.MansioniPerOperaioPerReparto))
                  corr.CorrId1 = op.OpeKey.ToString();
            }
            else
               Db.Exec(DbTarget.Oltre,
                  "UPDATE Operai SET OpeNome = @p0, Indirizzo = @p1, Citta = @p2, CodFisc = @p3, DataNascita = @p4, DataAssunzione = @p5, " +
                  "PercOreProd = @p6, IsOperaio = @p7, IsImpiegato = @p8, Pin = @p9, Coniugato = @p10, ConiugeACarico = @p11, NumFigli = @p12, " +
                  "NumFigliACarico = @p13, Telefono = @p14, Cellulare = @p15, AttOpeKey = @p16, Foto = @p17 WHERE OpeKey = @p19",
                  values);
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>The workers, those ticked (HaCorrispondenze) first.</summary>
      public List<Operaio2> GetOperaiOrderedByCorrStatus()
      {
         // OrderByDescending is stable, so inside each group the workers keep the name order of
         // LoadOperai.
         return OperaiList.Where(op => op != null).OrderByDescending(op => op.HaCorrispondenze).ToList();
      }
      #endregion

      #region Mansioni
      /// <summary>
      /// ReadMansione reads these columns by position; B.Icona may be NULL when the task has no
      /// base activity or no icon.
      /// </summary>
      private const string MansioniColumns = "A.AttOpeKey, A.AttOpeCod, A.AttOpeDescr, A.AttBaseCod, IFNULL(B.AttBaseDescr, ''), B.Icona " +
                                             "FROM AttivitaOperai A LEFT JOIN AttivitaBase B ON B.AttBaseCod = A.AttBaseCod";

      /// <summary>Reloads the base activities and the tasks not deleted.</summary>
      public bool LoadAllMansioni(StringBuilder sbMsg)
      {
         try
         {
            // Both queries finish before either list is cleared, so a failure leaves both lists as
            // they were.
            List<CAttivitaBase> listBase = Db.Query(DbTarget.Oltre, "SELECT AttBaseCod, AttBaseDescr, Icona FROM AttivitaBase ORDER BY AttBaseDescr",
               r => new CAttivitaBase { AttBaseCod = r.GetInt32(0), AttBaseDescr = r.GetString(1), ItemImageSource = r.IsDBNull(2) ? null : r[2] });
            List<AttivitaOperai> list = Db.Query(DbTarget.Oltre, "SELECT " + MansioniColumns + " WHERE A.IsCancellato = 0 ORDER BY A.AttOpeCod",
                                                 r => ReadMansione(r, new AttivitaOperai()));
            AttivitaBaseList.Clear();
            foreach (CAttivitaBase attBase in listBase)
               AttivitaBaseList.Add(attBase);
            AttivitaOperaiList.Clear();
            foreach (AttivitaOperai att in list)
               AttivitaOperaiList.Add(att);
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>
      /// Writes into the given task through its setters, so AttOpeDescr and AttBaseCod raise
      /// PropertyChanged on an object already shown.
      /// </summary>
      private static AttivitaOperai ReadMansione(SqliteDataReader r, AttivitaOperai att)
      {
         att.AttOpeKey = r.GetInt32(0);
         att.AttOpeCod = r.GetInt32(1);
         att.AttOpeDescr = r.GetString(2);
         att.AttBaseCod = r.GetInt32(3);
         att.AttBaseDescr = r.GetString(4);
         att.ItemImageSource = r.IsDBNull(5) ? null : r[5];
         return att;
      }

      /// <summary>Reads the task again; false, with the message, when it has been deleted.</summary>
      public bool ReLoadMansione(AttivitaOperai att, StringBuilder sbMsg)
      {
         try
         {
            // Reading into att itself refreshes the shown task in place; no row (deleted or
            // missing) gives a count of zero.
            if (Db.Query(DbTarget.Oltre, "SELECT " + MansioniColumns + " WHERE A.AttOpeKey = @p0 AND A.IsCancellato = 0",
                         r => ReadMansione(r, att), att.AttOpeKey).Count > 0)
               return true;
            sbMsg.Append(Res.USRMSGTXT_DATO_NON_TROVATO.Replace(Res.APPSTR_PLACEHOLDER_PARAM1, att.AttOpeDescr));
            return false;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>Inserts a new task (with the next code after the predefined ones 1-8) or updates it; IsCancellato marks it deleted.</summary>
      public bool Save(AttivitaOperai att, StringBuilder sbMsg)
      {
         try
         {
            if (att.IsCancellato)
               Db.Exec(DbTarget.Oltre, "UPDATE AttivitaOperai SET IsCancellato = 1 WHERE AttOpeKey = @p0", att.AttOpeKey);
            else if (att.AttOpeKey == 0)
            {
               // The code counts deleted tasks too and never goes below 9: on an empty table
               // MAX(0, 8) + 1 gives 9, and with 12 as the highest code the new one is 13.
               att.AttOpeKey = Convert.ToInt32(Db.Scalar(DbTarget.Oltre,
                  "INSERT INTO AttivitaOperai (AttOpeCod, AttOpeDescr, AttBaseCod) " +
                  "VALUES ((SELECT MAX(IFNULL(MAX(AttOpeCod), 0), 8) + 1 FROM AttivitaOperai), @p0, @p1); SELECT last_insert_rowid();",
                  att.AttOpeDescr, att.AttBaseCod));
               // The code is read back because it is computed inside the INSERT.
               att.AttOpeCod = Convert.ToInt32(Db.Scalar(DbTarget.Oltre, "SELECT AttOpeCod FROM AttivitaOperai WHERE AttOpeKey = @p0", att.AttOpeKey));
            }
            else
               Db.Exec(DbTarget.Oltre, "UPDATE AttivitaOperai SET AttOpeDescr = @p0, AttBaseCod = @p1 WHERE AttOpeKey = @p2",
                       att.AttOpeDescr, att.AttBaseCod, att.AttOpeKey);
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>The tasks, those ticked (HaCorrispondenze) first.</summary>
      public List<AttivitaOperai> GetMansioniOrderedByCorrStatus()
      {
         // The stable sort keeps the AttOpeCod order inside each group.
         return AttivitaOperaiList.Where(att => att != null).OrderByDescending(att => att.HaCorrispondenze).ToList();
      }
      #endregion

      #region Corrispondenze
      /// <summary>Fills the list with the rows of the association that have the ids given (an empty id: any).</summary>
      public bool LoadCorrispondenze(CCorrispondenzaIdList listCorr, CorrAssociazioneTypes tipo, string strId0, string strId1, string strId2, StringBuilder sbMsg)
      {
         try
         {
            // The list is filled only after the query succeeds, so a failing query leaves it
            // unchanged.
            List<CCorrispondenzaId> list = QueryCorr(tipo, strId0, strId1, strId2);
            listCorr.Clear();
            foreach (CCorrispondenzaId corr in list)
               listCorr.Add(corr);
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>
      /// Fills the correspondences of every worker: AssociazioneOperaioTerm his task and job rows of the terminal
      /// strId (ticked when he has any); AssociazioneOperaioMansione his task rows of the terminal; the worker-job
      /// association his rows of the job strId (DocCod) on every terminal; MANSIONI_OPERAI_X_REPARTO his task rows of
      /// the department strId. The last two tick the workers that have rows.
      /// </summary>
      public bool LoadCorrispondenzeOperai(CorrAssociazioneTypes tipo, string strId, StringBuilder sbMsg)
      {
         try
         {
            // For the worker-job association strId is a DocCod, so it filters Id2 and Id0 stays
            // empty to match every terminal; for the other kinds strId filters Id0.
            bool bPerLavoro = tipo == CorrAssociazioneTypes.OPERAIO_LAVORAZIONI;
            // One query serves all the workers; for AssociazioneOperaioTerm GetTipiWhere widens it
            // to task rows and job rows together.
            List<CCorrispondenzaId> list = QueryCorr(tipo, bPerLavoro ? "" : strId, "", bPerLavoro ? strId : "");
            foreach (Operaio2 op in OperaiList)
            {
               if (op == null)
                  continue;
               string strOpeKey = op.OpeKey.ToString();
               // Rows are matched to a worker by kind and by Id1 equal to his OpeKey as text.
               Func<CorrAssociazioneTypes, IEnumerable<CCorrispondenzaId>> rows = t => list.Where(c => c.Tipo == t && c.CorrId1 == strOpeKey);
               switch (tipo)
               {
                  case CorrAssociazioneTypes.AssociazioneOperaioTerm:
                     Fill(op.MansioniPerOperaioPerTerminale, rows(CorrAssociazioneTypes.OPERAIO_DALTO_ATTIVITA));
                     Fill(op.LavorazioniPerOperaioPerTerminale, rows(CorrAssociazioneTypes.OPERAIO_LAVORAZIONI));
                     op.HaCorrispondenze = op.MansioniPerOperaioPerTerminale.Count + op.LavorazioniPerOperaioPerTerminale.Count > 0;
                     break;
                  // This case fills the task rows but leaves HaCorrispondenze as it was.
                  case CorrAssociazioneTypes.OPERAIO_DALTO_ATTIVITA:
                     Fill(op.MansioniPerOperaioPerTerminale, rows(tipo));
                     break;
                  case CorrAssociazioneTypes.OPERAIO_LAVORAZIONI:
                     Fill(op.LavorazioniPerOperaioPerTerminale, rows(tipo));
                     op.HaCorrispondenze = op.LavorazioniPerOperaioPerTerminale.Count > 0;
                     break;
                  case CorrAssociazioneTypes.MANSIONI_OPERAI_X_REPARTO:
                     Fill(op.MansioniPerOperaioPerReparto, rows(tipo));
                     op.HaCorrispondenze = op.MansioniPerOperaioPerReparto.Count > 0;
                     break;
                  // Any other kind, REPARTI_TERMINALI for example, throws on the first worker
                  // before any list is filled and ends as false with the message; with no workers
                  // the call returns true.
                  default:
                     throw new ArgumentException(tipo.ToString());
               }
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
      /// Clears and refills the worker's own list, so it stays the same object and only its content
      /// changes.
      /// </summary>
      private static void Fill(CCorrispondenzaIdList listCorr, IEnumerable<CCorrispondenzaId> rows)
      {
         listCorr.Clear();
         foreach (CCorrispondenzaId corr in rows)
            listCorr.Add(corr);
      }

      private List<CCorrispondenzaId> QueryCorr(CorrAssociazioneTypes tipo, string strId0, string strId1, string strId2)
      {
         List<object> values = new List<object>();
         // The ids get parameter numbers after the kind values: AssociazioneOperaioTerm with Id0
         // "3" gives "Tipo IN (@p0, @p1) AND Id0 = @p2" with values 2, 3 and "3".
         StringBuilder sbSql = new StringBuilder("SELECT Tipo, Id0, Id1, Id2 FROM CorrispondenzeId WHERE ").Append(DataUtility.GetTipiWhere(tipo, values));
         string[] ids = { strId0, strId1, strId2 };
         for (int i = 0; i < ids.Length; i++)
         {
            // An empty id adds no filter on that column, so it matches any value.
            if (ids[i].IsEmpty())
               continue;
            sbSql.Append(" AND Id").Append(i).Append(" = @p").Append(values.Count);
            values.Add(ids[i]);
         }
         // These rows come from the TouchFlow database, while the workers and tasks come from
         // Oltre.
         return Db.Query(DbTarget.Touch, sbSql.ToString(),
                         r => new CCorrispondenzaId((CorrAssociazioneTypes)r.GetInt32(0), r.GetString(1), r.GetString(2), r.GetString(3)),
                         values.ToArray());
      }

      /// <summary>Writes the rows of the list (a row already there stays once).</summary>
      public bool Save(CCorrispondenzaIdList listCorr, StringBuilder sbMsg)
      {
         try
         {
            // All rows are written in one transaction; an exception before Commit leaves it
            // uncommitted, and disposing it rolls the inserts back.
            using (SqliteConnection conn = Db.OpenTouch())
            using (SqliteTransaction tr = conn.BeginTransaction())
            {
               foreach (CCorrispondenzaId corr in listCorr)
               {
                  // Null entries are skipped; rows of the table not in the list are not removed,
                  // deletion goes through DeleteCorrId.
                  if (corr == null)
                     continue;
                  using (SqliteCommand cmd = HandleDb.Command(tr, "INSERT OR IGNORE INTO CorrispondenzeId (Tipo, Id0, Id1, Id2) VALUES (@p0, @p1, @p2, @p3)",
                                                              (int)corr.Tipo, corr.CorrId0, corr.CorrId1, corr.CorrId2))
                  {
                     cmd.ExecuteNonQuery();
                  }
               }
               tr.Commit();
            }
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>Runs a delete command of DataUtility.GetCorrIdSqlCmd: its values are bound as @p0, @p1, ...</summary>
      public bool DeleteCorrId(string strSqlCmd, StringBuilder sbMsg)
      {
         try
         {
            // The first part is the SQL and every other part a value in @p order; the values come
            // back as strings, for example the kind 4 as "4".
            string[] parts = strSqlCmd.Split(DataUtility.CmdValuesSeparator);
            Db.Exec(DbTarget.Touch, parts[0], parts.Skip(1).ToArray<object>());
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }
      #endregion
   }
}
