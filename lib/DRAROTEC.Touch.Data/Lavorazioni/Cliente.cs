using System.ComponentModel;

namespace DRAROTEC.Touch.Data
{
   /// <summary>The client of a job (table Clienti). CliCod is empty until the client is first saved.</summary>
   public partial class Cliente : TouchItemBase, INotifyPropertyChanged
   {
      private string m_strCliCod = "";
      private string m_strCliCognome = "";
      private string m_strCliNome = "";
      private string m_strCliTelefono = "";
      private string m_strCliCellulare = "";

      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>Stores a changed value, marks the client modified and notifies.</summary>
      private void Set(ref string strField, string strValue, string strProp)
      {
         strValue = strValue ?? "";
         if (strField == strValue)
            return;
         strField = strValue;
         IsModified = true;
         ItemDescr = (m_strCliCognome + " " + m_strCliNome).Trim();
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strProp));
      }

      public string CliCod { get { return m_strCliCod; } set { m_strCliCod = value ?? ""; } }
      public string CliCognome { get { return m_strCliCognome; } set { Set(ref m_strCliCognome, value, "CliCognome"); } }
      public string CliNome { get { return m_strCliNome; } set { Set(ref m_strCliNome, value, "CliNome"); } }
      public string CliTelefono { get { return m_strCliTelefono; } set { Set(ref m_strCliTelefono, value, "CliTelefono"); } }
      public string CliCellulare { get { return m_strCliCellulare; } set { Set(ref m_strCliCellulare, value, "CliCellulare"); } }

      /// <summary>Set by a change of the client's data; the caller that acts on it clears it.</summary>
      public bool IsModified { get; set; }
      public bool IsNew { get { return m_strCliCod.Length == 0; } }

      public bool IsLockedByMe { get; set; }
      public bool IsLockedByAnotherUser { get; set; }

      public Cliente Clone() { return (Cliente)MemberwiseClone(); }
   }

   /// <summary>A client found by its surname (LavorazioneWnd's suggestions).</summary>
   public partial class Cliente2 : Cliente
   {
   }
}
