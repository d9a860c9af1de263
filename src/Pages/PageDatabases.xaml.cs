/*
 * Lists the available databases and switches the one that every terminal uses. The list comes from
 * the TouchFlowManager source in manager mode, or is filled through HandleData.Load otherwise, and
 * once loaded it highlights the name in use. Picking an entry runs ElabListBoxItem, which converts
 * the database if needed, asks for confirmation, then updates the terminals, the connection string
 * and the preloaded data in that order. If any step fails or the operator declines, UnDoDbSel
 * restores the previous database and selection and says why.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DRAROTEC.Windows;

using DRAROTEC.Touch.Data;
using DRAROTEC.Touch.Windows.Controls.UserControls;
using DRAROTEC.Touch.Resources.Properties;

namespace DRAROTEC.Touch.TouchFlowManager
{
   /// <summary>
   /// Interaction logic for pagedatabases.xaml
   /// </summary>
   public partial class PageDatabases : Page
   {
      /// <summary>
      /// Database in use as far as this page knows. ElabListBoxItem overwrites it with the picked
      /// entry before knowing whether the switch succeeds, and UnDoDbSel sets it back.
      /// </summary>
      private DatabaseInfo m_DB_SEL;

      public PageDatabases()
      {
         InitializeComponent();

         m_DB_SEL = new DatabaseInfo();
         m_DB_SEL.Nome = App.ThisApp.HandleDb.GetOltreDbName();

         App.ThisAppMainWnd.OurWaitMessageBox(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_PLEASE_WAIT, true);

         DatabaseList objListDB = null;

         if (App.ThisApp.IsModalitaOperativaTFManager)
            objListDB = new DatabaseList("TouchFlowManager");
         else
         {
            objListDB = new DatabaseList();
            App.ThisApp.HandleData.Load(objListDB);
         }
         
         
         LB_OLTRE_DATABASES.DataContext = objListDB;
         
         App.ThisAppMainWnd.OurWaitMessageBox("", false);

         UpdateControlsValue();
      }

      private void LB_OLTRE_DATABASES_Loaded(object sender, RoutedEventArgs e)
      {
         SetLbDatabasesSelectedItem(App.ThisApp.HandleDb.GetOltreDbName());
         App.ThisAppMainWnd.Cursor = Cursors.Arrow;
      }

      private void LB_OLTRE_DATABASES_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
         ElabListBoxItem();
      }

      private void LB_OLTRE_DATABASES_KeyDown(object sender, KeyEventArgs e)
      {
         if(e.Key == Key.Return)
            ElabListBoxItem();
      }

      private void PAGE_DATABASES_KeyDown(object sender, KeyEventArgs e)
      {
         if(e.Key == Key.Escape)
            BTN_BACK_TERMINALI.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
      }

      private void UpdateControlsValue()
      {
         StringBuilder strMsgBuilder = new StringBuilder();

         // The placeholder in the resource text is replaced with the held name.
         strMsgBuilder.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_DB_IN_USO).Replace(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, m_DB_SEL.Nome);
         TXTBLK_COMANDO.Text = strMsgBuilder.ToString();
      }

      private void SetLbDatabasesSelectedItem(string strDbName)
      {
         // Linear scan by name where the first match wins. With no match the current selection is
         // left as it is; every item is assumed to be a DatabaseInfo.
         for (int i = 0; i < LB_OLTRE_DATABASES.Items.Count; i++)
         {
            DatabaseInfo objDBInfo = (DatabaseInfo)LB_OLTRE_DATABASES.Items[i];

            if(objDBInfo.Nome == strDbName)
            {
               LB_OLTRE_DATABASES.SelectedItem = objDBInfo;
               return;
            }
         }
      }

      private void ElabListBoxItem()
      {
         bool bIsOltreDbToConvert = false;
         string oldDbName = m_DB_SEL.Nome;

         if (LB_OLTRE_DATABASES.SelectedItem == null)
            return;

         try
         {
            m_DB_SEL = (DatabaseInfo)LB_OLTRE_DATABASES.SelectedItem;
         }
         catch (InvalidCastException)
         {
            return;
         }

         // An empty name or re-picking the current database does nothing: no prompt and no
         // rollback. An empty name leaves the database in use as the one held.
         if (m_DB_SEL.Nome.Length == 0)
         {
            m_DB_SEL = new DatabaseInfo { Nome = oldDbName };
            return;
         }

         if (m_DB_SEL.Nome == oldDbName)
            return;

         StringBuilder strbConvMsg = new StringBuilder();

         // strbConvMsg collects the conversion check's messages. They are shown ahead of the
         // confirmation prompt, or passed to the rollback if the database cannot be used.
         bIsOltreDbToConvert = App.ThisApp.HandleDb.IsOltreDbDaConvertire(m_DB_SEL.Nome, App.ThisApp.IsModalitaOperativaTFM5Stelle, strbConvMsg);

         if (bIsOltreDbToConvert)
            App.ThisApp.DoConversioneOltreDb(strbConvMsg);

         // Only a database that is valid, or valid but awaiting conversion, may be selected; any
         // other state goes straight to the rollback.
         bool bCanSelect = App.ThisApp.HandleDb.StatoOltreDb == StatiDb.Valido ||
                           App.ThisApp.HandleDb.StatoOltreDb == StatiDb.ValidoDaConvertire;

         bool bDoSelect = false;

         if(bCanSelect)
         {
            StringBuilder strMsgBuilder = new StringBuilder();

            if(strbConvMsg.Length > 0)
            {
               strMsgBuilder.Append(strbConvMsg.ToString()).AppendLine();
               // Cleared once copied, so the text is not repeated if the operator declines and the
               // rollback runs.
               strbConvMsg.Length = 0;
            }

            strMsgBuilder.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_CONF_DB_SEL).Replace(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, m_DB_SEL.Nome);

            if (App.ThisAppMainWnd.OurMessageBox(strMsgBuilder.ToString(), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
               // Each of these steps stops the chain on failure and leaves its message in
               // strbConvMsg for the rollback: first the terminals, then the application's
               // connection string, then the data layer is rebuilt and the data reloaded.
               if(App.ThisApp.HandleData.UpdateDatabaseInUso4AllTF(m_DB_SEL.Nome, strbConvMsg) == true)
               {
                  if (App.ThisApp.SetExeConfigurationConnectionString(strbConvMsg) == true)
                  {
                     App.ThisApp.HandleData.InitWandEntities();
                     strbConvMsg.Length = 0;
                     // Whatever PreLoadData writes stays in front of the success text appended
                     // next.
                     App.ThisApp.HandleData.PreLoadData(App.ThisApp.IsModalitaOperativaEsterna, strbConvMsg);

                     strbConvMsg.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_MEM_SET_OK).AppendLine().Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_RESTART_TF);
                     App.ThisAppMainWnd.OurMessageBox(strbConvMsg.ToString(), MessageBoxButton.OK);

                     bDoSelect = true;
                     // The label shows the new name before the refresh button's click event
                     // reloads the page.
                     UpdateControlsValue();
                     // RESTART PAGE
                     BTN_REFRESH.RaiseRoutedEvent(OurCmdButton.CmdBtnClickEvent);
                  }
               }
            }
         }

         if(bDoSelect == false)
            UnDoDbSel(oldDbName, strbConvMsg.ToString());
      }

      public void UnDoDbSel(string strOldDbName, string strMsgTxt)
      {
         StringBuilder strMsgBuilder = new StringBuilder();

         // Restores the old selection in the list, then the name, connection string and state in
         // HandleDb, which is marked valid again.
         SetLbDatabasesSelectedItem(strOldDbName);

         App.ThisApp.HandleDb.SetOltreDbName(strOldDbName);
         App.ThisApp.HandleDb.SetOltreDbConnString(App.ThisApp.HandleDb.GetOltreDbConnectionString(), DbLogIn.Oltre);
         App.ThisApp.HandleDb.StatoOltreDb = StatiDb.Valido;

         // m_DB_SEL still holds the rejected entry here, so the message names the database whose
         // selection was cancelled.
         strMsgBuilder.Append(DRAROTEC.Touch.Resources.Properties.Resources.USRMSGTXT_ANNULLATA_SELEZ_DB).Replace(DRAROTEC.Touch.Resources.Properties.Resources.APPSTR_PLACEHOLDER_PARAM1, m_DB_SEL.Nome);

         if (strMsgTxt.Length > 0)
            strMsgBuilder.AppendLine().Append(strMsgTxt);

         App.ThisAppMainWnd.OurMessageBox(strMsgBuilder.ToString(), MessageBoxButton.OK);

         // If the old name was not found in the list, the selection, and so m_DB_SEL, stays on the
         // rejected entry.
         m_DB_SEL = (DatabaseInfo)LB_OLTRE_DATABASES.SelectedItem;
      }
   }
}
