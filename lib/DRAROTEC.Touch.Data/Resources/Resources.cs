/*
 * Holds the program's shared texts as read-only static properties, each returning a fixed Italian
 * string: labels, tooltips, confirmation questions, and status and error messages. Texts that need
 * data carry the markers returned by APPSTR_PLACEHOLDER_PARAM1 and APPSTR_PLACEHOLDER_PARAM2, and
 * a caller swaps them with string.Replace, as Oltre.Refresh does for a deleted item. The class is
 * partial, so these members and those of the other Resources parts form one class and share one
 * set of names.
 */
namespace DRAROTEC.Touch.Resources.Properties
{
   /// <summary>The program's texts (Italian), under the names the screens use.</summary>
   public static partial class Resources
   {
      /// <summary>
      /// Replace(APPSTR_PLACEHOLDER_PARAM1, value) swaps every occurrence of this marker; for
      /// example, USRMSGTXT_DB_IN_USO with a database name becomes "Database in uso: " followed by
      /// that name.
      /// </summary>
      public static string APPSTR_PLACEHOLDER_PARAM1 { get { return "##PARAM1##"; } }
      /// <summary>
      /// Second marker, for texts with two values; texts with one value hold only the first, so
      /// replacing this one in them changes nothing.
      /// </summary>
      public static string APPSTR_PLACEHOLDER_PARAM2 { get { return "##PARAM2##"; } }
      /// <summary>
      /// Short failure message with no detail; USRMSGTXT_MEM_FAILED_DETT is the variant that ends
      /// with ": " so an error text can follow it.
      /// </summary>
      public static string USRMSGTXT_MEM_FAILED { get { return "Memorizzazione non riuscita."; } }
      /// <summary>
      /// ##PARAM1## takes the worker and ##PARAM2## the terminal, as in the next title.
      /// </summary>
      public static string APPLBL_TIT_LAVXOPE { get { return "Lavorazioni dell'operaio ##PARAM1## sul terminale ##PARAM2##"; } }
      public static string APPLBL_TIT_MANSXOPE { get { return "Mansioni dell'operaio ##PARAM1## sul terminale ##PARAM2##"; } }
      /// <summary>
      /// One marker only: the terminal whose enabled workers are listed.
      /// </summary>
      public static string APPLBL_TIT_OPEXLAV { get { return "Operai abilitati sul terminale ##PARAM1##"; } }
      /// <summary>
      /// A description of the item kind, of the sort Oltre.Refresh puts before " - " and the
      /// worker's name in the not-found message.
      /// </summary>
      public static string APPSTR_BO_DESCR_OPERAI { get { return "Operai"; } }
      public static string APPSTR_BO_DESCR_RIS40 { get { return "Risorse Industria 4.0"; } }
      public static string APPSTR_DATA_ENTR { get { return "Data entrata"; } }
      public static string APPSTR_DATA_PREV_CONSEGNA { get { return "Data prevista consegna"; } }
      /// <summary>
      /// The same setting is confirmed by USRMSGTXT_CONF_INDUSTRIA40_ON and _OFF before it is
      /// switched on every terminal.
      /// </summary>
      public static string APPSTR_DESCR_INDUSTRIA_40_OPT { get { return "Abilita le funzioni Industria 4.0 sui terminali"; } }
      public static string APPSTR_DESCR_NESSUN_REPARTO { get { return "Nessun reparto"; } }
      public static string APPSTR_DESCR_TURNI_24_ORE { get { return "Abilita i turni di lavoro sulle 24 ore"; } }
      public static string APPSTR_DESCR_VIS_STATO_ATTOPE_OPT { get { return "Mostra sui terminali lo stato delle attività degli operai"; } }
      public static string APPSTR_INVALID_DATE { get { return "Data non valida"; } }
      public static string APPSTR_LAV_IN_CORSO { get { return "In corso"; } }
      public static string APPSTR_LAV_TERMINATE { get { return "Terminata"; } }
      /// <summary>
      /// Names of the operating modes; USRMSGTXT_CONF_MODE_OP and USRMSGTXT_ALERT_EXPORT refer to a
      /// mode by this kind of name.
      /// </summary>
      public static string APPSTR_MODALOP_5STELLE { get { return "5 Stelle"; } }
      public static string APPSTR_MODALOP_ESTERNA { get { return "Esterna"; } }
      public static string APPSTR_MODALOP_TIME_MACHINE { get { return "Time machine"; } }
      public static string APPSTR_SELEZ { get { return "(da selezionare)"; } }
      public static string APPSTR_SEL_CUBOM_HINT { get { return "Scegliere o scrivere il cubo"; } }
      /// <summary>
      /// Names of the skins, the kind of name that ##PARAM1## of USRMSGTXT_CONF_SKIN takes.
      /// </summary>
      public static string APPSTR_SKIN_BASIC { get { return "Basic"; } }
      public static string APPSTR_SKIN_DEFENTRYVALUE { get { return "Predefinita"; } }
      public static string APPSTR_SKIN_SELROZO { get { return "Selrozo"; } }
      public static string APPSTR_TIP_MAIN_WIN_STATE { get { return "Stato della finestra principale del terminale"; } }
      public static string APPSTR_TIP_MAIN_WIN_STYLE { get { return "Stile della finestra principale del terminale"; } }
      /// <summary>
      /// WPF pack URIs: application:,,, is the application authority, and the part before
      /// ;component names the assembly that holds the resource; all three point to the same image,
      /// Images/blank.png.
      /// </summary>
      public static string APPSTR_URIPACK_CMDLNK_GENERICO { get { return "pack://application:,,,/DRAROTEC.Touch.Windows.Controls;component/Images/blank.png"; } }
      public static string APPSTR_URIPACK_MODAL_OP { get { return "pack://application:,,,/DRAROTEC.Touch.Windows.Controls;component/Images/blank.png"; } }
      public static string APPSTR_URIPACK_SKIN { get { return "pack://application:,,,/DRAROTEC.Touch.Windows.Controls;component/Images/blank.png"; } }
      public static string APPSTR_USERINPUT_ALERT_SETDATA { get { return "Inserire il dato"; } }
      public static string APPSTR_XCDG_DATAINIZIO_FIELDNAME { get { return "Inizio"; } }
      /// <summary>
      /// The text is the exact name of the property Operaio2.OpeCod, the badge code, unlike the
      /// Italian words of the other texts.
      /// </summary>
      public static string APPSTR_XCDG_OPERATORE_FIELDNAME { get { return "OpeCod"; } }
      /// <summary>
      /// Its text tells the user that, now that the first department exists, differentiation can be
      /// enabled and the terminal should be linked to the department.
      /// </summary>
      public static string USRMSGTXT_ALERT_CAN_DIFF { get { return "È stato creato il primo reparto: ora si può abilitare la differenziazione. Associare il terminale al reparto."; } }
      public static string USRMSGTXT_ALERT_CHNG_ANAG_CLI { get { return "I dati anagrafici del cliente sono stati modificati."; } }
      public static string USRMSGTXT_ALERT_CHNG_ANAG_VEI { get { return "I dati del veicolo sono stati modificati."; } }
      /// <summary>
      /// A yes/no question: the vehicle belongs to another customer, and the answer decides whether
      /// it moves to the job's customer.
      /// </summary>
      public static string USRMSGTXT_ALERT_CHNG_PROP_VEICOLO { get { return "Il veicolo scelto appartiene a un altro cliente. Assegnarlo al cliente della lavorazione?"; } }
      public static string USRMSGTXT_ALERT_CORREGGERE_TIMBR { get { return "Correggere le timbrature non valide prima di continuare."; } }
      /// <summary>
      /// Warns about export in the mode named by APPSTR_MODALOP_5STELLE.
      /// </summary>
      public static string USRMSGTXT_ALERT_EXPORT { get { return "Attenzione: modalità operativa 5 Stelle. Verificare che le timbrature da esportare siano complete."; } }
      /// <summary>
      /// A question, so it suits a dialog that lets the user cancel before unsaved changes are
      /// lost.
      /// </summary>
      public static string USRMSGTXT_ALERT_PENDING_MODIFIED { get { return "Ci sono modifiche non salvate che andranno perse. Continuare?"; } }
      public static string USRMSGTXT_ANNULLATA_SELEZ_DB { get { return "Selezione del database ##PARAM1## annullata."; } }
      /// <summary>
      /// ##PARAM1## follows the colon with no space, so the text put in must bring its own spacing
      /// or line break.
      /// </summary>
      public static string USRMSGTXT_AVV_DATE_INCOERENTI { get { return "Le date non sono coerenti:##PARAM1##"; } }
      public static string USRMSGTXT_AVV_MSGTXT_CHANGED { get { return "Il testo di un avviso è stato cambiato rispetto a quello predefinito."; } }
      public static string USRMSGTXT_CLIENTE_LOCKED { get { return "Il cliente è in uso da un altro utente."; } }
      public static string USRMSGTXT_CONFERMI { get { return "Confermi?"; } }
      /// <summary>
      /// The USRMSGTXT_CONF_*_ON and *_OFF pairs that follow each ask before a setting is changed
      /// on all terminals, one text per direction.
      /// </summary>
      public static string USRMSGTXT_CONF_ADDVOCI_OFF { get { return "Disabilitare su tutti i terminali l'aggiunta di voci alla scheda lavori?"; } }
      public static string USRMSGTXT_CONF_ADDVOCI_ON { get { return "Abilitare su tutti i terminali l'aggiunta di voci alla scheda lavori?"; } }
      public static string USRMSGTXT_CONF_COMPLETED_OFF { get { return "Disabilitare su tutti i terminali la chiusura delle lavorazioni completate?"; } }
      public static string USRMSGTXT_CONF_COMPLETED_ON { get { return "Abilitare su tutti i terminali la chiusura delle lavorazioni completate?"; } }
      /// <summary>
      /// ##PARAM1## takes the name of the database to use.
      /// </summary>
      public static string USRMSGTXT_CONF_DB_SEL { get { return "Usare il database ##PARAM1## su tutti i terminali?"; } }
      public static string USRMSGTXT_CONF_DEL { get { return "Eliminare l'elemento selezionato?"; } }
      public static string USRMSGTXT_CONF_DEL_VOCI { get { return "Eliminare definitivamente le voci cancellate dalla scheda lavori?"; } }
      /// <summary>
      /// ##PARAM1## takes the duration in seconds; for example, 30 gives "...la durata del timer a
      /// 30 secondi?".
      /// </summary>
      public static string USRMSGTXT_CONF_DURATA_TIMER { get { return "Impostare su tutti i terminali la durata del timer a ##PARAM1## secondi?"; } }
      public static string USRMSGTXT_CONF_ENDLAV { get { return "Terminare la lavorazione selezionata?"; } }
      /// <summary>
      /// One question for both directions, unlike the ON/OFF pairs around it.
      /// </summary>
      public static string USRMSGTXT_CONF_ENTUSC_ONOFF { get { return "Cambiare su tutti i terminali l'abilitazione dei pulsanti di entrata e uscita?"; } }
      public static string USRMSGTXT_CONF_INDUSTRIA40_OFF { get { return "Disabilitare su tutti i terminali le funzioni Industria 4.0?"; } }
      public static string USRMSGTXT_CONF_INDUSTRIA40_ON { get { return "Abilitare su tutti i terminali le funzioni Industria 4.0?"; } }
      /// <summary>
      /// ##PARAM1## takes a mode name such as those of APPSTR_MODALOP_*.
      /// </summary>
      public static string USRMSGTXT_CONF_MODE_OP { get { return "Impostare su tutti i terminali la modalità operativa ##PARAM1##?"; } }
      public static string USRMSGTXT_CONF_NOME_SENTPSRVR { get { return "Impostare ##PARAM1## come nome del server di protezione?"; } }
      public static string USRMSGTXT_CONF_PREZZO_OFF { get { return "Nascondere su tutti i terminali il prezzo delle voci predefinite?"; } }
      public static string USRMSGTXT_CONF_PREZZO_ON { get { return "Mostrare su tutti i terminali il prezzo delle voci predefinite?"; } }
      public static string USRMSGTXT_CONF_SKIN { get { return "Impostare su tutti i terminali l'aspetto ##PARAM1##?"; } }
      /// <summary>
      /// ##PARAM1## takes the vehicle and ##PARAM2## the noun for the destination, since the text
      /// reads "nel ##PARAM2## scelto" (into the chosen ...).
      /// </summary>
      public static string USRMSGTXT_CONF_SPOSTA_LAV { get { return "Spostare la lavorazione del veicolo ##PARAM1## nel ##PARAM2## scelto?"; } }
      public static string USRMSGTXT_CONF_TIMER_OFF { get { return "Disabilitare su tutti i terminali il timer delle operazioni?"; } }
      public static string USRMSGTXT_CONF_TIMER_ON { get { return "Abilitare su tutti i terminali il timer delle operazioni?"; } }
      public static string USRMSGTXT_CONF_TURNI_24_ORE_OFF { get { return "Disabilitare su tutti i terminali i turni sulle 24 ore?"; } }
      public static string USRMSGTXT_CONF_TURNI_24_ORE_ON { get { return "Abilitare su tutti i terminali i turni sulle 24 ore?"; } }
      public static string USRMSGTXT_CONF_VIS_FOTO_OFF { get { return "Disabilitare su tutti i terminali la visualizzazione delle foto?"; } }
      public static string USRMSGTXT_CONF_VIS_FOTO_ON { get { return "Abilitare su tutti i terminali la visualizzazione delle foto?"; } }
      public static string USRMSGTXT_CONF_VIS_STATO_ATTOPE_OFF { get { return "Nascondere su tutti i terminali lo stato delle attività degli operai?"; } }
      public static string USRMSGTXT_CONF_VIS_STATO_ATTOPE_ON { get { return "Mostrare su tutti i terminali lo stato delle attività degli operai?"; } }
      public static string USRMSGTXT_DATA_WILL_NOT_SAVED { get { return "I dati del cliente non verranno salvati."; } }
      public static string USRMSGTXT_DB_IN_USO { get { return "Database in uso: ##PARAM1##"; } }
      public static string USRMSGTXT_ERR_ATT_NON_SCELTA { get { return "Scegliere un'attività."; } }
      public static string USRMSGTXT_EXIST_CONS { get { return "Esiste già una lavorazione per questo veicolo. Continuare?"; } }
      /// <summary>
      /// A file-dialog filter: the label and the patterns are split by |, and the patterns by ;, so
      /// the dialog lists these five image extensions.
      /// </summary>
      public static string USRMSGTXT_FILTRI_FILE_BMPJPBPNGGIF { get { return "Immagini (*.bmp;*.jpg;*.jpeg;*.png;*.gif)|*.bmp;*.jpg;*.jpeg;*.png;*.gif"; } }
      public static string USRMSGTXT_INFO_CANNOT_RUN_OLTRE { get { return "Impossibile avviare Oltre."; } }
      /// <summary>
      /// Despite the ON in its name, the text says the per-worker and per-job differentiation is
      /// not active.
      /// </summary>
      public static string USRMSGTXT_INFO_DIFF_ON { get { return "La differenziazione per operaio e lavorazione non è attiva."; } }
      public static string USRMSGTXT_INFO_REPARTI_OFF { get { return "La differenziazione per reparto non è attiva."; } }
      public static string USRMSGTXT_LOCK_FAILED { get { return "Blocco dei dati non riuscito."; } }
      /// <summary>
      /// Ends with ": " so an error detail, such as an exception message, can be appended right
      /// after it.
      /// </summary>
      public static string USRMSGTXT_MEM_FAILED_DETT { get { return "Memorizzazione non riuscita: "; } }
      public static string USRMSGTXT_MEM_OK { get { return "Memorizzazione eseguita."; } }
      public static string USRMSGTXT_MEM_SET_FAILED { get { return "Memorizzazione dell'impostazione non riuscita."; } }
      public static string USRMSGTXT_MEM_SET_OK { get { return "Impostazione memorizzata."; } }
      public static string USRMSGTXT_NO_IMPORT_FOTO { get { return "Importazione delle foto non riuscita."; } }
      public static string USRMSGTXT_NO_UPD_ATTPREDEF { get { return "Le attività predefinite non si possono modificare."; } }
      public static string USRMSGTXT_OUTOFMEMORY_EXCEPTION { get { return "Memoria insufficiente."; } }
      public static string USRMSGTXT_PLEASE_WAIT { get { return "Attendere prego..."; } }
      public static string USRMSGTXT_PROMEM_COMPILA_DATI_VEIC { get { return "I dati del veicolo sono incompleti. Salvare comunque?"; } }
      /// <summary>
      /// CORR_OFF and CORR_ON report switching the terminal's links between workers and jobs;
      /// DO_CORR_ON asks the user to enable them before choosing workers.
      /// </summary>
      public static string USRMSGTXT_PROMEM_CORR_OFF { get { return "Le associazioni tra terminale, operai e lavorazioni sono state disabilitate."; } }
      public static string USRMSGTXT_PROMEM_CORR_ON { get { return "Le associazioni tra terminale, operai e lavorazioni sono abilitate: impostare le corrispondenze."; } }
      public static string USRMSGTXT_PROMEM_DO_CORR_ON { get { return "Abilitare le associazioni del terminale per sceglierne gli operai."; } }
      /// <summary>
      /// ##PARAM1## is the terminal's database and ##PARAM2## the program's.
      /// </summary>
      public static string USRMSGTXT_REDO_UPD_DBSEL { get { return "Il terminale usa il database ##PARAM1##, il programma il database ##PARAM2##: selezionare di nuovo il database."; } }
      public static string USRMSGTXT_RESTART_TF { get { return "Riavviare i terminali per applicare la modifica."; } }
      public static string USRMSGTXT_SCEGLI_FOTO_OPE { get { return "Scegliere la foto dell'operaio"; } }
      public static string USRMSGTXT_STOP_DATI_LOCKED { get { return "Operazione interrotta: i dati sono in uso da un altro utente."; } }
      /// <summary>
      /// A yes/no question for closing while tasks are still running.
      /// </summary>
      public static string USRMSGTXT_WARN_APP_CLOSING_WHILE_TASKS_RUN { get { return "Ci sono operazioni ancora in corso. Chiudere comunque il programma?"; } }
   }
}
