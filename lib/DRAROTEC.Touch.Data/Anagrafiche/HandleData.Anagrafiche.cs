/*
 * Loads, saves and deletes the registry lists against the Oltre SQLite database: departments, work
 * types with their ordered departments, Industry 4.0 resources with their sensors, and units of
 * measure. Reads go through FillAnag, which refills the exposed collections in place. Saves and
 * deletes on these tables go through RunAnag, which runs them in one transaction and turns any
 * exception into false plus a message in the shared sbMsg via FailAnag. New items get their code
 * from InsertAnag inside that same transaction. The CanDelete methods report whether an item is
 * still in use; the Delete methods run without calling them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DRAROTEC.Common.Sys;
using DRAROTEC.Touch.Data.Utility;
using Microsoft.Data.Sqlite;
using Resx = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.Data
{
   /// <summary>Reparti, tipologie di lavorazione, risorse Industria 4.0 con i sensori, unità di misura (database Oltre).</summary>
   public partial class HandleData
   {
      /// <summary>
      /// The four collections are created once and only refilled in place by the Load methods, so
      /// anything bound to them keeps pointing at the same instance.
      /// </summary>
      public Reparti Reparti { get; private set; } = new Reparti();
      public TipologieLav TipologieLav { get; private set; } = new TipologieLav();
      public RisorseI40 RisorseI40 { get; private set; } = new RisorseI40();
      public UnitaDiMisure UnitaDiMisure { get; private set; } = new UnitaDiMisure();

      /// <summary>
      /// Loads every list and collects messages in sbMsg. The departments of each work type are
      /// read only when both departments and work types loaded, and that loop stops at the first
      /// type that fails; resources and units are loaded whatever happened before.
      /// </summary>
      partial void PreLoadAnagrafiche(StringBuilder sbMsg)
      {
         if (LoadReparti(sbMsg, true) && LoadTipologieLav(sbMsg))
            foreach (TipologiaLav tipo in TipologieLav)
               if (!LoadRepartiPerTipologia(tipo, sbMsg))
                  break;
         LoadRisorseI40(sbMsg, true);
         LoadUnitaDiMisure(sbMsg);
      }

      #region Reparti

      /// <summary>Refills Reparti from the database; without bForce a list already loaded is kept.</summary>
      public bool LoadReparti(StringBuilder sbMsg, bool bForce)
      {
         // Without bForce a non-empty list is returned as it is; an empty list is always queried
         // again, so a table with no rows is read on every call.
         if (!bForce && Reparti.Count > 0)
            return true;
         return FillAnag(Reparti, "SELECT RepCod, Descrizione, IsDefault FROM Reparti ORDER BY Descrizione;", ReadReparto, sbMsg);
      }

      private static Reparto ReadReparto(SqliteDataReader rdr)
      {
         // IsDefault is stored as an integer and any nonzero value counts as true. The column
         // order RepCod, Descrizione, IsDefault is also the order LoadRepartiPerTipologia selects,
         // since it reuses this reader.
         return new Reparto(false) { RepCod = rdr.GetInt32(0), Descrizione = rdr.GetString(1), IsDefault = rdr.GetInt64(2) != 0 };
      }

      public bool Save(Reparto rep, StringBuilder sbMsg)
      {
         return RunAnag(sbMsg, (conn, tx) =>
         {
            // A new department gets its code from the insert, and it must have it before the
            // default reset below, which excludes it by code.
            if (rep.IsNew)
               rep.RepCod = InsertAnag(tx, "INSERT INTO Reparti (Descrizione, IsDefault) VALUES (@p0, @p1);", rep.Descrizione, rep.IsDefault);
            else
               HandleDb.Exec(tx, "UPDATE Reparti SET Descrizione = @p0, IsDefault = @p1 WHERE RepCod = @p2;", rep.Descrizione, rep.IsDefault, rep.RepCod);
            // Marking this department default clears the flag on every other row in the same
            // transaction; only the database changes here, and the loaded Reparti list is left as
            // it is.
            if (rep.IsDefault)
               HandleDb.Exec(tx, "UPDATE Reparti SET IsDefault = 0 WHERE RepCod <> @p0;", rep.RepCod);
            rep.IsNew = false;
         });
      }

      /// <summary>A department can't go while jobs are in it.</summary>
      public bool CanDeleteReparto(Reparto rep, StringBuilder sbMsg)
      {
         try
         {
            // Any count above zero blocks deletion; a failing query also ends in false, but with
            // the error in sbMsg instead of the in-use message.
            if (CountPraticheInReparto(rep.RepCod) == 0)
               return true;
            sbMsg.Append(Resx.USRMSGTXT_REPARTO_IN_USO.Replace(Resx.APPSTR_PLACEHOLDER_PARAM1, rep.Descrizione));
         }
         catch (Exception ex)
         {
            FailAnag(ex, sbMsg);
         }
         return false;
      }

      /// <summary>Deletes the department, its places in the work types and its links to terminals and to workers' tasks.</summary>
      public bool DeleteReparto(Reparto rep, StringBuilder sbMsg)
      {
         // The department row goes first; the in-memory work types and the links are touched only
         // when that delete committed.
         bool bResult = RunAnag(sbMsg, (conn, tx) => HandleDb.Exec(tx, "DELETE FROM Reparti WHERE RepCod = @p0;", rep.RepCod));
         if (bResult)
         {
            // Walks each list backwards so RemoveAt doesn't shift entries still to be checked:
            // with codes [3, 5, 3] and RepCod 3 it removes index 2, then index 0, leaving [5].
            foreach (TipologiaLav tipo in TipologieLav)
               for (int i = tipo.RepartiPerTipologiaLav.Count - 1; i >= 0; i--)
                  if (tipo.RepartiPerTipologiaLav[i].RepCod == rep.RepCod)
                     tipo.RepartiPerTipologiaLav.RemoveAt(i);
            // Both link deletes run outside the transaction above; with && the second runs only if
            // the first succeeded, and a failure here returns false even though the department row
            // is already deleted.
            bResult = DeleteCorrId(DataUtility.GetCorrIdSqlCmd(CorrIdSqlCmdTypes.DELETE_ALL_ID0, CorrAssociazioneTypes.REPARTI_TERMINALI, rep.RepCod.ToString()), sbMsg) &&
                      DeleteCorrId(DataUtility.GetCorrIdSqlCmd(CorrIdSqlCmdTypes.DELETE_ALL_ID0, CorrAssociazioneTypes.MANSIONI_OPERAI_X_REPARTO, rep.RepCod.ToString()), sbMsg);
         }
         return bResult;
      }

      /// <summary>Jobs (Commesse, Oltre.Lavorazioni) now in the department.</summary>
      private long CountPraticheInReparto(int iRepCod)
      {
         // System.Convert is written out because DRAROTEC.Common.Sys, imported above, has its own
         // Convert class. The COUNT(*) scalar comes back as an object and is turned into a long.
         return System.Convert.ToInt64(Db.Scalar(DbTarget.Oltre, "SELECT COUNT(*) FROM Commesse WHERE RepCodCurrent = @p0;", iRepCod));
      }

      #endregion

      #region Tipologie lavorazione

      private bool LoadTipologieLav(StringBuilder sbMsg)
      {
         return FillAnag(TipologieLav, "SELECT TipoLavCod, Descrizione, IsDefault FROM TipologieLav ORDER BY Descrizione;",
                     rdr => new TipologiaLav(false) { TipoLavCod = rdr.GetInt32(0), Descrizione = rdr.GetString(1), IsDefault = rdr.GetInt64(2) != 0 }, sbMsg);
      }

      /// <summary>Fills tipo.RepartiPerTipologiaLav with its departments in their order.</summary>
      public bool LoadRepartiPerTipologia(TipologiaLav tipo, StringBuilder sbMsg)
      {
         // The join keeps only links whose department is still in Reparti; rows come in
         // RepOrderNumber order, and column 3 adds the position to the department built by
         // ReadReparto.
         return FillAnag(tipo.RepartiPerTipologiaLav,
                     "SELECT r.RepCod, r.Descrizione, r.IsDefault, x.RepOrderNumber FROM RepartiPerTipologiaLav x JOIN Reparti r ON r.RepCod = x.RepCod " +
                     "WHERE x.TipoLavCod = @p0 ORDER BY x.RepOrderNumber;",
                     rdr => { Reparto rep = ReadReparto(rdr); rep.RepOrderNumber4GivenTipologiaLav = rdr.GetInt32(3); return rep; },
                     sbMsg, tipo.TipoLavCod);
      }

      /// <summary>Saves the work type and the sequence of its departments.</summary>
      public bool Save(TipologiaLav tipo, StringBuilder sbMsg)
      {
         return RunAnag(sbMsg, (conn, tx) =>
         {
            // A new type's code is set first, because the default reset and the link rows below
            // both use it.
            if (tipo.IsNew)
               tipo.TipoLavCod = InsertAnag(tx, "INSERT INTO TipologieLav (Descrizione, IsDefault) VALUES (@p0, @p1);", tipo.Descrizione, tipo.IsDefault);
            else
               HandleDb.Exec(tx, "UPDATE TipologieLav SET Descrizione = @p0, IsDefault = @p1 WHERE TipoLavCod = @p2;", tipo.Descrizione, tipo.IsDefault, tipo.TipoLavCod);
            if (tipo.IsDefault)
               HandleDb.Exec(tx, "UPDATE TipologieLav SET IsDefault = 0 WHERE TipoLavCod <> @p0;", tipo.TipoLavCod);
            // The links are rewritten whole: all old rows go, then the list is inserted with
            // positions counted from 1 in list order. For departments [A, B, C] the rows get 1, 2,
            // 3, and the items in memory get the same numbers.
            HandleDb.Exec(tx, "DELETE FROM RepartiPerTipologiaLav WHERE TipoLavCod = @p0;", tipo.TipoLavCod);
            int iOrder = 0;
            foreach (Reparto rep in tipo.RepartiPerTipologiaLav)
            {
               rep.RepOrderNumber4GivenTipologiaLav = ++iOrder;
               HandleDb.Exec(tx, "INSERT INTO RepartiPerTipologiaLav (TipoLavCod, RepCod, RepOrderNumber) VALUES (@p0, @p1, @p2);", tipo.TipoLavCod, rep.RepCod, iOrder);
            }
            tipo.IsNew = false;
         });
      }

      /// <summary>A work type can't go while jobs of that type are in progress.</summary>
      public bool CanDeleteTipologiaLav(TipologiaLav tipo, StringBuilder sbMsg)
      {
         // ExistPraticaStatoLavInCorsoPerTipologiaLav gives false both when no job is in progress
         // and when its query fails; a failure appends to sbMsg, so only an unchanged length
         // allows the deletion.
         int iLength = sbMsg.Length;
         if (!ExistPraticaStatoLavInCorsoPerTipologiaLav(tipo, sbMsg))
            return sbMsg.Length == iLength;
         sbMsg.Append(Resx.USRMSGTXT_TIPOLAV_IN_USO.Replace(Resx.APPSTR_PLACEHOLDER_PARAM1, tipo.Descrizione));
         return false;
      }

      /// <summary>True when jobs of this type are in progress (Commesse.StatoPratica, Oltre.Lavorazioni).</summary>
      public bool ExistPraticaStatoLavInCorsoPerTipologiaLav(TipologiaLav tipo, StringBuilder sbMsg)
      {
         try
         {
            // A job counts as in progress when its StatoPratica equals the resource text
            // APPSTR_LAV_IN_CORSO; on error FailAnag makes the result false.
            return System.Convert.ToInt64(Db.Scalar(DbTarget.Oltre, "SELECT COUNT(*) FROM Commesse WHERE TipoLavCod = @p0 AND StatoPratica = @p1;",
                                                    tipo.TipoLavCod, Resx.APPSTR_LAV_IN_CORSO)) > 0;
         }
         catch (Exception ex)
         {
            return FailAnag(ex, sbMsg);
         }
      }

      public bool DeleteTipologiaLav(TipologiaLav tipo, StringBuilder sbMsg)
      {
         return RunAnag(sbMsg, (conn, tx) => HandleDb.Exec(tx, "DELETE FROM TipologieLav WHERE TipoLavCod = @p0;", tipo.TipoLavCod));
      }

      #endregion

      #region Risorse Industria 4.0

      /// <summary>
      /// Also used by LoadRisorsaI40Info and DAL.Oltre.Refresh; the column order must match the
      /// indexes 0 to 4 read in ReadRisorsaI40.
      /// </summary>
      internal const string SELECT_RISORSE_I40 = "SELECT Ris40Cod, Descrizione, IdEsterno, Token, Stato FROM RisorseI40";

      /// <summary>Refills RisorseI40 from the database; without bForce a list already loaded is kept.</summary>
      public bool LoadRisorseI40(StringBuilder sbMsg, bool bForce)
      {
         if (!bForce && RisorseI40.Count > 0)
            return true;
         return FillAnag(RisorseI40, SELECT_RISORSE_I40 + " ORDER BY Descrizione;", rdr => ReadRisorsaI40(rdr, new RisorsaI40(false), Db), sbMsg);
      }

      /// <summary>
      /// Fills the object it is given instead of creating one, so the same code builds new list
      /// items and refreshes an existing item in place; Db is recorded so the item can be read
      /// again later from the same databases.
      /// </summary>
      internal static RisorsaI40 ReadRisorsaI40(SqliteDataReader rdr, RisorsaI40 ris, HandleDb db)
      {
         ris.Db = db;
         ris.Ris40Cod = rdr.GetInt32(0);
         ris.Descrizione = rdr.GetString(1);
         ris.IdEsterno = rdr.GetInt32(2);
         ris.Token = rdr.GetString(3);
         ris.Stato = (StatiRisorsaI40)rdr.GetInt32(4);
         return ris;
      }

      /// <summary>Rereads the resource and its sensors from the database; false with a message when it is gone.</summary>
      public bool LoadRisorsaI40Info(RisorsaI40 ris, StringBuilder sbMsg)
      {
         try
         {
            // When no row matches, ris keeps its old values and the message names it by its
            // current description; the sensors are reloaded only when the row was found.
            if (Db.Query(DbTarget.Oltre, SELECT_RISORSE_I40 + " WHERE Ris40Cod = @p0;", rdr => ReadRisorsaI40(rdr, ris, Db), ris.Ris40Cod).Count == 0)
            {
               sbMsg.Append(Resx.USRMSGTXT_DATO_NON_TROVATO.Replace(Resx.APPSTR_PLACEHOLDER_PARAM1, ris.Descrizione));
               return false;
            }
         }
         catch (Exception ex)
         {
            return FailAnag(ex, sbMsg);
         }
         return LoadSensoriPerRisorsaI40(ris, sbMsg);
      }

      public bool LoadSensoriPerRisorsaI40(RisorsaI40 ris, StringBuilder sbMsg)
      {
         // UmCod can be NULL in the table and is then read as a null int?.
         return FillAnag(ris.SensoriPerRisorsaI40,
                     "SELECT Sens40Cod, Ris40Cod, Descrizione, Stato, IdEsterno, Contatore, UmCod FROM SensoriI40 WHERE Ris40Cod = @p0 ORDER BY Sens40Cod;",
                     rdr => new SensoreI40(false)
                     {
                        Sens40Cod = rdr.GetInt32(0),
                        Ris40Cod = rdr.GetInt32(1),
                        Descrizione = rdr.GetString(2),
                        Stato = rdr.GetString(3),
                        IdEsterno = rdr.GetString(4),
                        Contatore = rdr.GetDouble(5),
                        UmCod = rdr.IsDBNull(6) ? (int?)null : rdr.GetInt32(6)
                     }, sbMsg, ris.Ris40Cod);
      }

      /// <summary>True when the resource has sensors stored.</summary>
      public bool ExistsSubRisorseIndustria40(RisorsaI40 ris, StringBuilder sbMsg)
      {
         try
         {
            return System.Convert.ToInt64(Db.Scalar(DbTarget.Oltre, "SELECT COUNT(*) FROM SensoriI40 WHERE Ris40Cod = @p0;", ris.Ris40Cod)) > 0;
         }
         catch (Exception ex)
         {
            return FailAnag(ex, sbMsg);
         }
      }

      /// <summary>Saves the resource with its sensors: new ones are added, the others updated, the ones no longer in the list deleted.</summary>
      public bool Save(RisorsaI40 ris, StringBuilder sbMsg)
      {
         return RunAnag(sbMsg, (conn, tx) =>
         {
            if (ris.IsNew)
               ris.Ris40Cod = InsertAnag(tx, "INSERT INTO RisorseI40 (Descrizione, IdEsterno, Token, Stato) VALUES (@p0, @p1, @p2, @p3);",
                                     ris.Descrizione, ris.IdEsterno, ris.Token, (int)ris.Stato);
            else
               HandleDb.Exec(tx, "UPDATE RisorseI40 SET Descrizione = @p0, IdEsterno = @p1, Token = @p2, Stato = @p3 WHERE Ris40Cod = @p4;",
                    ris.Descrizione, ris.IdEsterno, ris.Token, (int)ris.Stato, ris.Ris40Cod);

            // kept collects the parameter names and keptCods their values for the delete below:
            // @p0 is the resource code, which a new resource got from the insert above, and each
            // stored sensor takes the next number. With stored sensors 7 and 9 the filter becomes
            // NOT IN (@p1, @p2) with values [Ris40Cod, 7, 9].
            List<string> kept = new List<string>();
            List<object> keptCods = new List<object> { ris.Ris40Cod };
            foreach (SensoreI40 sens in ris.SensoriPerRisorsaI40)
               if (!sens.IsNew)
               {
                  kept.Add("@p" + keptCods.Count);
                  keptCods.Add(sens.Sens40Cod);
               }
            // When the list holds no stored sensors the NOT IN part is left out, so every sensor
            // of the resource is deleted. The delete runs before the inserts, so sensors added in
            // this save are never caught by it.
            HandleDb.Exec(tx, "DELETE FROM SensoriI40 WHERE Ris40Cod = @p0" + (kept.Count > 0 ? " AND Sens40Cod NOT IN (" + string.Join(", ", kept) + ")" : "") + ";",
                 keptCods.ToArray());

            foreach (SensoreI40 sens in ris.SensoriPerRisorsaI40)
            {
               // Each sensor is tied to the resource code, which for a new resource exists only
               // after the insert above.
               sens.Ris40Cod = ris.Ris40Cod;
               if (sens.IsNew)
                  sens.Sens40Cod = InsertAnag(tx, "INSERT INTO SensoriI40 (Ris40Cod, Descrizione, Stato, IdEsterno, Contatore, UmCod) VALUES (@p0, @p1, @p2, @p3, @p4, @p5);",
                                          sens.Ris40Cod, sens.Descrizione, sens.Stato, sens.IdEsterno, sens.Contatore, sens.UmCod);
               else
                  HandleDb.Exec(tx, "UPDATE SensoriI40 SET Descrizione = @p0, Stato = @p1, IdEsterno = @p2, Contatore = @p3, UmCod = @p4 WHERE Sens40Cod = @p5;",
                       sens.Descrizione, sens.Stato, sens.IdEsterno, sens.Contatore, sens.UmCod, sens.Sens40Cod);
            }
            ris.IsNew = false;
            // Setting Db lets a newly saved resource be read again by DAL.Oltre.Refresh just like
            // a loaded one.
            ris.Db = Db;
            foreach (SensoreI40 sens in ris.SensoriPerRisorsaI40)
               sens.IsNew = false;
         });
      }

      public bool CanDeleteRisorsaI40(RisorsaI40 ris, StringBuilder sbMsg)
      {
         // No usage check is made here: the result is always true.
         return true;
      }

      /// <summary>Deletes the resource and its sensors.</summary>
      public bool DeleteRisorsaI40(RisorsaI40 ris, StringBuilder sbMsg)
      {
         return RunAnag(sbMsg, (conn, tx) => HandleDb.Exec(tx, "DELETE FROM RisorseI40 WHERE Ris40Cod = @p0;", ris.Ris40Cod));
      }

      #endregion

      #region Unità di misura

      public bool LoadUnitaDiMisure(StringBuilder sbMsg)
      {
         return FillAnag(UnitaDiMisure, "SELECT UmCod, Descrizione, Abbreviazione, PrezzoUnitario FROM UnitaDiMisura ORDER BY Descrizione;",
                     rdr => new UnitaDiMisura(false) { UmCod = rdr.GetInt32(0), Descrizione = rdr.GetString(1), Abbreviazione = rdr.GetString(2), PrezzoUnitario = rdr.GetDecimal(3) },
                     sbMsg);
      }

      public bool Save(UnitaDiMisura um, StringBuilder sbMsg)
      {
         return RunAnag(sbMsg, (conn, tx) =>
         {
            if (um.IsNew)
               um.UmCod = InsertAnag(tx, "INSERT INTO UnitaDiMisura (Descrizione, Abbreviazione, PrezzoUnitario) VALUES (@p0, @p1, @p2);",
                                 um.Descrizione, um.Abbreviazione, um.PrezzoUnitario);
            else
               HandleDb.Exec(tx, "UPDATE UnitaDiMisura SET Descrizione = @p0, Abbreviazione = @p1, PrezzoUnitario = @p2 WHERE UmCod = @p3;",
                    um.Descrizione, um.Abbreviazione, um.PrezzoUnitario, um.UmCod);
            um.IsNew = false;
         });
      }

      /// <summary>A unit of measure can't go while a sensor uses it.</summary>
      public bool CanDeleteUnitaDiMisura(UnitaDiMisura um, StringBuilder sbMsg)
      {
         try
         {
            // Deletion is allowed only when no sensor refers to this unit; on error the result is
            // false with the message from FailAnag.
            if (System.Convert.ToInt64(Db.Scalar(DbTarget.Oltre, "SELECT COUNT(*) FROM SensoriI40 WHERE UmCod = @p0;", um.UmCod)) == 0)
               return true;
            sbMsg.Append(Resx.USRMSGTXT_UNIMIS_IN_USO.Replace(Resx.APPSTR_PLACEHOLDER_PARAM1, um.Descrizione));
         }
         catch (Exception ex)
         {
            FailAnag(ex, sbMsg);
         }
         return false;
      }

      public bool DeleteUnitaDiMisura(UnitaDiMisura um, StringBuilder sbMsg)
      {
         return RunAnag(sbMsg, (conn, tx) => HandleDb.Exec(tx, "DELETE FROM UnitaDiMisura WHERE UmCod = @p0;", um.UmCod));
      }

      #endregion

      #region Helpers

      /// <summary>Refills the list in place (bindings keep working) with the rows of the Oltre query.</summary>
      private bool FillAnag<T>(ICollection<T> list, string strSql, Func<SqliteDataReader, T> map, StringBuilder sbMsg, params object[] values)
      {
         try
         {
            // The query is read to the end before the list is touched, so a failure leaves the old
            // contents in place. Clearing and adding, instead of assigning a new collection, keeps
            // the instance that bindings point at.
            List<T> rows = Db.Query(DbTarget.Oltre, strSql, map, values);
            list.Clear();
            foreach (T item in rows)
               list.Add(item);
            return true;
         }
         catch (Exception ex)
         {
            return FailAnag(ex, sbMsg);
         }
      }

      /// <summary>Runs the work in one transaction on the Oltre database; false with the error in sbMsg when it fails.</summary>
      private bool RunAnag(StringBuilder sbMsg, Action<SqliteConnection, SqliteTransaction> work)
      {
         try
         {
            // Disposing the transaction without Commit rolls it back, so an exception thrown by
            // work undoes every statement it ran.
            using (SqliteConnection conn = Db.Open(DbTarget.Oltre))
            using (SqliteTransaction tx = conn.BeginTransaction())
            {
               work(conn, tx);
               tx.Commit();
            }
            return true;
         }
         catch (Exception ex)
         {
            return FailAnag(ex, sbMsg);
         }
      }

      /// <summary>Runs an INSERT and gives the code of the new row.</summary>
      private static int InsertAnag(SqliteTransaction tx, string strSql, params object[] values)
      {
         HandleDb.Exec(tx, strSql, values);
         // last_insert_rowid gives the rowid of the latest insert on this connection, the one just
         // run in the same transaction; SQLite returns it as a 64-bit value, converted here to int
         // for the item's code.
         return System.Convert.ToInt32(HandleDb.Scalar(tx, "SELECT last_insert_rowid();"));
      }

      private static bool FailAnag(Exception ex, StringBuilder sbMsg)
      {
         // Logs the whole exception, then appends the localised failure text and the exception
         // message to sbMsg; returning false lets callers write return FailAnag(...).
         ExceptionsLogManager.WriteLog(ex, "HandleData.Anagrafiche");
         sbMsg.Append(Resx.USRMSGTXT_MEM_FAILED_DETT).Append(ex.Message);
         return false;
      }

      #endregion
   }
}
