using System.Collections.ObjectModel;

namespace DRAROTEC.Touch.Data
{
   public class DatabaseInfo
   {
      public string Nome { get; set; } = "";
   }

   /// <summary>The databases that PageDatabases offers.</summary>
   public class DatabaseList : ObservableCollection<DatabaseInfo>
   {
      public DatabaseList() { }

      /// <summary>A list of one database only.</summary>
      public DatabaseList(string strNome)
      {
         Add(new DatabaseInfo { Nome = strNome });
      }
   }
}
