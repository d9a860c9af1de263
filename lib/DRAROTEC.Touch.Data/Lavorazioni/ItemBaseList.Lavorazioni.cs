using System;
using System.Text.RegularExpressions;

namespace DRAROTEC.Touch.Data
{
   public partial class ItemBaseList
   {
      /// <summary>One item a paint type (from the first one, eFirst), its value in ItemValue (read as Tag).</summary>
      public ItemBaseList(SmaltoTypes eFirst)
      {
         foreach (SmaltoTypes eTipo in Enum.GetValues(typeof(SmaltoTypes)))
            if (eTipo >= eFirst)
               Add(new TouchItemBase(Regex.Replace(eTipo.ToString(), "(?<=[a-z])(?=[A-Z])", " "), "") { ItemValue = eTipo });
      }
   }

   public static class TouchItemBaseLavorazioniExtensions
   {
      extension(TouchItemBase item)
      {
         /// <summary>The value the item stands for (ItemValue), as the paint-type list reads it.</summary>
         public object Tag
         {
            get { return item.ItemValue; }
         }
      }
   }
}
