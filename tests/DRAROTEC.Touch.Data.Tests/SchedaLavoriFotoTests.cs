/*
 * Exercises the work sheet, photo, spare-parts order and photo options calls on a TestDb.
 * Work-sheet items are tracked as new, modified or deleted and saved in a single call, whose flag
 * decides whether pending deletions are written. Ricarica builds a fresh job holding only PraCod
 * and DocCod, so that reloads read from the database. Photos are added from a file and saved
 * asynchronously through a BLL that shares the temporary folder. CleanUpFoto discards unsaved
 * changes, restores removed photos and empties that folder.
 */
using System.Text;
using DRAROTEC.Touch.Data;

namespace DRAROTEC.Touch.Data.Tests
{
   /// <summary>
   /// The job's windows through the calls they and their callers make: the work sheet (SchedaLavoriWnd with
   /// MainWnd.ElabSchedaLavori), the photos (FotoGalleryWnd, FotoManagerWindow), the spare-parts order and the photo options.
   /// </summary>
   public class SchedaLavoriFotoTests
   {
      private static Commessa Ricarica(TestDb t, Commessa c)
      {
         // Only the two codes are copied before the items load, so nothing edited in memory
         // reaches the result.
         Commessa r = new Commessa(false) { PraCod = c.PraCod };
         r.SchedaLavori.DocCod = c.SchedaLavori.DocCod;
         Assert.True(t.HandleData.LoadVociSchedaLavori(r, t.Messages), t.Messages.ToString());
         return r;
      }

      [Fact]
      public void SchedaLavori_VociAggiunteModificateEliminateSalvate()
      {
         using var t = new TestDb();
         StringBuilder sb = new StringBuilder();
         Commessa c = new Commessa(true) { DataEntrata = new DateTime(2025, 5, 2) };
         c.Veicolo.Targa = "AA111BB";
         Assert.True(t.HandleData.Save(c, sb, true), sb.ToString());

         // IsNew marks items to be inserted, which HasVociNewOrModified then reports.
         c.SchedaLavori.VociSchedaLavori.Add(new VoceSchedaLavori { Descrizione = "Tagliando", Quantita = 1, Prezzo = 120, IsNew = true });
         c.SchedaLavori.VociSchedaLavori.Add(new VoceSchedaLavori { Descrizione = "Lavaggio", Quantita = 2, Prezzo = 10, IsNew = true });
         Assert.True(c.SchedaLavori.VociSchedaLavori.HasVociNewOrModified());
         c.Veicolo.Targa = "CC222DD";
         // The vehicle, the items and the recalculation flag are written by three separate calls.
         Assert.True(t.HandleData.UpdateVeicolo(c.Veicolo, sb), sb.ToString());
         Assert.True(t.HandleData.SaveVociSchedaLavori(c, false, sb), sb.ToString());
         Assert.True(t.HandleData.UpdateStatoRicalcoloSchedaLavori(c, sb), sb.ToString());
         Assert.Equal("CC222DD", t.HandleDb.Scalar(DbTarget.Oltre, "SELECT Targa FROM Veicoli WHERE VeiCod = @p0", c.Veicolo.VeiCod));
         // DaRicalcolare comes back as a long, hence 1L.
         Assert.Equal(1L, t.HandleDb.Scalar(DbTarget.Oltre, "SELECT DaRicalcolare FROM SchedeLavoriRicalcolo WHERE DocCod = @p0", c.SchedaLavori.DocCod));

         Commessa r = Ricarica(t, c);
         // Items reload in the order they were added and are no longer flagged new.
         Assert.Equal(new[] { "Tagliando", "Lavaggio" }, r.SchedaLavori.VociSchedaLavori.Select(v => v.Descrizione));
         Assert.False(r.SchedaLavori.VociSchedaLavori.HasVociNewOrModified());
         // One item is changed and the other is marked deleted with Elimina.
         r.SchedaLavori.VociSchedaLavori[0].Prezzo = 150;
         r.SchedaLavori.VociSchedaLavori.Elimina(r.SchedaLavori.VociSchedaLavori[1]);
         Assert.True(r.SchedaLavori.VociSchedaLavori.HasVociDeleted());
         // With true, the pending deletion is written along with the price change.
         Assert.True(t.HandleData.SaveVociSchedaLavori(r, true, sb), sb.ToString());
         VoceSchedaLavori v = Assert.Single(Ricarica(t, c).SchedaLavori.VociSchedaLavori);
         // Importo 150 matches quantity 1 times the new price 150.
         Assert.Equal(150, v.Importo);

         // The user declines the deletion: the item stays in the database.
         r.SchedaLavori.VociSchedaLavori.Elimina(r.SchedaLavori.VociSchedaLavori[0]);
         // With false, the pending deletion is not written.
         Assert.True(t.HandleData.SaveVociSchedaLavori(r, false, sb), sb.ToString());
         Assert.Single(Ricarica(t, c).SchedaLavori.VociSchedaLavori);
      }

