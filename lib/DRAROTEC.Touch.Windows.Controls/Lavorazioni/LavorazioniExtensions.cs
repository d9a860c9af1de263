using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using DRAROTEC.Touch.Data;

namespace DRAROTEC.Touch.Windows
{
   /// <summary>Helpers of the job list (PageLavorazioni).</summary>
   public static class LavorazioniExtensions
   {
      /// <summary>
      /// The job picked in the list: with Keyboard the selected item (Return or mouse-up), with OurButton the item
      /// whose row holds the clicked button (e.OriginalSource). Null when there is none.
      /// </summary>
      public static Commessa GetCommessaSel(this ListBox lb, ListBoxItemClickSources eSource, RoutedEventArgs e, StringBuilder sbMsg)
      {
         if (eSource == ListBoxItemClickSources.Keyboard || e == null)
            return lb.SelectedItem as Commessa;
         DependencyObject dobj = e.OriginalSource as DependencyObject;
         while (dobj != null && !(dobj is ListBoxItem))
            dobj = VisualTreeHelper.GetParent(dobj);
         return dobj == null ? null : lb.ItemContainerGenerator.ItemFromContainer(dobj) as Commessa;
      }

      /// <summary>Leaves the combo with no item chosen, showing strText where the combo shows text.</summary>
      public static void UnselectItem(this ComboBox cb, string strText)
      {
         cb.SelectedIndex = -1;
         cb.Text = strText;
      }
   }
}
