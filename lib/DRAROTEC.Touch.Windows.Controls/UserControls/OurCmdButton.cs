using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DRAROTEC.Touch.Windows.Controls.UserControls
{
   /// <summary>
   /// The program's command button: its click raises the bubbling CmdBtnClickEvent with the button itself as
   /// source, so one handler of the page/window tells the buttons apart by Name and Tag.
   /// With no Content it shows a caption taken from its Name (or its Tag).
   /// </summary>
   public class OurCmdButton : Button
   {
      public static readonly RoutedEvent CmdBtnClickEvent;

      // Captions of the buttons the screens name; the key is the Name (or the Tag) of the button.
      private static readonly Dictionary<string, string> s_Captions = new Dictionary<string, string>
      {
         { "BTN_OK", "OK" },
         { "BTN_OK_ALTRA", "OK e un'altra" },
         { "BTN_OK_ALTRO", "OK e un altro" },
         { "BTN_ANNULLA", "Annulla" },
         { "BTN_TIMBRATURE_ANNULLA", "Annulla" },
         { "BTN_CHIUDI", "Chiudi" },
         { "BTN_REFRESH", "Aggiorna" },
         { "BTN_APPLICA_FILTRI_TIMB", "Applica filtri" },
         { "BTN_FILTRI_TIMB_PREDEF", "Filtri predefiniti" },
         { "BTN_SWITCH_ALTERNATEROW_BGND", "Alterna sfondo righe" },
         { "BTN_DEL", "Elimina" },
         { "BTN_DEL_ITEM", "Elimina" },
         { "BTN_SET_PREDEF", "Predefinito" },
      };

      static OurCmdButton()
      {
         CmdBtnClickEvent = EventManager.RegisterRoutedEvent("CmdBtnClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(OurCmdButton));
      }

      public OurCmdButton()
      {
         this.Margin = new Thickness(4);
         this.Padding = new Thickness(10, 4, 10, 4);
      }

      protected override void OnInitialized(System.EventArgs e)
      {
         base.OnInitialized(e);
         if (this.Content == null)
            this.Content = GetDefaultCaption(this.Name, this.Tag as string);
      }

      protected override void OnClick()
      {
         base.OnClick();
         RaiseEvent(new RoutedEventArgs(CmdBtnClickEvent, this));
      }

      private static string GetDefaultCaption(string strName, string strTag)
      {
         string strCaption;
         if (!string.IsNullOrEmpty(strName))
         {
            if (s_Captions.TryGetValue(strName, out strCaption))
               return strCaption;
            if (strName.StartsWith("BTN_BACK"))
               return "Indietro";
            if (strName.EndsWith("_OK"))
               return "OK";
            if (strName.EndsWith("_ANNULLA"))
               return "Annulla";
         }
         if (!string.IsNullOrEmpty(strTag) && s_Captions.TryGetValue(strTag, out strCaption))
            return strCaption;
         return string.IsNullOrEmpty(strName) ? strTag : strName;
      }
   }
}
