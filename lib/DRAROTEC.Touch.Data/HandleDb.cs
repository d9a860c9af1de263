using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Data.Sqlite;

namespace DRAROTEC.Touch.Data
{
   /// <summary>States of the Oltre database as the menus and PageDatabases test them: a good database in use is
   /// ON_SERVICE for MainWnd and Valido for PageDatabases, one state under two names.</summary>
   public enum StatiDb { UNINITIALIZED, ON_SERVICE, Valido = ON_SERVICE, ValidoDaConvertire, NonValido, NonRaggiungibile }

   /// <summary>How a connection string authenticates: integrated (the terminals) or with the Oltre credentials.</summary>
   public enum DbLogIn { WindowsLogIn, Oltre }

   /// <summary>The two databases of the program.</summary>
   public enum DbTarget { Oltre, Touch }

   /// <summary>
   /// Holds the connection strings of the ERP database ("Oltre") and of the terminals' database ("TouchFlow").
   /// The databases are SQLite files, yet a connection string keeps its SQL Server form (Data Source, Initial Catalog,
   /// User ID, Password); its Data Source is the folder that holds the databases and each database is the file
   /// "Initial Catalog".db in it. Only that file goes to SQLite; user and password stay for the callers that read them.
   /// </summary>
   public partial class HandleDb
   {
      public const string TouchDbName = "TouchFlow";
      public const string DbFileExtension = ".db";
      /// <summary>Schema version written in each database; an older one makes the Oltre database ValidoDaConvertire.</summary>
      public const int SchemaVersion = 1;

      private ConnStringBuilder m_OltreConnStr;
      private ConnStringBuilder m_TouchConnStr;

      public HandleDb(string strOltreConnStr, string strTouchConnStr)
      {
         m_OltreConnStr = new ConnStringBuilder(strOltreConnStr);
         m_TouchConnStr = new ConnStringBuilder(strTouchConnStr);
         if (m_TouchConnStr.InitialCatalog.Length == 0)
            m_TouchConnStr.InitialCatalog = TouchDbName;
         StatoOltreDb = StatiDb.UNINITIALIZED;
      }

      public StatiDb StatoOltreDb { get; set; }

      /// <summary>The "server": the folder that holds the databases.</summary>
      public string DataSource { get { return m_OltreConnStr.DataSource; } }

      public string GetOltreDbName() { return m_OltreConnStr.InitialCatalog; }
      public void SetOltreDbName(string strName) { m_OltreConnStr.InitialCatalog = strName; }
      public string GetOltreDbUserID() { return m_OltreConnStr.UserID; }
      public string GetOltreDbPassword() { return m_OltreConnStr.Password; }
      public string GetOltreDbConnectionString() { return m_OltreConnStr.ToString(); }
      public string GetTouchDbConnectionString() { return m_TouchConnStr.ToString(); }

      /// <summary>Installs a new Oltre connection string. An integrated log-in carries no user and password.</summary>
      public void SetOltreDbConnString(string strConnStr, DbLogIn logIn)
      {
         ConnStringBuilder connStr = new ConnStringBuilder(strConnStr);
         if (logIn == DbLogIn.WindowsLogIn)
         {
            connStr.UserID = "";
            connStr.Password = "";
         }
         else
         {
            if (connStr.UserID.Length == 0) connStr.UserID = m_OltreConnStr.UserID;
            if (connStr.Password.Length == 0) connStr.Password = m_OltreConnStr.Password;
         }
         m_OltreConnStr = connStr;
      }

      /// <summary>The SQLite file of a database of this server.</summary>
      public string GetDbFilePath(string strDbName)
      {
         string strFolder = m_OltreConnStr.DataSource.Length > 0 ? m_OltreConnStr.DataSource : m_TouchConnStr.DataSource;
         if (strDbName == TouchDbName || strDbName == m_TouchConnStr.InitialCatalog)
            strFolder = m_TouchConnStr.DataSource.Length > 0 ? m_TouchConnStr.DataSource : strFolder;
         return Path.Combine(Path.GetFullPath(strFolder.Length > 0 ? strFolder : "."), strDbName + DbFileExtension);
      }

