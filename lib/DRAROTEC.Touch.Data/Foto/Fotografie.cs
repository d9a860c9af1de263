using System.Collections.ObjectModel;
using System.Linq;

namespace DRAROTEC.Touch.Data
{
   /// <summary>
   /// Una fotografia di una pratica. Quelle nuove stanno in un file della cartella temporanea (FileTemp)
   /// fino al salvataggio, che le scrive nel database.
   /// </summary>
   public partial class Fotografia
   {
      public long FotoKey { get; set; }
      public string NomeFile { get; set; } = "";
      public byte[] Immagine { get; set; }
      public string FileTemp { get; set; } = "";
      public bool IsNew { get; set; }
      public bool IsDeleted { get; set; }
   }

   /// <summary>Le fotografie di una commessa (Commessa.Fotografie).</summary>
   public partial class Fotografie : ObservableCollection<Fotografia>
   {
      public bool HasChanges() { return this.Any(f => f.IsNew || f.IsDeleted); }
   }

   /// <summary>Opzioni delle fotografie (tabella OpzioniFoto del database TouchFlow).</summary>
   public partial class OpzioniFoto
   {
      /// <summary>Cartella delle foto ancora da assegnare alle commesse.</summary>
      public string CartellaFotoDaAssegnare { get; set; } = "";
      /// <summary>Cartella temporanea delle foto aggiunte e non ancora salvate.</summary>
      public string CartellaTemp { get; set; } = "";
      /// <summary>Se vero i file assegnati ad una commessa si tolgono dalla cartella delle foto da assegnare.</summary>
      public bool EliminaFotoAssegnate { get; set; }

      public string GetCartellaTemp()
      {
         return CartellaTemp.IsNotEmpty() ? CartellaTemp : System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tos_temp");
      }
   }

   /// <summary>Stato di ricevimento dell'ordine ricambi di una pratica (OrdiniRicambi.StatoRicevimento).</summary>
   public enum StatiRicevimentoOrdineRicambi { DaRicevere = 0, RicevutoParzialmente = 1, Ricevuto = 2 }

   /// <summary>L'ordine ricambi di una pratica e le sue righe.</summary>
   public partial class OrdineRicambi
   {
      public string PraCod { get; set; } = "";
      public string NumOrdine { get; set; } = "";
      public string DataOrdine { get; set; } = "";
      public string Fornitore { get; set; } = "";
      public int StatoRicevimento { get; set; }
      public ObservableCollection<RigaOrdineRicambi> Righe { get; } = new ObservableCollection<RigaOrdineRicambi>();
   }

   public partial class RigaOrdineRicambi
   {
      public string CodArticolo { get; set; } = "";
      public string Descrizione { get; set; } = "";
      public double Quantita { get; set; }
   }
}
