/*
 * Loads, reloads and saves jobs, with their vehicles and clients, in the Oltre SQLite database
 * through Db and HandleDb, and derives each job's departments from the TipologieLav and Reparti
 * registries. Load, ReLoadCommessa and the vehicle and client searches build parameterized SQL and
 * map each row through ReadCommessa, ReadVeicoloLav and ReadClienteLav, which read columns by
 * fixed position. Save writes client, vehicle and job in one transaction and then refreshes the
 * job's departments. TerminaCommessa and SpostaInReparto are the database side of Commessa's
 * methods of the same names. Most methods catch exceptions, log them through FailLav and return
 * false with the message appended to sbMsg.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

using DRAROTEC.Common.Sys;
using Resx = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.Data
{
   /// <summary>The jobs (Commesse, with their vehicles and clients) of the Oltre database: Schema/Oltre.Lavorazioni.sql.</summary>
   public partial class HandleData
   {
      /// <summary>
      /// Dates are stored as text in this fixed-width format, and ToDbLav and FromDbLav must use
      /// the same one, since ParseExact throws on any other; because it is fixed-width and runs
      /// from year to second, text comparison in SQL orders dates correctly.
      /// </summary>
      private const string LavDateFormat = "yyyy-MM-dd HH:mm:ss";
      private const string DefaultOrderCommesse = "DataEntrata DESC";
      /// <summary>
      /// Accepts only comma-separated names made of letters, each with an optional ASC or DESC. For
      /// example "DataEntrata DESC, PraCod" matches, but "c.PraCod" or a name with digits or
      /// underscores does not.
      /// </summary>
      private static readonly Regex s_rxOrderBy = new Regex(@"^\s*[A-Za-z]+(\s+(ASC|DESC))?(\s*,\s*[A-Za-z]+(\s+(ASC|DESC))?)*\s*$", RegexOptions.IgnoreCase);

      /// <summary>
      /// Column positions are fixed: 0 to 10 are the job, 11 to 16 the vehicle and 17 to 21 the
      /// client, and ReadCommessa reads by these positions, so a change in the list must move its
      /// indices too. The client is joined through the job's CliCod, not through the vehicle's.
      /// </summary>
      private const string CommesseSelect =
         "SELECT c.DocCod, c.DocAnno, c.DocNumero, c.PraCod, c.StatoPratica, c.CuboMagnetico, c.DataEntrata, c.DataPrevistaConsegna, " +
         "c.TipoLavCod, c.RepCodCurrent, c.RepOrderNumber, v.VeiCod, v.Targa, v.Descrizione, v.Colore, v.TipoSmalto, v.CliCod, " +
         "k.CliCod, k.CliCognome, k.CliNome, k.CliTelefono, k.CliCellulare " +
         "FROM Commesse c LEFT JOIN Veicoli v ON v.VeiCod = c.VeiCod LEFT JOIN Clienti k ON k.CliCod = c.CliCod";

      /// <summary>
      /// Kept per HandleData instance across loads; Load reads it only when asked to apply the
      /// filters.
      /// </summary>
      public FiltriLavorazioni FiltriLavorazioni { get; private set; } = new FiltriLavorazioni();

      partial void PreLoadLavorazioni(StringBuilder sbMsg)
      {
         // The locks live in the Oltre database in use.
         BLL.Instance.Db = Db;
      }

      /// <summary>
      /// Loads into commesse (in its order) the jobs of the pratica iDocAnno/iDocNumero (0 = any), at most iMaxRows
      /// (0 = all); ONLY_WITH_COMMESSE_PRODUZIONI_CODES takes only the jobs in progress. With bApplicaFiltri only the
      /// jobs that FiltriLavorazioni lets through. bAggiungi keeps the jobs already in the list; bCaricaAnagrafiche
      /// fills vehicle and client. iRowsLoaded is the number loaded, iRowsCount the number that match.
      /// </summary>
      public bool Load(LoadTypes eLoadType, int iDocAnno, int iDocNumero, Commesse commesse, bool bAggiungi, bool bApplicaFiltri, int iMaxRows,
                       out int iRowsLoaded, out int iRowsCount, StringBuilder sbMsg, bool bCaricaAnagrafiche = true)
      {
         // The outputs start at zero, so a failure before the queries returns zero counts.
         iRowsLoaded = 0;
         iRowsCount = 0;
         // Without bAggiungi the list is emptied before querying, so on a failure it stays empty.
         if (!bAggiungi)
            commesse.Clear();
         // Each condition names its parameter @p plus the current count before its value is added,
         // so every name matches the value's position: with a year and
         // ONLY_WITH_COMMESSE_PRODUZIONI_CODES the year is @p0 and the state @p1.
         List<object> values = new List<object>();
         List<string> where = new List<string>();
         if (iDocAnno != 0) { where.Add("c.DocAnno = @p" + values.Count); values.Add(iDocAnno); }
         if (iDocNumero != 0) { where.Add("c.DocNumero = @p" + values.Count); values.Add(iDocNumero); }
         // When the filters also set a state, both state conditions are joined with AND.
         if (eLoadType == LoadTypes.ONLY_WITH_COMMESSE_PRODUZIONI_CODES) { where.Add("c.StatoPratica = @p" + values.Count); values.Add(Resx.APPSTR_LAV_IN_CORSO); }
         if (bApplicaFiltri)
         {
            FiltriLavorazioni f = FiltriLavorazioni;
            // A disabled date filter adds nothing, and a missing bound leaves that side open.
            if (f.IsEnabledDataEntrataFilter && f.DataEntrataDal.HasValue) { where.Add("c.DataEntrata >= @p" + values.Count); values.Add(ToDbLav(f.DataEntrataDal.Value.Date)); }
            // The end day is included: it becomes midnight of the next day, compared with a strict
            // less-than.
            if (f.IsEnabledDataEntrataFilter && f.DataEntrataAl.HasValue) { where.Add("c.DataEntrata < @p" + values.Count); values.Add(ToDbLav(f.DataEntrataAl.Value.Date.AddDays(1))); }
            // The typed plate text may appear anywhere in the plate; LIKE in SQLite ignores case
            // for ASCII letters.
            if (f.Targa.IsNotEmpty()) { where.Add("v.Targa LIKE @p" + values.Count); values.Add("%" + f.Targa + "%"); }
            if (f.StatoPratica.IsNotEmpty()) { where.Add("c.StatoPratica = @p" + values.Count); values.Add(f.StatoPratica); }
         }
         // No conditions leave the query without a WHERE clause.
         string strWhere = where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "";
         // The order is an ORDER BY of columns of Commesse (LoadDefaultOrderCommesse): anything else is not used.
         string strOrder = s_rxOrderBy.IsMatch(commesse.OrderBy) ? commesse.OrderBy : DefaultOrderCommesse;
         // Each column gets the "c." prefix, so "DataEntrata DESC, PraCod" becomes "c.DataEntrata
         // DESC, c.PraCod".
         strOrder = string.Join(", ", strOrder.Split(',').Select(s => "c." + s.Trim()));
         try
         {
            // The count uses the same WHERE and parameters but joins only Veicoli, the one joined
            // table the conditions refer to. It runs before the limit is added to values.
            iRowsCount = System.Convert.ToInt32(Db.Scalar(DbTarget.Oltre, "SELECT COUNT(*) FROM Commesse c LEFT JOIN Veicoli v ON v.VeiCod = c.VeiCod" + strWhere + ";", values.ToArray()));
            // In SQLite a LIMIT of -1 means no limit, so iMaxRows 0 loads every matching row. The
            // limit parameter is the last one, at index values.Count - 1.
            values.Add(iMaxRows > 0 ? iMaxRows : -1);
            List<Commessa> list = Db.Query(DbTarget.Oltre, CommesseSelect + strWhere + " ORDER BY " + strOrder + " LIMIT @p" + (values.Count - 1) + ";",
                                           rdr => ReadCommessa(rdr, bCaricaAnagrafiche), values.ToArray());
            foreach (Commessa c in list)
            {
               // The owner lets TerminaLavorazioni remove the job from this list later.
               c.m_Owner = commesse;
               // Jobs are added one at a time, so each addition raises its own change notification
               // on the observable list.
               commesse.Add(c);
            }
            // With 120 matching jobs and iMaxRows 50, iRowsLoaded is 50 and iRowsCount 120.
            iRowsLoaded = list.Count;
            return true;
         }
         catch (Exception ex)
         {
            // If the count succeeded and the main query failed, iRowsCount keeps the count while
            // iRowsLoaded stays 0.
            return FailLav(ex, sbMsg);
         }
      }

      /// <summary>Reads the job again from the database: true done, false it no longer exists, null error (in sbMsg).</summary>
      public bool? ReLoadCommessa(Commessa COMMESSA, StringBuilder sbMsg)
      {
         try
         {
            // The job is looked up by its work-sheet code, which Save gives to a new job.
            Commessa c = Db.Query(DbTarget.Oltre, CommesseSelect + " WHERE c.DocCod = @p0;", rdr => ReadCommessa(rdr, true), COMMESSA.SchedaLavori.DocCod).FirstOrDefault();
            if (c == null)
               return false;
            // Values are copied onto the existing object rather than replacing it, so whatever is
            // bound to COMMESSA sees the change through PropertyChanged. SchedaLavori, Fotografie
            // and the job-level lock flags are kept; only the sheet's year and number are
            // refreshed.
            COMMESSA.PraCod = c.PraCod;
            COMMESSA.StatoPratica = c.StatoPratica;
            COMMESSA.CuboMagnetico = c.CuboMagnetico;
            COMMESSA.DataEntrata = c.DataEntrata;
            COMMESSA.DataPrevistaConsegna = c.DataPrevistaConsegna;
            COMMESSA.TipoLavCod = c.TipoLavCod;
            COMMESSA.RepCodCurrent = c.RepCodCurrent;
            COMMESSA.RepOrderNumber = c.RepOrderNumber;
            COMMESSA.Reparto = c.Reparto;
            COMMESSA.RepartiPerTipologiaLav = c.RepartiPerTipologiaLav;
            COMMESSA.RepartiInSequenza = c.RepartiInSequenza;
            COMMESSA.Veicolo = c.Veicolo;
            // The reloaded client keeps the lock state that the lock just found.
            c.Cliente.IsLockedByMe = COMMESSA.Cliente.IsLockedByMe;
            c.Cliente.IsLockedByAnotherUser = COMMESSA.Cliente.IsLockedByAnotherUser;
            COMMESSA.Cliente = c.Cliente;
            COMMESSA.SchedaLavori.DocAnno = c.SchedaLavori.DocAnno;
            COMMESSA.SchedaLavori.DocNumero = c.SchedaLavori.DocNumero;
            COMMESSA.m_HandleData = this;
            // The job exists in the database again, so any earlier deleted mark is cleared.
            COMMESSA.IsDeleted = false;
            return true;
         }
         catch (Exception ex)
         {
            FailLav(ex, sbMsg);
            // Null keeps a failed read apart from a job that no longer exists (false).
            return null;
         }
      }

      /// <summary>
      /// Saves the job (a new one gets its pratica number and DocCod); with bSalvaAnagrafiche also its client and
      /// vehicle, which are created when new. A job, client or existing vehicle that another user holds locked is not written.
      /// </summary>
      public bool Save(Commessa COMMESSA, StringBuilder sbMsg, bool bSalvaAnagrafiche)
      {
         // A new job has no row to protect yet, so only an existing one is refused; the check runs
         // before any connection is opened.
         if (COMMESSA.IsLockedPraticaByAnotherUser && !COMMESSA.IsNew)
         {
            sbMsg.Append(Resx.USRMSGTXT_STOP_DATI_LOCKED);
            return false;
         }
         try
         {
            // Client, vehicle and job are written on one connection in one transaction; if
            // anything throws before Commit, disposing the transaction rolls back every write.
            using (SqliteConnection conn = Db.Open(DbTarget.Oltre))
            using (SqliteTransaction tx = conn.BeginTransaction())
            {
               Cliente cli = COMMESSA.Cliente;
               Veicolo vei = COMMESSA.Veicolo;
               if (bSalvaAnagrafiche)
               {
                  // A new client is inserted only when it has a surname or a name; otherwise it
                  // keeps an empty CliCod and the job is stored with a NULL client.
                  if (cli.IsNew && (cli.CliCognome.Length > 0 || cli.CliNome.Length > 0))
                     cli.CliCod = HandleDb.Scalar(tx, "INSERT INTO Clienti (CliCognome, CliNome, CliTelefono, CliCellulare) VALUES (@p0, @p1, @p2, @p3); SELECT last_insert_rowid();",
                                       cli.CliCognome, cli.CliNome, cli.CliTelefono, cli.CliCellulare).ToString();
                  else if (!cli.IsNew && !cli.IsLockedByAnotherUser)
                     HandleDb.Scalar(tx, "UPDATE Clienti SET CliCognome = @p0, CliNome = @p1, CliTelefono = @p2, CliCellulare = @p3 WHERE CliCod = @p4;",
                          cli.CliCognome, cli.CliNome, cli.CliTelefono, cli.CliCellulare, ToKeyLav(cli.CliCod));
                  // A vehicle without an owner takes the client's code, which may still be empty.
                  if (vei.CliCod.Length == 0)
                     vei.CliCod = cli.CliCod;
                  // A vehicle without a code is inserted only when it has a plate or a
                  // description; one with a code is updated unless another user holds it locked.
                  if (vei.VeiCod.Length == 0 && (vei.Targa.Length > 0 || vei.Descrizione.Length > 0))
                     vei.VeiCod = HandleDb.Scalar(tx, "INSERT INTO Veicoli (Targa, Descrizione, Colore, TipoSmalto, CliCod) VALUES (@p0, @p1, @p2, @p3, @p4); SELECT last_insert_rowid();",
                                       vei.Targa, vei.Descrizione, vei.Colore, (int)vei.TipoSmalto, ToKeyLav(vei.CliCod)).ToString();
                  else if (vei.VeiCod.Length > 0 && !COMMESSA.IsLockedVeicoloByAnotherUser)
                     HandleDb.Scalar(tx, "UPDATE Veicoli SET Targa = @p0, Descrizione = @p1, Colore = @p2, TipoSmalto = @p3, CliCod = @p4 WHERE VeiCod = @p5;",
                          vei.Targa, vei.Descrizione, vei.Colore, (int)vei.TipoSmalto, ToKeyLav(vei.CliCod), ToKeyLav(vei.VeiCod));
               }
               // The order of these values matches @p0 to @p8 in both the INSERT and the UPDATE;
               // the INSERT appends year, number and pratica code as @p9 to @p11, and the UPDATE
               // appends the DocCod as @p9.
               object[] values = { COMMESSA.StatoPratica, COMMESSA.CuboMagnetico, ToDbLav(COMMESSA.DataEntrata), ToDbLav(COMMESSA.DataPrevistaConsegna),
                                   COMMESSA.TipoLavCod, COMMESSA.RepCodCurrent, COMMESSA.RepOrderNumber, ToKeyLav(vei.VeiCod), ToKeyLav(cli.CliCod) };
               if (COMMESSA.IsNew)
               {
                  // The year comes from the entry date, or from the current date when there is
                  // none.
                  int iAnno = (COMMESSA.DataEntrata ?? DateTime.Now).Year;
                  // The number is one more than the highest of that year, so the first job of a
                  // year gets 1; if the highest is 41, the new job gets 42 and its PraCod is the
                  // year, a slash and 42.
                  int iNumero = System.Convert.ToInt32(HandleDb.Scalar(tx, "SELECT COALESCE(MAX(DocNumero), 0) + 1 FROM Commesse WHERE DocAnno = @p0;", iAnno));
                  string strPraCod = iAnno + "/" + iNumero;
                  // last_insert_rowid() returns an integer, which is why the result is cast to
                  // long.
                  long lDocCod = (long)HandleDb.Scalar(tx,
                     "INSERT INTO Commesse (StatoPratica, CuboMagnetico, DataEntrata, DataPrevistaConsegna, TipoLavCod, RepCodCurrent, RepOrderNumber, VeiCod, CliCod, DocAnno, DocNumero, PraCod) " +
                     "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11); SELECT last_insert_rowid();",
                     values.Concat(new object[] { iAnno, iNumero, strPraCod }).ToArray());
                  // The object gets its new codes only after Commit succeeds, so a failed save
                  // leaves the job still new.
                  tx.Commit();
                  COMMESSA.PraCod = strPraCod;
                  COMMESSA.SchedaLavori.DocAnno = iAnno;
                  COMMESSA.SchedaLavori.DocNumero = iNumero;
                  COMMESSA.SchedaLavori.DocCod = lDocCod.ToString();
                  COMMESSA.IsNew = false;
               }
               else
               {
                  HandleDb.Scalar(tx, "UPDATE Commesse SET StatoPratica = @p0, CuboMagnetico = @p1, DataEntrata = @p2, DataPrevistaConsegna = @p3, TipoLavCod = @p4, " +
                                 "RepCodCurrent = @p5, RepOrderNumber = @p6, VeiCod = @p7, CliCod = @p8 WHERE DocCod = @p9;",
                       values.Concat(new object[] { ToKeyLav(COMMESSA.SchedaLavori.DocCod) }).ToArray());
                  tx.Commit();
               }
            }
            // Only the vehicle's modified flag is cleared here.
            COMMESSA.Veicolo.IsModified = false;
            // Departments are derived again from the saved work type and current department.
            SetRepartiCommessa(COMMESSA);
            COMMESSA.m_HandleData = this;
            return true;
         }
         catch (Exception ex)
         {
            return FailLav(ex, sbMsg);
         }
      }

      /// <summary>Jobs in progress of the vehicle with this plate.</summary>
      public int GetConsuntiviInLavorazioneCount(string strTarga)
      {
         // The plate must match exactly; a null plate searches for an empty one. Errors are not
         // caught here and reach the caller.
         return System.Convert.ToInt32(Db.Scalar(DbTarget.Oltre, "SELECT COUNT(*) FROM Commesse c JOIN Veicoli v ON v.VeiCod = c.VeiCod WHERE v.Targa = @p0 AND c.StatoPratica = @p1;",
                                          strTarga ?? "", Resx.APPSTR_LAV_IN_CORSO));
      }

      /// <summary>The magnet cubes that no job in progress uses.</summary>
      public bool LoadCubiMagnLiberi(ItemBaseList listCubi, StringBuilder sbMsg)
      {
         try
         {
            // The list is emptied first, so on a failure it stays empty.
            listCubi.Clear();
            // A cube counts as free when no job in progress names it, whatever the ended jobs
            // hold.
            foreach (string strCubo in Db.Query(DbTarget.Oltre, "SELECT CuboMagnetico FROM CubiMagnetici WHERE CuboMagnetico NOT IN " +
                                                "(SELECT CuboMagnetico FROM Commesse WHERE StatoPratica = @p0) ORDER BY CuboMagnetico;", rdr => rdr.GetString(0), Resx.APPSTR_LAV_IN_CORSO))
               listCubi.Add(new TouchItemBase(strCubo, ""));
            return true;
         }
         catch (Exception ex)
         {
            return FailLav(ex, sbMsg);
         }
      }

      /// <summary>The predefined work-sheet items that go on every new job's sheet.</summary>
      public bool LoadVociCinquestelleSoloPredefinite(ref List<VocePredefinita> listVoci, StringBuilder sbMsg)
      {
         // The caller's list is replaced before the query, so on a failure it gets back an empty
         // list.
         listVoci = new List<VocePredefinita>();
         try
         {
            listVoci.AddRange(Db.Query(DbTarget.Oltre, "SELECT VpdKey, Descrizione, Quantita, Prezzo FROM VociPredefinite WHERE Predefinita = 1 ORDER BY VpdKey;",
                                       rdr => new VocePredefinita { VpdKey = rdr.GetInt64(0), Descrizione = rdr.GetString(1), Quantita = rdr.GetDouble(2), Prezzo = rdr.GetDouble(3) }));
            return true;
         }
         catch (Exception ex)
         {
            return FailLav(ex, sbMsg);
         }
      }

      /// <summary>The ordinary VAT, used for a client without a VAT of its own.</summary>
      public static readonly Iva IvaOrdinaria = new Iva { IvaCod = "22", Aliquota = 22 };

      /// <summary>The VAT of the client that SetIvaCliente set last, or the ordinary one.</summary>
      public Iva IvaClienteOrOrdinaria { get; private set; } = IvaOrdinaria;

      /// <summary>Sets IvaClienteOrOrdinaria to the client's own VAT, or to the ordinary one when it has none.</summary>
      public void SetIvaCliente(Cliente CLIENTE)
      {
         // The ordinary VAT is set first, so a client without a code, without its own VAT or a
         // failed query leaves it in place. Errors are only logged and not reported to the caller.
         IvaClienteOrOrdinaria = IvaOrdinaria;
         try
         {
            // An empty client code becomes NULL through ToKeyLav; "CliCod = NULL" matches no row,
            // so the ordinary VAT stays.
            Iva iva = Db.Query(DbTarget.Oltre, "SELECT IvaCod, AliqIva FROM Clienti WHERE CliCod = @p0 AND IvaCod <> '' AND AliqIva IS NOT NULL;",
                               rdr => new Iva { IvaCod = rdr.GetString(0), Aliquota = rdr.GetDouble(1) }, ToKeyLav(CLIENTE.CliCod)).FirstOrDefault();
            if (iva != null)
               IvaClienteOrOrdinaria = iva;
         }
         catch (Exception ex)
         {
            ExceptionsLogManager.WriteLog(ex, typeof(HandleData).Assembly.FullName);
         }
      }

      /// <summary>The vehicles whose plate starts with strTarga, each with its owner.</summary>
      public bool LoadVeicoli(string strTarga, ItemBaseList listVeicoli, StringBuilder sbMsg)
      {
         try
         {
            listVeicoli.Clear();
            // The plate is matched as a prefix: "AB" finds every plate starting with AB. The
            // vehicle is read from columns 0 to 5 and its owner from 6 to 10; a vehicle without an
            // owner gets an empty Cliente2.
            foreach (Veicolo2 vei in Db.Query(DbTarget.Oltre, "SELECT v.VeiCod, v.Targa, v.Descrizione, v.Colore, v.TipoSmalto, v.CliCod, k.CliCod, k.CliCognome, k.CliNome, k.CliTelefono, k.CliCellulare " +
                                                 "FROM Veicoli v LEFT JOIN Clienti k ON k.CliCod = v.CliCod WHERE v.Targa LIKE @p0 ORDER BY v.Targa;",
                                                 rdr => { Veicolo2 v = ReadVeicoloLav<Veicolo2>(rdr, 0); v.Cliente = ReadClienteLav<Cliente2>(rdr, 6); return v; }, (strTarga ?? "") + "%"))
               listVeicoli.Add(vei);
            return true;
         }
         catch (Exception ex)
         {
            return FailLav(ex, sbMsg);
         }
      }

      /// <summary>The clients whose surname starts with strCognome (is it, with bCognomeEsatto).</summary>
      public bool LoadClienti(string strCognome, ItemBaseList listClienti, StringBuilder sbMsg, bool bCognomeEsatto)
      {
         try
         {
            listClienti.Clear();
            // Without bCognomeEsatto a "%" is appended for a prefix match; the exact match still
            // goes through LIKE, so it ignores case for ASCII letters.
            foreach (Cliente2 cli in Db.Query(DbTarget.Oltre, "SELECT CliCod, CliCognome, CliNome, CliTelefono, CliCellulare FROM Clienti WHERE CliCognome LIKE @p0 ORDER BY CliCognome, CliNome;",
                                              rdr => ReadClienteLav<Cliente2>(rdr, 0), (strCognome ?? "") + (bCognomeEsatto ? "" : "%")))
               listClienti.Add(cli);
            return true;
         }
         catch (Exception ex)
         {
            return FailLav(ex, sbMsg);
         }
      }

      /// <summary>Writes the end of the job (Commessa.TerminaLavorazioni).</summary>
      internal bool TerminaCommessa(Commessa COMMESSA, StringBuilder sbMsg)
      {
         try
         {
            // The end date is the current time; the job object's own state is changed by
            // TerminaLavorazioni only after this succeeds.
            Db.Exec(DbTarget.Oltre, "UPDATE Commesse SET StatoPratica = @p0, DataFine = @p1 WHERE DocCod = @p2;", Resx.APPSTR_LAV_TERMINATE, ToDbLav(DateTime.Now), ToKeyLav(COMMESSA.SchedaLavori.DocCod));
            return true;
         }
         catch (Exception ex)
         {
            return FailLav(ex, sbMsg);
         }
      }

      /// <summary>Moves the job to the department at position iRepOrderNumber of its work type (Commessa.SpostaInReparto).</summary>
      internal bool SpostaInReparto(Commessa COMMESSA, int iRepOrderNumber, StringBuilder sbMsg)
      {
         try
         {
            // The department is the one at that position in the sequence of the job's work type;
            // when none is found, nothing is written.
            object objRepCod = Db.Scalar(DbTarget.Oltre, "SELECT RepCod FROM RepartiPerTipologiaLav WHERE TipoLavCod = @p0 AND RepOrderNumber = @p1;", COMMESSA.TipoLavCod, iRepOrderNumber);
            if (objRepCod == null)
            {
               sbMsg.Append(Resx.USRMSGTXT_MEM_FAILED);
               return false;
            }
            // The database gets both the department and its position, but on the object only
            // RepOrderNumber and RepartiInSequenza change; RepCodCurrent and Reparto are left to
            // the caller.
            Db.Exec(DbTarget.Oltre, "UPDATE Commesse SET RepCodCurrent = @p0, RepOrderNumber = @p1 WHERE DocCod = @p2;", objRepCod, iRepOrderNumber, ToKeyLav(COMMESSA.SchedaLavori.DocCod));
            COMMESSA.RepOrderNumber = iRepOrderNumber;
            // With a sequence at positions 1 to 4 and a move to 2, the departments at 3 and 4
            // remain.
            COMMESSA.RepartiInSequenza = COMMESSA.RepartiPerTipologiaLav.Where(r => r.RepOrderNumber4GivenTipologiaLav > iRepOrderNumber).ToList();
            return true;
         }
         catch (Exception ex)
         {
            return FailLav(ex, sbMsg);
         }
      }

      #region Helpers
      private Commessa ReadCommessa(SqliteDataReader rdr, bool bCaricaAnagrafiche)
      {
         // A loaded job is not new; the constructor's default state is overwritten below.
         Commessa c = new Commessa(false);
         // The integer key is held as text, and ToKeyLav turns it back into a number for queries.
         c.SchedaLavori.DocCod = rdr.GetInt64(0).ToString();
         c.SchedaLavori.DocAnno = rdr.GetInt32(1);
         c.SchedaLavori.DocNumero = rdr.GetInt32(2);
         c.PraCod = rdr.GetString(3);
         c.StatoPratica = rdr.GetString(4);
         c.CuboMagnetico = rdr.GetString(5);
         c.DataEntrata = FromDbLav(rdr, 6);
         c.DataPrevistaConsegna = FromDbLav(rdr, 7);
         c.TipoLavCod = rdr.IsDBNull(8) ? (int?)null : rdr.GetInt32(8);
         c.RepCodCurrent = rdr.IsDBNull(9) ? (int?)null : rdr.GetInt32(9);
         c.RepOrderNumber = rdr.IsDBNull(10) ? (int?)null : rdr.GetInt32(10);
         // Vehicle and client are read only when asked and when the join found a row; otherwise
         // the empty objects from the constructor stay.
         if (bCaricaAnagrafiche && !rdr.IsDBNull(11))
            c.Veicolo = ReadVeicoloLav<Veicolo>(rdr, 11);
         if (bCaricaAnagrafiche && !rdr.IsDBNull(17))
            c.Cliente = ReadClienteLav<Cliente>(rdr, 17);
         // The vehicle shares the job's client instance, so a change made through one shows
         // through the other.
         c.Veicolo.Cliente = c.Cliente;
         SetRepartiCommessa(c);
         c.m_HandleData = this;
         return c;
      }

      /// <summary>
      /// The departments of the job's work type, the current one (the work type's own item, so that the row's list
      /// shows it chosen, else the registry's) and those still to go through.
      /// </summary>
      private void SetRepartiCommessa(Commessa c)
      {
         // The work type is looked up in the TipologieLav registry by the job's TipoLavCod.
         TipologiaLav tipo = TipologieLav.FirstOrDefault(t => t != null && t.TipoLavCod == c.TipoLavCod);
         // An unknown work type leaves an empty list of departments.
         c.RepartiPerTipologiaLav = tipo != null ? tipo.RepartiPerTipologiaLav : new Reparti();
         // The work type's own item is preferred, so that the row's list finds the current
         // department among its choices; otherwise the Reparti registry's item is used, and no
         // match leaves Reparto null.
         c.Reparto = c.RepartiPerTipologiaLav.FirstOrDefault(r => r.RepCod == c.RepCodCurrent) ?? Reparti.FirstOrDefault(r => r != null && r.RepCod == c.RepCodCurrent);
         // Without a position, int.MaxValue leaves no departments to go through; at position 2 of
         // a sequence from 1 to 4, the ones at 3 and 4 remain.
         c.RepartiInSequenza = c.RepartiPerTipologiaLav.Where(r => r.RepOrderNumber4GivenTipologiaLav > (c.RepOrderNumber ?? int.MaxValue)).ToList();
      }

      /// <summary>
      /// Reads six columns starting at i: code, plate, description, colour, enamel type and owner
      /// code, where a NULL owner gives an empty CliCod.
      /// </summary>
      private static T ReadVeicoloLav<T>(SqliteDataReader rdr, int i) where T : Veicolo, new()
      {
         T v = new T { VeiCod = rdr.GetInt64(i).ToString(), Targa = rdr.GetString(i + 1), Descrizione = rdr.GetString(i + 2), Colore = rdr.GetString(i + 3),
                       TipoSmalto = (SmaltoTypes)rdr.GetInt32(i + 4), CliCod = rdr.IsDBNull(i + 5) ? "" : rdr.GetInt64(i + 5).ToString() };
         // The flag is cleared so that a vehicle just read counts as unchanged.
         v.IsModified = false;
         return v;
      }

      private static T ReadClienteLav<T>(SqliteDataReader rdr, int i) where T : Cliente, new()
      {
         // With no client row (a NULL code) a blank client comes back, which IsNew reports as new.
         if (rdr.IsDBNull(i))
            return new T();
         // Each of these setters goes through Cliente.Set, which marks the client modified and
         // builds ItemDescr from surname and name.
         T k = new T { CliCod = rdr.GetInt64(i).ToString(), CliCognome = rdr.GetString(i + 1), CliNome = rdr.GetString(i + 2), CliTelefono = rdr.GetString(i + 3), CliCellulare = rdr.GetString(i + 4) };
         // Cleared because the initializer's setters marked it, while a client just read is
         // unchanged.
         k.IsModified = false;
         return k;
      }

      /// <summary>A code held as text (DocCod, VeiCod, CliCod) as the INTEGER of its column; empty is NULL.</summary>
      private static object ToKeyLav(string strCod)
      {
         // long.Parse throws on text that is not a number; the callers' try blocks turn that into
         // a logged failure.
         return string.IsNullOrEmpty(strCod) ? null : (object)long.Parse(strCod, CultureInfo.InvariantCulture);
      }

      private static object ToDbLav(DateTime? dt)
      {
         // A missing date becomes a NULL parameter.
         return dt.HasValue ? dt.Value.ToString(LavDateFormat, CultureInfo.InvariantCulture) : null;
      }

      private static DateTime? FromDbLav(SqliteDataReader rdr, int i)
      {
         // A NULL column gives a null date; any text not in LavDateFormat throws.
         return rdr.IsDBNull(i) ? (DateTime?)null : DateTime.ParseExact(rdr.GetString(i), LavDateFormat, CultureInfo.InvariantCulture);
      }

      private static bool FailLav(Exception ex, StringBuilder sbMsg)
      {
         ExceptionsLogManager.WriteLog(ex, typeof(HandleData).Assembly.FullName);
         // The message is appended to whatever sbMsg already holds.
         sbMsg.Append(ex.Message);
         return false;
      }
      #endregion
   }
}
