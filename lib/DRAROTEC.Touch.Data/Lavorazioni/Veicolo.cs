using System.ComponentModel;

namespace DRAROTEC.Touch.Data
{
   /// <summary>The vehicle of a job (table Veicoli). VeiCod is empty until the vehicle is first saved; CliCod is its owner.</summary>
   public partial class Veicolo : TouchItemBase, INotifyPropertyChanged
   {
      private string m_strTarga = "";
      private string m_strDescrizione = "";
      private string m_strColore = "";
      private string m_strCliCod = "";
      private SmaltoTypes m_eTipoSmalto = SmaltoTypes.NessunaIndicazione;

      public event PropertyChangedEventHandler PropertyChanged;

      private void Changed(string strProp)
      {
         IsModified = true;
         ItemDescr = (m_strTarga + " " + m_strDescrizione).Trim();
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strProp));
      }

      public string VeiCod { get; set; } = "";
      public string Targa { get { return m_strTarga; } set { if (m_strTarga != (value ?? "")) { m_strTarga = value ?? ""; Changed("Targa"); } } }
      public string Descrizione { get { return m_strDescrizione; } set { if (m_strDescrizione != (value ?? "")) { m_strDescrizione = value ?? ""; Changed("Descrizione"); } } }
      public string Colore { get { return m_strColore; } set { if (m_strColore != (value ?? "")) { m_strColore = value ?? ""; Changed("Colore"); } } }
      public string CliCod { get { return m_strCliCod; } set { if (m_strCliCod != (value ?? "")) { m_strCliCod = value ?? ""; Changed("CliCod"); } } }
      public SmaltoTypes TipoSmalto { get { return m_eTipoSmalto; } set { if (m_eTipoSmalto != value) { m_eTipoSmalto = value; Changed("TipoSmalto"); } } }

      /// <summary>The vehicle and its plate in one text (confirmation messages).</summary>
      public string DescrizioneVerbose { get { return m_strTarga.Length > 0 ? m_strDescrizione + " (" + m_strTarga + ")" : m_strDescrizione; } }

      /// <summary>The client picked for the vehicle; CliCod stays the stored owner until the job is saved.</summary>
      public Cliente Cliente { get; set; }

      /// <summary>Set by a change of the vehicle's data, cleared when it is saved.</summary>
      public bool IsModified { get; set; }

      public Veicolo Clone() { return (Veicolo)MemberwiseClone(); }
   }

   /// <summary>A vehicle found by its plate (LavorazioneWnd's suggestions), with its owner.</summary>
   public partial class Veicolo2 : Veicolo
   {
   }
}
