using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DRAROTEC.Windows
{
   public static class ElementExtensions
   {
      /// <summary>
      /// The data item of the ListBox row that holds the element (e.g. the OriginalSource of a click on a
      /// button inside the row's template); null when the element is not inside a row.
      /// </summary>
      public static object GetListBoxItem(this ListBox listBox, object element)
      {
         DependencyObject dobj = element as DependencyObject;
         while (dobj != null && dobj != listBox)
         {
            ListBoxItem lbItem = dobj as ListBoxItem;
            if (lbItem != null)
            {
               object item = listBox.ItemContainerGenerator.ItemFromContainer(lbItem);
               return item == DependencyProperty.UnsetValue ? lbItem.DataContext : item;
            }
            dobj = (dobj is Visual || dobj is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetParent(dobj) : LogicalTreeHelper.GetParent(dobj);
         }
         return null;
      }

      /// <summary>Raises the routed event on the element, with the element as source (as its click would).</summary>
      public static void RaiseRoutedEvent(this UIElement element, RoutedEvent routedEvent)
      {
         element.RaiseEvent(new RoutedEventArgs(routedEvent, element));
      }

      /// <summary>
      /// Sets the TextBlock's text to strText with each placeholder replaced by the value that follows it
      /// (placeholder1, value1, placeholder2, value2, ...).
      /// </summary>
      public static void SetText(this TextBlock textBlock, string strText, params string[] astrPlaceholdersAndValues)
      {
         System.Text.StringBuilder sb = new System.Text.StringBuilder(strText ?? string.Empty);
         for (int i = 0; i + 1 < astrPlaceholdersAndValues.Length; i += 2)
            sb.Replace(astrPlaceholdersAndValues[i], astrPlaceholdersAndValues[i + 1] ?? string.Empty);
         textBlock.Text = sb.ToString();
      }

      /// <summary>Sends the key to the element as if it were pressed on it (PreviewKeyDown, then KeyDown).</summary>
      public static void RaiseKeyboardRoutedEvent(this UIElement element, Key key)
      {
         PresentationSource source = PresentationSource.FromVisual(element);
         if (source == null)
            return;   // not shown
         KeyEventArgs args = new KeyEventArgs(Keyboard.PrimaryDevice, source, 0, key) { RoutedEvent = Keyboard.PreviewKeyDownEvent };
         element.RaiseEvent(args);
         if (args.Handled)
            return;
         args = new KeyEventArgs(Keyboard.PrimaryDevice, source, 0, key) { RoutedEvent = Keyboard.KeyDownEvent };
         element.RaiseEvent(args);
      }

      /// <summary>Closes the tooltips open on the rows (and their cells) of the grid, and on the owner.</summary>
      public static void DisableAllRowsToolTip(this ItemsControl grid, FrameworkElement owner)
      {
         CloseToolTips(grid);
         ToolTip ownerTip = owner == null ? null : owner.ToolTip as ToolTip;
         if (ownerTip != null)
            ownerTip.IsOpen = false;
      }

      private static void CloseToolTips(DependencyObject dobj)
      {
         FrameworkElement fe = dobj as FrameworkElement;
         if (fe != null)
         {
            ToolTip tip = fe.ToolTip as ToolTip;
            if (tip != null)
               tip.IsOpen = false;
         }
         if (!(dobj is Visual))
            return;
         int iCount = VisualTreeHelper.GetChildrenCount(dobj);
         for (int i = 0; i < iCount; i++)
            CloseToolTips(VisualTreeHelper.GetChild(dobj, i));
      }

      /// <summary>Removes the selected item from the list the ListBox shows (its ItemsSource or its Items).</summary>
      public static void RemoveSelectedItem(this ListBox listBox)
      {
         listBox.RemoveItem(listBox.SelectedItem);
      }

      /// <summary>Removes the item from the list the ListBox shows (its ItemsSource or its Items).</summary>
      public static void RemoveItem(this ListBox listBox, object item)
      {
         if (item == null)
            return;
         IList list = listBox.ItemsSource as IList;
         if (list != null)
            list.Remove(item);
         else if (listBox.ItemsSource == null)
            listBox.Items.Remove(item);
      }
   }
}