      [Fact]
      public async Task Foto_SalvateRicaricateTolteScartate()
      {
         using var t = new TestDb();
         StringBuilder sb = new StringBuilder();
         // The temporary folder sits under the test folder, and the BLL gets the same path so that
         // saving and cleanup use it.
         t.HandleData.OpzioniFoto.CartellaTemp = Path.Combine(t.Folder, "temp");
         BLL bll = new BLL("io", "pc1") { Db = t.HandleDb, CartellaTempFoto = t.HandleData.OpzioniFoto.CartellaTemp };
         string strFile = Path.Combine(t.Folder, "a.jpg");
         File.WriteAllBytes(strFile, new byte[] { 1, 2, 3 });
         Commessa c = new Commessa(false) { PraCod = "2025/7" };
         t.HandleData.AggiungiFoto(c.Fotografie, strFile);
         // Adding the same file twice gives two photos, and both are stored.
         t.HandleData.AggiungiFoto(c.Fotografie, strFile);
         Assert.True(await bll.DoSaveFotoAsync(c, sb, true), sb.ToString());
         // Saving leaves the temporary folder empty.
         Assert.Empty(Directory.GetFiles(t.HandleData.OpzioniFoto.CartellaTemp));

         Commessa r = new Commessa(false) { PraCod = "2025/7" };
         Assert.True(t.HandleData.LoadFotografie(r, sb), sb.ToString());
         Assert.Equal(2, r.Fotografie.Count);
         Assert.Equal(new byte[] { 1, 2, 3 }, r.Fotografie[0].Immagine);
         r.Fotografie[0].IsDeleted = true;
         Assert.True(await bll.DoSaveFotoAsync(r, sb, true), sb.ToString());
         // After saving, the photo marked deleted is gone from the list as well.
         Assert.Single(r.Fotografie);

         // Discarded (gallery cancelled): the new photo goes, the removed one comes back, the temporary file is deleted.
         t.HandleData.AggiungiFoto(r.Fotografie, strFile);
         r.Fotografie[0].IsDeleted = true;
         bll.CleanUpFoto(r.Fotografie);
         Assert.False(Assert.Single(r.Fotografie).IsDeleted);
         Assert.Empty(Directory.GetFiles(t.HandleData.OpzioniFoto.CartellaTemp));
         // The reload finds one photo, so the discarded photo was never stored.
         Assert.True(t.HandleData.LoadFotografie(r, sb));
         Assert.Single(r.Fotografie);
      }

      [Fact]
      public void OrdineRicambi_StatoImpostatoERiletto()
      {
         using var t = new TestDb();
         StringBuilder sb = new StringBuilder();
         // Inserts an order with one line for PraCod "2025/3" directly.
         t.HandleDb.Exec(DbTarget.Oltre, "INSERT INTO OrdiniRicambi (PraCod, NumOrdine, Fornitore) VALUES (@p0, 'R12', 'Ricambi Srl')", "2025/3");
         t.HandleDb.Exec(DbTarget.Oltre, "INSERT INTO RigheOrdiniRicambi (PraCod, CodArticolo, Descrizione, Quantita) VALUES (@p0, 'F1', 'Filtro', 2)", "2025/3");
         OrdineRicambi ordine = new OrdineRicambi();
         Assert.True(t.HandleData.LoadOrdineRicambi("2025/3", ordine, sb), sb.ToString());
         Assert.Equal("Filtro", Assert.Single(ordine.Righe).Descrizione);
         ordine.StatoRicevimento = (int)StatiRicevimentoOrdineRicambi.Ricevuto;
         Assert.True(t.HandleData.SaveStatoOrdineRicambi(ordine, sb), sb.ToString());

         // Returns the stored state through the out value, and false for a PraCod with no order.
         Assert.True(t.HandleDb.SetStatoOrdineRicambi("2025/3", out int iStato, sb));
         Assert.Equal(StatiRicevimentoOrdineRicambi.Ricevuto, (StatiRicevimentoOrdineRicambi)iStato);
         Assert.False(t.HandleDb.SetStatoOrdineRicambi("2025/4", out iStato, sb));
         Assert.False(t.HandleData.LoadOrdineRicambi("2025/4", ordine, sb));
         // The two failures for "2025/4" wrote no message.
         Assert.Equal(0, sb.Length);
      }

      [Fact]
      public void OpzioniFoto_SalvateERilette()
      {
         using var t = new TestDb();
         StringBuilder sb = new StringBuilder();
         // Saved, then reloaded into HandleData.OpzioniFoto to be read back.
         Assert.True(t.HandleData.SaveOpzioniFoto(new OpzioniFoto { CartellaFotoDaAssegnare = @"C:\Foto", EliminaFotoAssegnate = true }, sb), sb.ToString());
         Assert.True(t.HandleData.LoadOpzioniFoto(sb), sb.ToString());
         Assert.Equal(@"C:\Foto", t.HandleData.OpzioniFoto.CartellaFotoDaAssegnare);
         Assert.True(t.HandleData.OpzioniFoto.EliminaFotoAssegnate);
      }
   }
}
