using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace DRAROTEC.Touch.Data
{
   /// <summary>La scheda lavori di una commessa: il documento (DocCod, DocAnno, DocNumero) e le sue voci.</summary>
   public partial class SchedaLavori
   {
      public int DocAnno { get; set; }
      public int DocNumero { get; set; }
      public string DocCod { get; set; } = "";
      public VociSchedaLavori VociSchedaLavori { get; set; } = new VociSchedaLavori();
      public bool IsModified { get; set; }
   }

   /// <summary>Una voce (lavoro) della scheda lavori.</summary>
   public partial class VoceSchedaLavori : INotifyPropertyChanged
   {
      private string m_strDescrizione = "";
      private double m_dQuantita = 1;
      private double m_dPrezzo;

      public long VocKey { get; set; }
      public string DocCod { get; set; } = "";
      public string Descrizione { get { return m_strDescrizione; } set { m_strDescrizione = value ?? ""; Changed("Descrizione"); } }
      public double Quantita { get { return m_dQuantita; } set { m_dQuantita = value; Changed("Quantita"); } }
      public double Prezzo { get { return m_dPrezzo; } set { m_dPrezzo = value; Changed("Prezzo"); } }
      public double Importo { get { return m_dQuantita * m_dPrezzo; } }
      public double VocAliqIva { get; set; }
      public string IvaCod { get; set; } = "";
      public int OpeKey { get; set; }
      public bool IsNew { get; set; }
      /// <summary>Set by every change of a shown value; cleared by the save.</summary>
      public bool IsModified { get; set; }

      public VoceSchedaLavori Clone() { return (VoceSchedaLavori)MemberwiseClone(); }

      public event PropertyChangedEventHandler PropertyChanged;
      private void Changed(string strProp)
      {
         IsModified = true;
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strProp));
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Importo"));
      }
   }

   /// <summary>Le voci di una scheda lavori; le voci tolte restano in VociEliminate fino al salvataggio.</summary>
   public partial class VociSchedaLavori : ObservableCollection<VoceSchedaLavori>
   {
      public VociSchedaLavori() { }

      /// <summary>Una voce per ogni voce predefinita.</summary>
      public VociSchedaLavori(List<VocePredefinita> vociPredefinite)
      {
         foreach (VocePredefinita VOCEPRED in vociPredefinite)
            if (VOCEPRED != null)
               Add(VOCEPRED.ToVoceSchedaLavori());
      }

      public List<VoceSchedaLavori> VociEliminate { get; } = new List<VoceSchedaLavori>();

      /// <summary>Toglie la voce; quelle già salvate si ricordano per la cancellazione.</summary>
      public void Elimina(VoceSchedaLavori VOCE)
      {
         if (Remove(VOCE) && !VOCE.IsNew)
            VociEliminate.Add(VOCE);
      }

      public bool HasVociDeleted() { return VociEliminate.Count > 0; }
      public bool HasVociNewOrModified() { return this.Any(v => v != null && (v.IsNew || v.IsModified)); }
   }
}

namespace DRAROTEC.Touch.Data
{
   /// <summary>Una voce predefinita: le voci della scheda lavori di una nuova commessa si fanno da queste.</summary>
   public partial class VocePredefinita
   {
      public string Descrizione { get; set; } = "";
      public double Quantita { get; set; } = 1;
      public double Prezzo { get; set; }

      public VoceSchedaLavori ToVoceSchedaLavori()
      {
         return new VoceSchedaLavori { Descrizione = Descrizione, Quantita = Quantita, Prezzo = Prezzo, IsNew = true };
      }
   }
}