      public SqliteConnection Open(DbTarget target)
      {
         string strDbName = target == DbTarget.Oltre ? GetOltreDbName() : m_TouchConnStr.InitialCatalog;
         return OpenFile(GetDbFilePath(strDbName));
      }

      public SqliteConnection OpenOltre() { return Open(DbTarget.Oltre); }
      public SqliteConnection OpenTouch() { return Open(DbTarget.Touch); }

      internal static SqliteConnection OpenFile(string strFile)
      {
         Directory.CreateDirectory(Path.GetDirectoryName(strFile));
         SqliteConnection conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = strFile, Pooling = false }.ToString());
         conn.Open();
         using (SqliteCommand cmd = conn.CreateCommand())
         {
            cmd.CommandText = "PRAGMA foreign_keys = ON;";
            cmd.ExecuteNonQuery();
         }
         return conn;
      }

      /// <summary>Builds a command whose values are bound as the parameters @p0, @p1, ... in order.</summary>
      public static SqliteCommand Command(SqliteConnection conn, string strSql, params object[] values)
      {
         SqliteCommand cmd = conn.CreateCommand();
         cmd.CommandText = strSql;
         for (int i = 0; i < values.Length; i++)
            cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
         return cmd;
      }

      /// <summary>A command inside the transaction tx, its values bound as @p0, @p1, ... in order.</summary>
      public static SqliteCommand Command(SqliteTransaction tx, string strSql, params object[] values)
      {
         SqliteCommand cmd = Command(tx.Connection, strSql, values);
         cmd.Transaction = tx;
         return cmd;
      }

      public static int Exec(SqliteTransaction tx, string strSql, params object[] values)
      {
         using (SqliteCommand cmd = Command(tx, strSql, values))
            return cmd.ExecuteNonQuery();
      }

      public static object Scalar(SqliteTransaction tx, string strSql, params object[] values)
      {
         using (SqliteCommand cmd = Command(tx, strSql, values))
            return cmd.ExecuteScalar();
      }

      public int Exec(DbTarget target, string strSql, params object[] values)
      {
         using (SqliteConnection conn = Open(target))
         using (SqliteCommand cmd = Command(conn, strSql, values))
            return cmd.ExecuteNonQuery();
      }

      public object Scalar(DbTarget target, string strSql, params object[] values)
      {
         using (SqliteConnection conn = Open(target))
         using (SqliteCommand cmd = Command(conn, strSql, values))
         {
            object obj = cmd.ExecuteScalar();
            return obj == DBNull.Value ? null : obj;
         }
      }

      public List<T> Query<T>(DbTarget target, string strSql, Func<SqliteDataReader, T> map, params object[] values)
      {
         List<T> list = new List<T>();
         using (SqliteConnection conn = Open(target))
         using (SqliteCommand cmd = Command(conn, strSql, values))
         using (SqliteDataReader rdr = cmd.ExecuteReader())
            while (rdr.Read())
               list.Add(map(rdr));
         return list;
      }

      /// <summary>
      /// Creates the tables that the jobs use when they are missing: every embedded script Schema/Oltre.*.sql goes to
      /// the Oltre database, every Schema/Touch.*.sql to the TouchFlow database. Returns false, with the error in
      /// sbMsg, when a script fails.
      /// </summary>
      public bool CreateSchema(StringBuilder sbMsg)
      {
         return CreateSchema(DbTarget.Touch, sbMsg) && CreateSchema(DbTarget.Oltre, sbMsg);
      }

      public bool CreateSchema(DbTarget target, StringBuilder sbMsg)
      {
         try
         {
            using (SqliteConnection conn = Open(target))
            {
               foreach (string strScript in GetSchemaScripts(target))
                  using (SqliteCommand cmd = Command(conn, strScript))
                     cmd.ExecuteNonQuery();
               using (SqliteCommand cmd = Command(conn, "PRAGMA user_version = " + SchemaVersion + ";"))
                  cmd.ExecuteNonQuery();
            }
            if (target == DbTarget.Oltre)
               StatoOltreDb = StatiDb.Valido;
            return true;
         }
         catch (Exception ex)
         {
            if (target == DbTarget.Oltre)
               StatoOltreDb = StatiDb.NonValido;
            sbMsg.AppendLine(ex.Message);
            return false;
         }
      }

      /// <summary>
      /// Points the Oltre connection at the named database and checks it: a missing file or one that isn't a database
      /// of this program is NonValido; one with an older schema is ValidoDaConvertire (returns true); the current
      /// schema is Valido.
      /// </summary>
      public bool IsOltreDbDaConvertire(string strDbName, bool bIsTFM5Stelle, StringBuilder sbMsg)
      {
         SetOltreDbName(strDbName);
         string strFile = GetDbFilePath(strDbName);
         if (!File.Exists(strFile))
         {
            StatoOltreDb = StatiDb.NonValido;
            sbMsg.AppendLine(strFile);
            return false;
         }
         try
         {
            long lVersion;
            using (SqliteConnection conn = OpenFile(strFile))
            using (SqliteCommand cmd = Command(conn, "PRAGMA user_version;"))
               lVersion = (long)cmd.ExecuteScalar();
            StatoOltreDb = lVersion == SchemaVersion ? StatiDb.Valido : lVersion < SchemaVersion ? StatiDb.ValidoDaConvertire : StatiDb.NonValido;
         }
         catch (SqliteException ex)
         {
            StatoOltreDb = StatiDb.NonValido;
            sbMsg.AppendLine(ex.Message);
         }
         return StatoOltreDb == StatiDb.ValidoDaConvertire;
      }

      /// <summary>Brings the Oltre database in use up to the schema of this version.</summary>
      public bool DoConversioneOltreDb(StringBuilder sbMsg)
      {
         return CreateSchema(DbTarget.Oltre, sbMsg);
      }

      /// <summary>Copies the named database into strFile with SQLite's backup API.</summary>
      public bool BackupDatabase(string strDbName, string strFile, StringBuilder sbMsg)
      {
         return CopyDatabase(GetDbFilePath(strDbName), strFile, DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_BACKUP_OK, sbMsg);
      }

      /// <summary>Copies strFile, made by BackupDatabase, back over the named database.</summary>
      public bool RestoreDatabase(string strDbName, string strFile, StringBuilder sbMsg)
      {
         if (!File.Exists(strFile))
         {
            sbMsg.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_BACKUP_NOT_FOUND.Replace(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, strFile));
            return false;
         }
         return CopyDatabase(strFile, GetDbFilePath(strDbName), DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_RESTORE_OK, sbMsg);
      }

      private static bool CopyDatabase(string strFrom, string strTo, string strOkMsg, StringBuilder sbMsg)
      {
         try
         {
            using (SqliteConnection source = OpenFile(strFrom))
            using (SqliteConnection destination = OpenFile(strTo))
               source.BackupDatabase(destination);
            sbMsg.Append(strOkMsg.Replace(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, strTo));
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED).AppendLine().Append(ex.Message);
            return false;
         }
      }

      private static IEnumerable<string> GetSchemaScripts(DbTarget target)
      {
         Assembly asm = typeof(HandleDb).Assembly;
         List<string> names = new List<string>();
         foreach (string strName in asm.GetManifestResourceNames())
            if (strName.StartsWith("Schema." + target + ".") && strName.EndsWith(".sql"))
               names.Add(strName);
         names.Sort(StringComparer.Ordinal);
         foreach (string strName in names)
            using (StreamReader rdr = new StreamReader(asm.GetManifestResourceStream(strName)))
               yield return rdr.ReadToEnd();
      }
   }
}
