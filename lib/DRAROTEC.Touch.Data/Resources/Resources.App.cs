/*
 * Italian messages for an invalid licence, which closes the program, for a program that must be
 * named in the configuration file, and for the outcome of backing up and restoring the database.
 */
namespace DRAROTEC.Touch.Resources.Properties
{
   /// <summary>The texts of the program's start, of its protection and of the database utilities.</summary>
   public static partial class Resources
   {
      public static string USRMSGTXT_PROT_NO_LICENCE { get { return "Licenza non valida: il programma verrà chiuso."; } }
      /// <summary>
      /// ##PARAM1## takes the program that was not found.
      /// </summary>
      public static string USRMSGTXT_PROGRAM_NOT_FOUND { get { return "Programma non trovato: ##PARAM1##. Indicarlo nel file di configurazione."; } }
      public static string USRMSGTXT_BACKUP_OK { get { return "Backup eseguito in ##PARAM1##."; } }
      public static string USRMSGTXT_RESTORE_OK { get { return "Ripristino eseguito: ##PARAM1##."; } }
      public static string USRMSGTXT_BACKUP_NOT_FOUND { get { return "File di backup non trovato: ##PARAM1##."; } }
   }
}
