using System.ComponentModel;

namespace DRAROTEC.Touch.Data
{
   /// <summary>Base of the registry items (reparti, tipologie, risorse, sensori, unità): new/stored state and change notice.</summary>
   public abstract class AnagraficaItem : INotifyPropertyChanged
   {
      protected AnagraficaItem(bool bIsNew)
      {
         IsNew = bIsNew;
      }

      /// <summary>True until the item is first saved: Save inserts it and gives it its code.</summary>
      public bool IsNew { get; set; }

      public bool IsItemDeletable { get; set; }

      public event PropertyChangedEventHandler PropertyChanged;

      protected void OnPropertyChanged(string strName)
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strName));
      }

      private string m_strDescrizione = "";
      public string Descrizione
      {
         get { return m_strDescrizione; }
         set
         {
            m_strDescrizione = value ?? "";
            OnPropertyChanged("Descrizione");
            OnPropertyChanged("ItemDescr");
         }
      }

      public override string ToString() { return Descrizione; }
   }
}
