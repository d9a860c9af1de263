using System;

namespace DRAROTEC.Windows
{
   public static class DateExtensions
   {
      /// <summary>
      /// Compares the dates only (not the times): less than 0, 0 or more than 0 as DateTime.CompareTo.
      /// When one of the two is missing they are not compared (0).
      /// </summary>
      public static int CompareShortDateTo(this DateTime? dtThis, DateTime? dtOther)
      {
         if (!dtThis.HasValue || !dtOther.HasValue)
            return 0;
         return dtThis.Value.Date.CompareTo(dtOther.Value.Date);
      }
   }
}
