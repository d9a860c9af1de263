/*
 * Tests HandleDb's handling of the database files in a TestDb folder. It checks that setup creates
 * both files and leaves the Oltre database ON_SERVICE, and how the database list and
 * IsOltreDbDaConvertire treat a text file, a missing name and a zero-length file. It also checks
 * that a backup restores earlier row values and that a restore from a missing file fails.
 */
using System.Text;
using DRAROTEC.Touch.Data;

namespace DRAROTEC.Touch.Data.Tests
{
   /// <summary>App.OperazioniPreliminariSuiDb, PageDatabases' check of a new database, and MenuUtility's backup and restore.</summary>
   public class DatabaseTests
   {
      [Fact]
      public void PreliminariesCreateBothDatabases()
      {
         using var t = new TestDb();
         Assert.True(File.Exists(Path.Combine(t.Folder, "TouchFlowManager.db")));
         Assert.True(File.Exists(Path.Combine(t.Folder, "TouchFlow.db")));
         Assert.Equal(StatiDb.ON_SERVICE, t.HandleDb.StatoOltreDb);
      }

      [Fact]
      public void DatabaseSelectionRefusesAnInvalidOneAndConvertsAnOldOne()
      {
         using var t = new TestDb();
         var sb = new StringBuilder();
         // Rotto holds plain text and Vecchio is zero bytes long. Below, the first counts as
         // invalid and the second as an old database to convert.
         File.WriteAllText(Path.Combine(t.Folder, "Rotto.db"), "not a database");
         File.WriteAllBytes(Path.Combine(t.Folder, "Vecchio.db"), new byte[0]);

         var list = new DatabaseList();
         t.HandleData.Load(list);
         // TouchFlow is expected to be absent from the list while TouchFlowManager is present.
         // Sorting makes the check independent of the order Load returns.
         Assert.Equal(new[] { "Rotto", "TouchFlowManager", "Vecchio" }, list.Select(d => d.Nome).OrderBy(n => n));

         Assert.False(t.HandleDb.IsOltreDbDaConvertire("Rotto", false, sb));
         Assert.Equal(StatiDb.NonValido, t.HandleDb.StatoOltreDb);
         // A name with no file gives the same result as an unreadable file: false, and state
         // NonValido.
         Assert.False(t.HandleDb.IsOltreDbDaConvertire("Mancante", false, sb));
         Assert.Equal(StatiDb.NonValido, t.HandleDb.StatoOltreDb);

         Assert.True(t.HandleDb.IsOltreDbDaConvertire("Vecchio", false, sb));
         Assert.Equal(StatiDb.ValidoDaConvertire, t.HandleDb.StatoOltreDb);
         Assert.True(t.HandleDb.DoConversioneOltreDb(sb));
         // After conversion the same file no longer needs converting, the state is ON_SERVICE and
         // Vecchio is the Oltre database in use.
         Assert.False(t.HandleDb.IsOltreDbDaConvertire("Vecchio", false, sb));
         Assert.Equal(StatiDb.ON_SERVICE, t.HandleDb.StatoOltreDb);
         Assert.Equal("Vecchio", t.HandleDb.GetOltreDbName());
      }

      [Fact]
      public void RestoreBringsBackTheBackedUpRows()
      {
         using var t = new TestDb();
         var sb = new StringBuilder();
         string strBackup = Path.Combine(t.Folder, "Backup", "TouchFlow.bak");
         t.HandleDb.Exec(DbTarget.Touch, "CREATE TABLE Prova (Valore TEXT)");
         t.HandleDb.Exec(DbTarget.Touch, "INSERT INTO Prova VALUES (@p0)", "prima");

         Assert.True(t.HandleDb.BackupDatabase("TouchFlow", strBackup, sb), sb.ToString());
         // Restore must bring back prima, written before the backup, over dopo, written after it.
         t.HandleDb.Exec(DbTarget.Touch, "UPDATE Prova SET Valore = @p0", "dopo");
         Assert.True(t.HandleDb.RestoreDatabase("TouchFlow", strBackup, sb), sb.ToString());

         Assert.Equal("prima", t.HandleDb.Scalar(DbTarget.Touch, "SELECT Valore FROM Prova"));
         // A restore from a backup file that does not exist returns false.
         Assert.False(t.HandleDb.RestoreDatabase("TouchFlow", Path.Combine(t.Folder, "nessuno.bak"), sb));
      }
   }
}
