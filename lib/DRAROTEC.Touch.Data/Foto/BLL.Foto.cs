using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using DRAROTEC.Common.Sys;

namespace DRAROTEC.Touch.Data
{
   /// <summary>Salvataggio in background delle foto delle commesse e pulizia della cartella temporanea.</summary>
   public partial class BLL
   {
      /// <summary>La cartella temporanea delle foto (da HandleData.LoadOpzioniFoto).</summary>
      internal string CartellaTempFoto { get; set; } = "";

      /// <summary>
      /// Salva in background le foto nuove e tolte della commessa (il task sta in Tasks finché non finisce), poi pulisce
      /// la cartella temporanea. Con bUnlockPratica rilascia il blocco della pratica tenuto da questo utente.
      /// Torna false, con l'errore in sbMsg, se il salvataggio non riesce: le modifiche restano da salvare.
      /// </summary>
      public async Task<bool> DoSaveFotoAsync(Commessa COMMESSA, StringBuilder sbMsg, bool bUnlockPratica)
      {
         bool bOk = true;
         Fotografia[] FOTO = COMMESSA.Fotografie.ToArray();
         if (FOTO.Any(f => f.IsNew || f.IsDeleted))
         {
            HandleDb db = Db;
            string strPraCod = COMMESSA.PraCod;
            StringBuilder sbErr = new StringBuilder();
            Task<bool> task = Task.Run(() => db != null ? HandleData.SaveFotografie(db, strPraCod, FOTO, sbErr) : false);
            Tasks.Add(task);
            try
            {
               bOk = await task;
            }
            finally
            {
               Tasks.Remove(task);
            }
            if (!bOk)
               sbMsg.Append(sbErr.Length > 0 ? sbErr.ToString() : DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_FAILED);
         }
         if (bOk)
         {
            foreach (Fotografia F in FOTO.Where(f => f.IsDeleted))
               COMMESSA.Fotografie.Remove(F);
            CleanUpFoto(COMMESSA.Fotografie);
         }
         if (bUnlockPratica && COMMESSA.IsLockedPratica == true)
            UnlockPratica(COMMESSA);
         return bOk;
      }

      /// <summary>
      /// Scarta le modifiche non salvate delle foto (toglie le nuove, rimette le tolte) e cancella i file temporanei
      /// delle foto (i soli file che il programma ha messo nella cartella temporanea).
      /// </summary>
      public void CleanUpFoto(Fotografie FOTOGRAFIE)
      {
         if (FOTOGRAFIE != null)
            foreach (Fotografia F in FOTOGRAFIE.ToArray())
            {
               if (F.IsNew)
                  FOTOGRAFIE.Remove(F);
               F.IsDeleted = false;
               F.FileTemp = "";
            }
         try
         {
            if (CartellaTempFoto.IsNotEmpty() && Directory.Exists(CartellaTempFoto))
               foreach (string strFile in Directory.GetFiles(CartellaTempFoto))
                  if (IsFileTempFoto(strFile))
                     File.Delete(strFile);
         }
         catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
         {
            ExceptionsLogManager.WriteLog(ex, typeof(BLL).Assembly.FullName);
         }
      }

      /// <summary>I file temporanei delle foto hanno per nome un Guid (HandleData.AggiungiFoto).</summary>
      private static bool IsFileTempFoto(string strFile)
      {
         string strNome = Path.GetFileNameWithoutExtension(strFile);
         return strNome.Length == 32 && Guid.TryParseExact(strNome, "N", out _);
      }
   }
}
