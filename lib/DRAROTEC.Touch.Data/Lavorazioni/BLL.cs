using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

using DRAROTEC.Common.Sys;
using Resx = DRAROTEC.Touch.Resources.Properties.Resources;

[assembly: InternalsVisibleTo("DRAROTEC.Touch.Data.Tests")]

namespace DRAROTEC.Touch.Data
{
   /// <summary>
   /// Business rules shared by the screens: the locks that keep two users from editing the same pratica, vehicle or
   /// client at once (table Blocchi of the Oltre database) and the background tasks still running (photo saves).
   /// A lock belongs to a user on a machine; taking again a lock one already holds succeeds.
   /// </summary>
   public partial class BLL
   {
      internal const string TipoPratica = "PRATICA";
      internal const string TipoVeicolo = "VEICOLO";
      internal const string TipoCliente = "CLIENTE";

      public static BLL Instance { get; } = new BLL(Environment.UserName, Environment.MachineName);

      internal BLL(string strUtente, string strMacchina)
      {
         Utente = strUtente;
         Macchina = strMacchina;
      }

      /// <summary>The database of the locks: the Oltre database in use (set by HandleData when it loads the jobs).</summary>
      internal HandleDb Db { get; set; }
      internal string Utente { get; private set; }
      internal string Macchina { get; private set; }

      /// <summary>Background tasks not yet finished; whoever starts one adds it and removes it when it ends.</summary>
      public List<Task> Tasks { get; } = new List<Task>();

      #region Locks
      /// <summary>
      /// Locks the pratica, the vehicle and/or the client of the job. True: every lock asked for is held. False: one is
      /// held by another user (then none is taken; sbMsg says so and COMMESSA.LockInfos tells by whom). Null: the locks
      /// could not be checked (the error in sbMsg).
      /// </summary>
      public bool? Lock(Commessa COMMESSA, bool bDoLockPratica, bool bDoLockVeicolo, bool bDoLockCliente, StringBuilder sbMsg)
      {
         COMMESSA.m_LockInfos.Items.Clear();
         COMMESSA.IsLockOk = false;
         COMMESSA.IsLockedByAnotherUser = false;
         COMMESSA.IsLockedPraticaByAnotherUser = false;
         COMMESSA.IsLockedVeicoloByAnotherUser = false;
         COMMESSA.Cliente.IsLockedByAnotherUser = false;
         List<KeyValuePair<string, string>> locks = new List<KeyValuePair<string, string>>();
         if (bDoLockPratica) locks.Add(new KeyValuePair<string, string>(TipoPratica, COMMESSA.SchedaLavori.DocCod));
         if (bDoLockVeicolo) locks.Add(new KeyValuePair<string, string>(TipoVeicolo, COMMESSA.Veicolo.VeiCod));
         if (bDoLockCliente) locks.Add(new KeyValuePair<string, string>(TipoCliente, COMMESSA.Cliente.CliCod));
         List<LockInfos.LockInfo> held;
         try
         {
            held = TakeLocks(locks);
         }
         catch (Exception ex)
         {
            ExceptionsLogManager.WriteLog(ex, typeof(BLL).Assembly.FullName);
            sbMsg.Append(Resx.USRMSGTXT_LOCK_FAILED);
            return null;
         }
         if (held.Count > 0)
         {
            COMMESSA.m_LockInfos.Items.AddRange(held);
            COMMESSA.IsLockedByAnotherUser = true;
            COMMESSA.IsLockedPraticaByAnotherUser = held.Exists(i => i.Tipo == TipoPratica);
            COMMESSA.IsLockedVeicoloByAnotherUser = held.Exists(i => i.Tipo == TipoVeicolo);
            COMMESSA.Cliente.IsLockedByAnotherUser = held.Exists(i => i.Tipo == TipoCliente);
            sbMsg.Append(Resx.USRMSGTXT_STOP_DATI_LOCKED);
            return false;
         }
         if (bDoLockPratica) COMMESSA.IsLockedPratica = true;
         if (bDoLockVeicolo) COMMESSA.IsLockedVeicolo = true;
         if (bDoLockCliente) COMMESSA.Cliente.IsLockedByMe = true;
         COMMESSA.IsLockOk = true;
         return true;
      }

      /// <summary>Locks the pratica, trying iTentativi times iAttesaMs apart while another user holds it.</summary>
      public NotificheIO TryLockPratica(Commessa COMMESSA, int iTentativi, int iAttesaMs)
      {
         bool? bLock = false;
         for (int i = 0; i < Math.Max(1, iTentativi); i++)
         {
            if (i > 0)
               Thread.Sleep(iAttesaMs);
            bLock = Lock(COMMESSA, true, false, false, new StringBuilder());
            if (bLock != false)
               break;
         }
         return bLock == true ? NotificheIO.Nessuna : bLock == false ? NotificheIO.LockedByAnotherUser : NotificheIO.Errore;
      }

