/*
 * Converts between an activity code (BadgeAttCod) and its description for an Xceed DataGrid
 * foreign-key column, looking entries up in the CAttivitaOperaiList set as the column's items
 * source.
 */
using System.Linq;

using Xceed.Wpf.DataGrid;

using DRAROTEC.Touch.Data;

namespace DRAROTEC.Touch.TouchFlowManager
{
    public class MansioneForeignKeyConverter : ForeignKeyConverter
    {
        public override object GetKeyFromValue(object value, ForeignKeyConfiguration configuration)
        {
            CAttivitaOperaiList wDataList = configuration.ItemsSource as CAttivitaOperaiList;
            if (wDataList != null)
            {
                AttivitaOperai wObj = value as AttivitaOperai;
                if (wObj != null)
                    return wObj.BadgeAttCod;
            }
            // Any other items source, or a value that is not an AttivitaOperai, yields the int -1
            // as the key.
            return -1;
        }

        public override object GetValueFromKey(object key, ForeignKeyConfiguration configuration)
        {
            string wValue = string.Empty;
            CAttivitaOperaiList wDataList = configuration.ItemsSource as CAttivitaOperaiList;
            if (wDataList == null || key == null)
                return wValue;

            // Unboxing requires the key to be a boxed short; any other numeric type throws
            // InvalidCastException here.
            short wBadgeAttCod = (short)key;

            var wResult = from MANSIONE in wDataList
                          where MANSIONE.BadgeAttCod == wBadgeAttCod
                          select MANSIONE.AttOpeDescr;

            // When several entries share the code, the first description wins; with no match an
            // empty string is returned.
            if (wResult.Count() > 0)
                wValue = wResult.ElementAt(0);

            return wValue;
        }
    }
}
