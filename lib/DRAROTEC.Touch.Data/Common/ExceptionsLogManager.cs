using System;
using System.IO;

namespace DRAROTEC.Common.Sys
{
   /// <summary>Appends exceptions to the program's log file (TouchFlowManager.log in the temporary folder).</summary>
   public static class ExceptionsLogManager
   {
      public static string LogFile { get; set; } = Path.Combine(Path.GetTempPath(), "TouchFlowManager.log");

      public static void WriteLog(Exception ex, string strSource, object objInfo = null)
      {
         try
         {
            File.AppendAllText(LogFile, string.Format("{0:u} {1} {2}{3}{4}{3}", DateTime.Now, strSource, objInfo, Environment.NewLine, ex));
         }
         catch (IOException)
         {
         }
      }
   }

   public static class Convert
   {
      /// <summary>The value of the enum named strValue, or null when the name is not one of it.</summary>
      public static object StringToEnum(Type enumType, string strValue)
      {
         object objValue;
         return Enum.TryParse(enumType, strValue, out objValue) ? objValue : null;
      }
   }
}

namespace DRAROTEC.Mathematics
{
   public static class Utils
   {
      private static readonly Random m_Random = new Random();

      /// <summary>A random whole number from 0 up to, not including, iMax.</summary>
      public static int GetRandomVal(int iMax)
      {
         return m_Random.Next(iMax);
      }
   }
}
