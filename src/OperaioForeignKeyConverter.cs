/*
 * Converts between a worker code (OpeCod) and the worker's name for an Xceed DataGrid foreign-key
 * column, looking entries up in the Operai collection set as the column's items source.
 */
using System.Linq;

using Xceed.Wpf.DataGrid;

using DRAROTEC.Touch.Data;

namespace DRAROTEC.Touch.TouchFlowManager
{
    public class OperaioForeignKeyConverter : ForeignKeyConverter
    {
        public override object GetKeyFromValue(object value, ForeignKeyConfiguration configuration)
        {
            Operai wDataList = configuration.ItemsSource as Operai;
            if (wDataList != null)
            {
                Operaio2 wObj = value as Operaio2;
                if (wObj != null)
                    return wObj.OpeCod;
            }
            // Returned when the items source is not Operai or the value is not an Operaio2.
            return -1;
        }

        public override object GetValueFromKey(object key, ForeignKeyConfiguration configuration)
        {
            string wValue = string.Empty;
            Operai wDataList = configuration.ItemsSource as Operai;
            if (wDataList == null || key == null)
                return wValue;

            // The key must be a boxed int; any other type makes the unboxing throw
            // InvalidCastException.
            int iOpeCod = (int)key;
            var wResult = from OPERAIO in wDataList
                          where OPERAIO.OpeCod == iOpeCod
                          select OPERAIO.OpeNome;

            // With duplicate codes the first name is used; with none, the empty string is
            // returned.
            if (wResult.Count() > 0)
                wValue = wResult.ElementAt(0);

            return wValue;
        }
    }
}
