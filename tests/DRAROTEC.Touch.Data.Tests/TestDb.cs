using System.Text;
using DRAROTEC.Touch.Data;

// BLL.Instance (the locks) is one for the program, as in App: the tests take turns with it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DRAROTEC.Touch.Data.Tests
{
   /// <summary>
   /// Both databases of the program in a new temporary folder, prepared as App.OperazioniPreliminariSuiDb prepares
   /// them; HandleData is the facade that the screens reach as App.ThisApp.HandleData.
   /// </summary>
   public sealed class TestDb : IDisposable
   {
      public TestDb(string strOltreDbName = "TouchFlowManager")
      {
         Folder = Path.Combine(Path.GetTempPath(), "tfm-tests-" + Guid.NewGuid().ToString("N"));
         Directory.CreateDirectory(Folder);
         HandleDb = new HandleDb("Data Source=" + Folder + ";Initial Catalog=" + strOltreDbName + ";User ID=oltre;Password=oltre",
                                 "Data Source=" + Folder + ";Initial Catalog=TouchFlow");
         HandleData = new HandleData(HandleDb);
         Messages = new StringBuilder();
         Assert.True(HandleDb.CreateSchema(Messages), Messages.ToString());
         HandleData.PreLoadData(false, Messages);
      }

      public string Folder { get; }
      public HandleDb HandleDb { get; }
      public HandleData HandleData { get; }
      public StringBuilder Messages { get; }

      public void Dispose()
      {
         try { Directory.Delete(Folder, true); } catch (IOException) { }
      }
   }
}
