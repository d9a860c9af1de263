using DRAROTEC.Touch.Data;

namespace DRAROTEC.Data
{
   /// <summary>What an on/off item of a selection list stands for. The timer's items are the same two values.</summary>
   public enum ItemOnOffTypes
   {
      Enabled = 1,
      Disabled = 0,
      ItemTimerOn = Enabled,
      ItemTimerOff = Disabled
   }

   public static class ItemOnOffExtensions
   {
      extension(TouchItemBase item)
      {
         /// <summary>The on/off value the item holds in ItemValue (Disabled when it holds none).</summary>
         public ItemOnOffTypes OnOffType
         {
            get { return item.ItemValue is ItemOnOffTypes onOff ? onOff : ItemOnOffTypes.Disabled; }
         }
      }
   }
}

namespace DRAROTEC.Touch.Data
{
   public partial class ItemBaseList
   {
      /// <summary>The two items of an on/off choice ("on" first), each holding its value in ItemValue.</summary>
      public ItemBaseList(DRAROTEC.Data.ItemOnOffTypes onType, DRAROTEC.Data.ItemOnOffTypes offType)
      {
         Add(new TouchItemBase(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_ITEM_ON, "") { ItemValue = onType });
         Add(new TouchItemBase(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_ITEM_OFF, "") { ItemValue = offType });
      }
   }
}
