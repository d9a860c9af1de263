/*
 * Loads and saves the photo options and the photos of a pratica. The options sit in row Id 1 of
 * the TouchFlow database and are loaded by PreLoadFoto during PreLoadData, which also sets BLL's
 * temporary photo folder. Photos come from FotoPratiche in the Oltre database. AggiungiFoto copies
 * a chosen file into the temporary folder and marks it new. SaveFotografie later writes the new
 * photos and deletes the removed ones in a single transaction.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace DRAROTEC.Touch.Data
{
   /// <summary>Fotografie delle pratiche e loro opzioni.</summary>
   public partial class HandleData
   {
      public OpzioniFoto OpzioniFoto { get; private set; } = new OpzioniFoto();

      partial void PreLoadFoto(StringBuilder sbMsg)
      {
         LoadOpzioniFoto(sbMsg);
      }

      /// <summary>Rilegge le opzioni delle foto dal database TouchFlow (i valori di default se non ancora salvate).</summary>
      public bool LoadOpzioniFoto(StringBuilder sbMsg)
      {
         try
         {
            var list = Db.Query(DbTarget.Touch, "SELECT CartellaFotoDaAssegnare, CartellaTemp, EliminaFotoAssegnate FROM OpzioniFoto WHERE Id = 1",
               r => new OpzioniFoto { CartellaFotoDaAssegnare = r.GetString(0), CartellaTemp = r.GetString(1), EliminaFotoAssegnate = r.GetInt32(2) != 0 });
            // With no row Id 1 (options never saved) the defaults apply: empty folders and false.
            OpzioniFoto OPZ = list.Count > 0 ? list[0] : new OpzioniFoto();
            // Values are copied into the existing instance rather than replacing it, so every
            // reference to OpzioniFoto sees the new values.
            OpzioniFoto.CartellaFotoDaAssegnare = OPZ.CartellaFotoDaAssegnare;
            OpzioniFoto.CartellaTemp = OPZ.CartellaTemp;
            OpzioniFoto.EliminaFotoAssegnate = OPZ.EliminaFotoAssegnate;
            // With an empty CartellaTemp this is the "tos_temp" folder under the system temp path.
            BLL.Instance.CartellaTempFoto = OpzioniFoto.GetCartellaTemp();
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      public bool SaveOpzioniFoto(OpzioniFoto OPZ, StringBuilder sbMsg)
      {
         try
         {
            // An upsert on the fixed Id 1, so the table keeps a single row; null folders are
            // stored as empty strings and the flag as 0 or 1.
            Db.Exec(DbTarget.Touch,
               "INSERT INTO OpzioniFoto (Id, CartellaFotoDaAssegnare, CartellaTemp, EliminaFotoAssegnate) VALUES (1, @p0, @p1, @p2) " +
               "ON CONFLICT(Id) DO UPDATE SET CartellaFotoDaAssegnare = @p0, CartellaTemp = @p1, EliminaFotoAssegnate = @p2",
               OPZ.CartellaFotoDaAssegnare ?? "", OPZ.CartellaTemp ?? "", OPZ.EliminaFotoAssegnate ? 1 : 0);
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>Rilegge le foto della pratica della commessa in COMMESSA.Fotografie.</summary>
      public bool LoadFotografie(Commessa COMMESSA, StringBuilder sbMsg)
      {
         try
         {
            var list = Db.Query(DbTarget.Oltre, "SELECT FotoKey, NomeFile, Immagine FROM FotoPratiche WHERE PraCod = @p0 ORDER BY FotoKey",
               r => new Fotografia { FotoKey = r.GetInt64(0), NomeFile = r.GetString(1), Immagine = r.IsDBNull(2) ? null : (byte[])r.GetValue(2) },
               COMMESSA.PraCod ?? "");
            // The same ObservableCollection is refilled rather than replaced, so its change
            // notifications reach whoever observes it.
            COMMESSA.Fotografie.Clear();
            foreach (Fotografia FOTO in list)
               COMMESSA.Fotografie.Add(FOTO);
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      /// <summary>Aggiunge alle foto una copia del file immagine, posta nella cartella temporanea, da salvare.</summary>
      public Fotografia AggiungiFoto(Fotografie FOTOGRAFIE, string strFile)
      {
         string strTemp = OpzioniFoto.GetCartellaTemp();
         Directory.CreateDirectory(strTemp);
         // A new GUID plus the original extension keeps the copy's name unique, e.g. "foto.jpg"
         // becomes 32 hex digits followed by ".jpg". File.Copy throws if the source is missing.
         string strCopia = Path.Combine(strTemp, Guid.NewGuid().ToString("N") + Path.GetExtension(strFile));
         File.Copy(strFile, strCopia);
         // The bytes are read now, so saving only falls back to FileTemp when Immagine is null.
         Fotografia FOTO = new Fotografia { NomeFile = Path.GetFileName(strFile), FileTemp = strCopia, Immagine = File.ReadAllBytes(strCopia), IsNew = true };
         FOTOGRAFIE.Add(FOTO);
         return FOTO;
      }

      /// <summary>
      /// Scrive nel database le foto nuove della commessa e cancella quelle tolte (che restano nella lista, segnate
      /// IsDeleted: le toglie BLL.DoSaveFotoAsync sul thread della finestra).
      /// </summary>
      public bool SaveFotografie(Commessa COMMESSA, StringBuilder sbMsg)
      {
         // Works on an array snapshot, so items the caller later removes from the collection do
         // not disturb the loop.
         return SaveFotografie(Db, COMMESSA.PraCod, COMMESSA.Fotografie.ToArray(), sbMsg);
      }

      internal static bool SaveFotografie(HandleDb db, string strPraCod, Fotografia[] FOTO, StringBuilder sbMsg)
      {
         try
         {
            using (SqliteConnection conn = db.OpenOltre())
            using (SqliteTransaction tr = conn.BeginTransaction())
            {
               foreach (Fotografia F in FOTO)
               {
                  // A photo that was both added and removed was never stored, so nothing is done;
                  // a stored one is deleted by its FotoKey.
                  if (F.IsDeleted)
                  {
                     if (!F.IsNew)
                        HandleDb.Exec(tr, "DELETE FROM FotoPratiche WHERE FotoKey = @p0", F.FotoKey);
                  }
                  else if (F.IsNew)
                     using (SqliteCommand cmd = HandleDb.Command(tr,
                        "INSERT INTO FotoPratiche (PraCod, NomeFile, Immagine, DataIns) VALUES (@p0, @p1, @p2, @p3); SELECT last_insert_rowid();",
                        strPraCod ?? "", F.NomeFile, F.Immagine ?? File.ReadAllBytes(F.FileTemp), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)))
                     {
                        // last_insert_rowid returns the key of the row just inserted, which
                        // becomes the photo's FotoKey.
                        F.FotoKey = (long)cmd.ExecuteScalar();
                     }
               }
               // Everything commits together; if an exception comes first, the transaction is
               // disposed without commit and nothing is written.
               tr.Commit();
            }
            // IsNew is cleared only after the commit, so a failed save leaves the photos new and
            // the save can be repeated.
            foreach (Fotografia F in FOTO)
               F.IsNew = false;
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }
   }
}
