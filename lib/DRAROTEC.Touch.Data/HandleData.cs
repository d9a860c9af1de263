using System.IO;
using System.Text;

namespace DRAROTEC.Touch.Data
{
   /// <summary>
   /// The data facade of the program (App.HandleData): it loads, caches and saves the lists that the screens bind to.
   /// Each area keeps its members in a partial file of its own (HandleData.Area.cs).
   /// </summary>
   public partial class HandleData
   {
      public HandleData(HandleDb handleDb)
      {
         Db = handleDb;
      }

      public HandleDb Db { get; private set; }

      /// <summary>Reloads every list that the screens show, from the databases in use. Returns false on any error.</summary>
      public bool PreLoadData(bool bModalitaOperativaEsterna, StringBuilder sbMsg)
      {
         int iLength = sbMsg.Length;
         PreLoadTerminali(sbMsg);
         PreLoadOperaiMansioni(bModalitaOperativaEsterna, sbMsg);
         PreLoadAnagrafiche(sbMsg);
         PreLoadLavorazioni(sbMsg);
         PreLoadTimbrature(sbMsg);
         PreLoadFoto(sbMsg);
         return sbMsg.Length == iLength;
      }

      // Each area loads its own lists.
      partial void PreLoadTerminali(StringBuilder sbMsg);
      partial void PreLoadOperaiMansioni(bool bModalitaOperativaEsterna, StringBuilder sbMsg);
      partial void PreLoadAnagrafiche(StringBuilder sbMsg);
      partial void PreLoadLavorazioni(StringBuilder sbMsg);
      partial void PreLoadTimbrature(StringBuilder sbMsg);
      partial void PreLoadFoto(StringBuilder sbMsg);

      /// <summary>Makes the Oltre database now in use ready for the entities: its tables are created when missing.</summary>
      public void InitWandEntities()
      {
         Db.CreateSchema(DbTarget.Oltre, new StringBuilder());
      }

      /// <summary>Fills the list with the databases of the server in use (the TouchFlow database is not a choice).</summary>
      public bool Load(DatabaseList listDb)
      {
         listDb.Clear();
         string strFolder = Path.GetDirectoryName(Db.GetDbFilePath(Db.GetOltreDbName()));
         if (!Directory.Exists(strFolder))
            return false;
         foreach (string strFile in Directory.GetFiles(strFolder, "*" + HandleDb.DbFileExtension))
         {
            string strName = Path.GetFileNameWithoutExtension(strFile);
            if (strName != HandleDb.TouchDbName)
               listDb.Add(new DatabaseInfo { Nome = strName });
         }
         return true;
      }
   }
}
