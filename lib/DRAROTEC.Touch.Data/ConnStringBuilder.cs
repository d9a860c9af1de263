/*
 * Reads and writes the four SQL Server style keys of a connection string through the key table of
 * DbConnectionStringBuilder; a null string given to the constructor is parsed as an empty one.
 */
using System.Data.Common;

namespace DRAROTEC.Touch.Data
{
   /// <summary>A connection string in SQL Server form (Data Source, Initial Catalog, User ID, Password).</summary>
   public class ConnStringBuilder : DbConnectionStringBuilder
   {
      public ConnStringBuilder() { }
      public ConnStringBuilder(string strConnStr) { ConnectionString = strConnStr ?? ""; }

      public string DataSource { get { return Get("Data Source"); } set { this["Data Source"] = value; } }
      public string InitialCatalog { get { return Get("Initial Catalog"); } set { this["Initial Catalog"] = value; } }
      public string UserID { get { return Get("User ID"); } set { this["User ID"] = value; } }
      public string Password { get { return Get("Password"); } set { this["Password"] = value; } }

      private string Get(string strKey)
      {
         object obj;
         // A key that is missing or holds null reads as an empty string, so the getters never
         // return null.
         return TryGetValue(strKey, out obj) && obj != null ? obj.ToString() : "";
      }
   }
}
