// Stand-in for the Xceed DataGrid for WPF: InsertionRow, the row of a TableView's fixed headers where a new item is
// typed. Focusing one of its boxes creates the new item (DataGridCollectionViewSource.CreatingNewItem); Enter, or
// leaving the row, commits it (CommittingNewItem); Esc cancels it (CancelingNewItem).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.DataGrid
{
   /// <summary>
   /// Unlike Xceed's InsertionRow, which is a DataRow with real cells, this stub is a
   /// ContentControl holding one TextBox per column, with a spacer as wide as the row header.
   /// </summary>
   public class InsertionRow : ContentControl
   {
      private DataGridControl m_Grid;
      private readonly List<TextBox> m_Boxes = new List<TextBox>();
      private object m_NewItem;

      public InsertionRow()
      {
         Focusable = false;
         Loaded += OnLoaded;
      }

      public bool IsBeingEdited { get; private set; }

      private void OnLoaded(object sender, RoutedEventArgs e)
      {
         if (m_Grid != null)
            return;
         DependencyObject parent = VisualTreeHelper.GetParent(this);
         while (parent != null && !(parent is DataGridControl))
            parent = VisualTreeHelper.GetParent(parent);
         m_Grid = parent as DataGridControl;
         if (m_Grid == null)
            return;

         // One box per column, as wide as the column.
         StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
         FrameworkElement spacer = new FrameworkElement();
         spacer.SetBinding(WidthProperty, new Binding("RowHeaderActualWidth") { Source = m_Grid });
         panel.Children.Add(spacer);
         foreach (DataGridColumn col in m_Grid.Columns)
         {
            Column xcol = col as Column;
            TextBox tbox = new TextBox { IsReadOnly = true, Background = Brushes.LightYellow };
            tbox.SetBinding(WidthProperty, new Binding("ActualWidth") { Source = col });
            if (xcol != null)
            {
               tbox.Tag = xcol;
               tbox.SetBinding(TextBox.TextProperty, xcol.CreateBinding(xcol.ReadOnly ? BindingMode.OneWay : BindingMode.TwoWay, UpdateSourceTrigger.Explicit));
               if (xcol.ReadOnly)
                  tbox.Focusable = false;
               else
                  m_Boxes.Add(tbox);
            }
            panel.Children.Add(tbox);
         }
         Content = panel;
         DataContext = null;
      }

      protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
      {
         base.OnPreviewGotKeyboardFocus(e);
         if (!IsBeingEdited && m_Grid != null && m_Grid.CollectionView != null)
         {
            m_NewItem = m_Grid.CollectionView.CreateNewItem();
            if (m_NewItem != null)
            {
               IsBeingEdited = true;
               DataContext = m_NewItem;
               foreach (TextBox tbox in m_Boxes)
                  tbox.IsReadOnly = false;
            }
         }
      }

      protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
      {
         base.OnIsKeyboardFocusWithinChanged(e);
         if (!(bool)e.NewValue && IsBeingEdited)
            EndEdit();
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
         if (IsBeingEdited && e.Key == Key.Enter)
         {
            EndEdit();
            e.Handled = true;
         }
         else if (IsBeingEdited && e.Key == Key.Escape)
         {
            CancelEdit();
            e.Handled = true;
         }
         base.OnKeyDown(e);
      }

      /// <summary>Commits the new item; it stays in edit when a value is invalid or the commit is cancelled.</summary>
      public void EndEdit()
      {
         if (!IsBeingEdited)
            return;
         bool bOk = true;
         foreach (TextBox tbox in m_Boxes)
         {
            BindingExpression be = tbox.GetBindingExpression(TextBox.TextProperty);
            if (be != null)
            {
               be.UpdateSource();
               bOk &= !be.HasError;
            }
         }
         if (bOk && m_Grid.CollectionView.CommitNewItem(m_NewItem))
            Reset();
      }

      public void CancelEdit()
      {
         if (!IsBeingEdited)
            return;
         m_Grid.CollectionView.CancelNewItem(m_NewItem);
         Reset();
      }

      private void Reset()
      {
         IsBeingEdited = false;
         m_NewItem = null;
         DataContext = null;
         foreach (TextBox tbox in m_Boxes)
            tbox.IsReadOnly = true;
      }
   }
}
