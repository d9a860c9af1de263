using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Markup;

using DRAROTEC.Touch.Data;
using LicenceServer;
using Resx = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.TouchFlowManager
{
   /// <summary>
   /// The program: reads the config file, creates the data facade and MainWnd, and holds what the screens share.
   /// </summary>
   public partial class App : Application
   {
      public enum OperazioniSuDB { BACKUP_DB, RESTORE_DB }

      public static App ThisApp { get; private set; }
      public static MainWnd ThisAppMainWnd { get; private set; }

      private Window m_FakeWindow;
      private bool m_bCanRun;

      public App()
      {
         ThisApp = this;
      }

      public HandleDb HandleDb { get; private set; }
      public HandleData HandleData { get; private set; }

      public Commessa CommessaSel { get; set; }
      public Operaio2 OperaioSel { get; set; }
      public AttivitaOperai MansioneSel { get; set; }
      public Reparto RepartoSel { get; set; }
      public TipologiaLav TipoLavSel { get; set; }
      public RisorsaI40 RisorsaI40Sel { get; set; }
      public UnitaDiMisura UnitaDiMisuraSel { get; set; }
      public Terminale TerminaleSel { get; set; }

      public double ScalingFactor { get; private set; }
      public int MaxRowLoadedResultSet { get; private set; }

      public string MsgBoxTextColorName { get { return "DarkRed"; } }
      public string InfoLabelColorName { get { return "DimGray"; } }
      public string InfoTextColorName { get { return "Black"; } }

      public string AssemblyProduct
      {
         get { return Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>().Product; }
      }

      /// <summary>The operating mode that PageModalitaOperativa writes to every terminal (the first one's is read).</summary>
      private string ModalitaOperativa
      {
         get { return HandleData.Terminali.Count > 0 ? HandleData.Terminali[0].ModalitaOperativa : ""; }
      }
      public bool IsModalitaOperativaTFM5Stelle { get { return ModalitaOperativa == Resx.APPSTR_MODALOP_5STELLE; } }
      public bool IsModalitaOperativaEsterna { get { return ModalitaOperativa == Resx.APPSTR_MODALOP_ESTERNA; } }
      /// <summary>The manager works on its own database, neither on the 5 Stelle one nor on an external one.</summary>
      public bool IsModalitaOperativaTFManager { get { return !IsModalitaOperativaTFM5Stelle && !IsModalitaOperativaEsterna; } }

      protected override void OnStartup(StartupEventArgs e)
      {
         base.OnStartup(e);

         // Bindings convert with the machine's culture (a price typed "12,50"), not with WPF's default en-US.
         FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

         // A placeholder stays on screen while MainWnd is built and the databases are prepared.
         m_FakeWindow = new Window { Title = AssemblyProduct, Content = Resx.USRMSGTXT_PLEASE_WAIT, Width = 300, Height = 100,
                                     WindowStartupLocation = WindowStartupLocation.CenterScreen, WindowStyle = WindowStyle.ToolWindow };
         m_FakeWindow.Show();

         double dScaling;
         ScalingFactor = double.TryParse(ConfigurationManager.AppSettings["ScalingFactor"], NumberStyles.Float, CultureInfo.InvariantCulture, out dScaling) ? dScaling : 1d;
         int iMaxRows;
         MaxRowLoadedResultSet = int.TryParse(ConfigurationManager.AppSettings["MaxRowLoadedResultSet"], out iMaxRows) ? iMaxRows : 500;

         HandleDb = new HandleDb(GetConfigConnectionString("Oltre"), GetConfigConnectionString("TouchFlow"));
         HandleData = new HandleData(HandleDb);

         ThisAppMainWnd = new MainWnd();
         MainWindow = ThisAppMainWnd;
         ThisAppMainWnd.Show();
      }

      private static string GetConfigConnectionString(string strName)
      {
         ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[strName];
         ConnStringBuilder connStr = new ConnStringBuilder(settings == null ? "" : settings.ConnectionString);
         // A relative folder is taken from the program's folder.
         if (connStr.DataSource.Length > 0 && !Path.IsPathRooted(connStr.DataSource))
            connStr.DataSource = Path.Combine(AppContext.BaseDirectory, connStr.DataSource);
         return connStr.ToString();
      }

      public void CloseFakeWindow()
      {
         if (m_FakeWindow != null)
         {
            m_FakeWindow.Close();
            m_FakeWindow = null;
         }
      }

      /// <summary>Keeps the zoom of the main window in the config file.</summary>
      public void SaveScalingFactor(bool bShowMessage)
      {
         ScalingFactor = ThisAppMainWnd.SLIDER_4SCALING.Value;
         Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
         config.AppSettings.Settings.Remove("ScalingFactor");
         config.AppSettings.Settings.Add("ScalingFactor", ScalingFactor.ToString(CultureInfo.InvariantCulture));
         config.Save(ConfigurationSaveMode.Modified);
         ConfigurationManager.RefreshSection("appSettings");
         if (bShowMessage)
            ThisAppMainWnd.OurMessageBox(Resx.USRMSGTXT_MEM_OK, MessageBoxButton.OK);
      }

      #region Databases

      /// <summary>
      /// Creates the tables of both databases when they are missing, then loads the lists that the screens show.
      /// Returns false, with the reason in sbMsg, when a database can't be prepared.
      /// </summary>
      public bool OperazioniPreliminariSuiDb(StringBuilder sbMsg)
      {
         if (!HandleDb.CreateSchema(sbMsg))
            return false;
         HandleData.PreLoadData(IsModalitaOperativaEsterna, sbMsg);
         return true;
      }

      /// <summary>Writes the Oltre connection string in use into the program's config file.</summary>
      public bool SetExeConfigurationConnectionString(StringBuilder sbMsg)
      {
         try
         {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            ConnectionStringSettings settings = config.ConnectionStrings.ConnectionStrings["Oltre"];
            if (settings == null)
               config.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings("Oltre", HandleDb.GetOltreDbConnectionString()));
            else
               settings.ConnectionString = HandleDb.GetOltreDbConnectionString();
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("connectionStrings");
            return true;
         }
         catch (ConfigurationErrorsException ex)
         {
            sbMsg.AppendLine(ex.Message);
            return false;
         }
      }

      /// <summary>Brings the Oltre database in use up to the schema of this version.</summary>
      public void DoConversioneOltreDb(StringBuilder sbMsg)
      {
         HandleDb.DoConversioneOltreDb(sbMsg);
      }

      /// <summary>Backs up the named database to, or restores it from, its file in the backup folder.</summary>
      public void DoBackupRestore(string strDbName, OperazioniSuDB operazione, StringBuilder sbMsg)
      {
         string strFolder = ConfigurationManager.AppSettings["BackupFolder"] ?? "Backup";
         if (!Path.IsPathRooted(strFolder))
            strFolder = Path.Combine(AppContext.BaseDirectory, strFolder);
         string strFile = Path.Combine(strFolder, strDbName + ".bak");

         if (operazione == OperazioniSuDB.BACKUP_DB)
            HandleDb.BackupDatabase(strDbName, strFile, sbMsg);
         else if (HandleDb.RestoreDatabase(strDbName, strFile, sbMsg))
            HandleData.PreLoadData(IsModalitaOperativaEsterna, sbMsg);
      }

      #endregion

      #region Outside programs

      /// <summary>Starts the clock-in report program named in the config file.</summary>
      public void DoStartRReports(StringBuilder sbMsg)
      {
         StartConfiguredProgram("ReportTimbratureProgram", "", sbMsg);
      }

      /// <summary>Starts the ERP program named in the config file on the pratica.</summary>
      public bool OpenInOltre3D(string strPraCod, StringBuilder sbMsg)
      {
         return StartConfiguredProgram("Oltre3DProgram", strPraCod, sbMsg);
      }

      private bool StartConfiguredProgram(string strSettingKey, string strArguments, StringBuilder sbMsg)
      {
         string strProgram = ConfigurationManager.AppSettings[strSettingKey] ?? "";
         if (strProgram.Length == 0 || !File.Exists(strProgram))
         {
            sbMsg.Append(Resx.USRMSGTXT_PROGRAM_NOT_FOUND.Replace(Resx.APPSTR_PLACEHOLDER_PARAM1, strProgram.Length == 0 ? strSettingKey : strProgram));
            return false;
         }
         try
         {
            Process.Start(new ProcessStartInfo(strProgram, strArguments) { UseShellExecute = true });
            return true;
         }
         catch (Exception ex)
         {
            sbMsg.Append(ex.Message);
            return false;
         }
      }

      #endregion

      #region Protection

      /// <summary>The licence server's host name, as PageSentPSrvrName wrote it to the terminals.</summary>
      private string SentPSrvrName
      {
         get { return HandleData.Terminali.Count > 0 ? HandleData.Terminali[0].SentPSrvrName : ""; }
      }

      /// <summary>Asks the licence server whether the program may run; CanRun then gives the answer.</summary>
      public void DoProt(StringBuilder sbMsg, bool bShowReason)
      {
         string strReason;
         m_bCanRun = new LicenceServerClient(SentPSrvrName).CheckLicence(AssemblyProduct, out strReason);
         if (!m_bCanRun && bShowReason)
            sbMsg.AppendLine(strReason);
      }

      public bool CanRun()
      {
         return m_bCanRun;
      }

      public void DisplayProtMessage()
      {
         MessageBox.Show(Resx.USRMSGTXT_PROT_NO_LICENCE, AssemblyProduct, MessageBoxButton.OK, MessageBoxImage.Stop);
      }

      public void SendClientInformations()
      {
         new LicenceServerClient(SentPSrvrName).SendClientInformations(AssemblyProduct, Environment.MachineName);
      }

      #endregion
   }
}