      /// <summary>Locks the client; when another user holds it, who it is goes into infos and false is returned.</summary>
      public bool LockCliente(Cliente CLIENTE, ref LockInfos infos)
      {
         try
         {
            List<LockInfos.LockInfo> held = TakeLocks(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(TipoCliente, CLIENTE.CliCod) });
            CLIENTE.IsLockedByAnotherUser = held.Count > 0;
            CLIENTE.IsLockedByMe = held.Count == 0;
            infos.Items.AddRange(held);
         }
         catch (Exception ex)
         {
            ExceptionsLogManager.WriteLog(ex, typeof(BLL).Assembly.FullName);
            CLIENTE.IsLockedByMe = false;
         }
         return CLIENTE.IsLockedByMe;
      }

      /// <summary>Releases every lock this user holds on the job's pratica, vehicle and client.</summary>
      public void Unlock(Commessa COMMESSA)
      {
         Release(TipoPratica, COMMESSA.SchedaLavori.DocCod);
         Release(TipoVeicolo, COMMESSA.Veicolo.VeiCod);
         Release(TipoCliente, COMMESSA.Cliente.CliCod);
         COMMESSA.IsLockedPratica = false;
         COMMESSA.IsLockedVeicolo = false;
         COMMESSA.Cliente.IsLockedByMe = false;
         COMMESSA.IsLockOk = false;
      }

      public void UnlockPratica(Commessa COMMESSA)
      {
         Release(TipoPratica, COMMESSA.SchedaLavori.DocCod);
         COMMESSA.IsLockedPratica = false;
      }

      public void UnlockCliente(Cliente CLIENTE)
      {
         Release(TipoCliente, CLIENTE.CliCod);
         CLIENTE.IsLockedByMe = false;
      }

      /// <summary>
      /// Takes all the locks (an empty key, i.e. a record not saved yet, needs none) or none of them. Returns the locks
      /// that other users hold; empty when all were taken.
      /// </summary>
      private List<LockInfos.LockInfo> TakeLocks(List<KeyValuePair<string, string>> locks)
      {
         List<LockInfos.LockInfo> held = new List<LockInfos.LockInfo>();
         if (Db == null)
            throw new InvalidOperationException("BLL: database not set.");
         using (SqliteConnection conn = Db.Open(DbTarget.Oltre))
         using (SqliteTransaction tx = conn.BeginTransaction())
         {
            foreach (KeyValuePair<string, string> lk in locks)
            {
               if (string.IsNullOrEmpty(lk.Value))
                  continue;
               using (SqliteCommand cmd = HandleDb.Command(tx, "SELECT Utente, Macchina, DataOra FROM Blocchi WHERE Tipo = @p0 AND Chiave = @p1;", lk.Key, lk.Value))
               {
                  using (SqliteDataReader rdr = cmd.ExecuteReader())
                     if (rdr.Read() && (rdr.GetString(0) != Utente || rdr.GetString(1) != Macchina))
                     {
                        held.Add(new LockInfos.LockInfo { Tipo = lk.Key, Utente = rdr.GetString(0), Macchina = rdr.GetString(1),
                                                         DataOra = DateTime.ParseExact(rdr.GetString(2), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) });
                        continue;
                     }
               }
               using (SqliteCommand cmd = HandleDb.Command(tx, "INSERT OR REPLACE INTO Blocchi (Tipo, Chiave, Utente, Macchina, DataOra) VALUES (@p0, @p1, @p2, @p3, @p4);",
                                                           lk.Key, lk.Value, Utente, Macchina, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)))
               {
                  cmd.ExecuteNonQuery();
               }
            }
            if (held.Count == 0)
               tx.Commit();
         }
         return held;
      }

      /// <summary>Releases a lock of this user; errors are only logged (the lock then stays until released again).</summary>
      private void Release(string strTipo, string strChiave)
      {
         if (Db == null || string.IsNullOrEmpty(strChiave))
            return;
         try
         {
            Db.Exec(DbTarget.Oltre, "DELETE FROM Blocchi WHERE Tipo = @p0 AND Chiave = @p1 AND Utente = @p2 AND Macchina = @p3;", strTipo, strChiave, Utente, Macchina);
         }
         catch (Exception ex)
         {
            ExceptionsLogManager.WriteLog(ex, typeof(BLL).Assembly.FullName);
         }
      }
      #endregion
   }
}
