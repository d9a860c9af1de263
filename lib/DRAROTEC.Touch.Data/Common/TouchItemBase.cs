using System;
using System.Collections.ObjectModel;

namespace DRAROTEC.Touch.Data
{
   /// <summary>An item of a selection list: its text (ItemDescr) and the pack URI of its image.</summary>
   public class TouchItemBase
   {
      public TouchItemBase() { }

      public TouchItemBase(string strDescr, string strImageUri)
      {
         ItemDescr = strDescr;
         ItemImageUri = strImageUri;
      }

      public string ItemDescr { get; set; } = "";
      public string ItemImageUri { get; set; } = "";
      /// <summary>What the item stands for, where its text is not enough.</summary>
      public object ItemValue { get; set; }

      public override string ToString() { return ItemDescr; }
   }

   public partial class ItemBaseList : ObservableCollection<TouchItemBase>
   {
      public ItemBaseList() { }

      /// <summary>One item a string of the array, each with the same image.</summary>
      public ItemBaseList(Array items, string strImageUri)
      {
         foreach (object item in items)
            Add(new TouchItemBase(item.ToString(), strImageUri));
      }
   }
}
