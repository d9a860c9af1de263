// Stand-in for the Xceed DataGrid for WPF: DataGridControl, built on WPF's DataGrid. It generates DataRow/DataCell
// containers, shows the fixed headers of its TableView (e.g. the InsertionRow) under the column headers, raises
// DeletingSelectedItems on the Delete key and reports committed edits to its DataGridCollectionViewSource.
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
   /// <summary>
   /// Unlike Xceed's DataGridControl, which derives from ItemsControl rather than from WPF's
   /// DataGrid, this stub takes its rows, cells, editing and commit steps from WPF's DataGrid.
   /// </summary>
   public class DataGridControl : System.Windows.Controls.DataGrid
   {
      private static ControlTemplate s_Template;

      public static readonly RoutedEvent DeletingSelectedItemsEvent = EventManager.RegisterRoutedEvent(
         "DeletingSelectedItems", RoutingStrategy.Bubble, typeof(CancelRoutedEventHandler), typeof(DataGridControl));

      public DataGridControl()
      {
         AutoGenerateColumns = false;
         CanUserAddRows = false;     // new items come from the InsertionRow
         CanUserDeleteRows = false;  // the Delete key goes through DeletingSelectedItems
         Template = GetGridTemplate();
         CurrentContext = new DataGridContext(this);
      }

      public event CancelRoutedEventHandler DeletingSelectedItems
      {
         add { AddHandler(DeletingSelectedItemsEvent, value); }
         remove { RemoveHandler(DeletingSelectedItemsEvent, value); }
      }

      public Views.ViewBase View { get; set; }

      public DataGridContext CurrentContext { get; private set; }

      /// <summary>True while a row is being edited.</summary>
      public bool IsBeingEdited
      {
         get { return ((IEditableCollectionView)Items).IsEditingItem; }
      }

      /// <summary>True when an element of the grid (a cell or its editor) shows a validation error.</summary>
      public bool HasValidationError
      {
         get { return HasError(this); }
      }

      private static bool HasError(DependencyObject parent)
      {
         for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
         {
            DependencyObject child = VisualTreeHelper.GetChild(parent, i);
            if (Validation.GetHasError(child) || HasError(child))
               return true;
         }
         return false;
      }

      internal DataGridCollectionView CollectionView
      {
         get { return ItemsSource as DataGridCollectionView; }
      }

      protected override DependencyObject GetContainerForItemOverride()
      {
         return new DataRow();
      }

      public override void OnApplyTemplate()
      {
         base.OnApplyTemplate();
         ScrollViewer sv = GetTemplateChild("DG_ScrollViewer") as ScrollViewer;
         if (sv == null || !(View is TableView))
            return;
         sv.ApplyTemplate();
         Panel host = sv.Template.FindName("PART_FixedHeadersHost", sv) as Panel;
         if (host == null)
            return;
         host.Children.Clear();
         foreach (DataTemplate dt in ((TableView)View).FixedHeaders)
            host.Children.Add(new ContentPresenter { Content = CurrentContext, ContentTemplate = dt });
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
         if (e.Key == Key.Delete && !IsBeingEdited && SelectedItems.Count > 0)
         {
            e.Handled = true;
            CancelRoutedEventArgs args = new CancelRoutedEventArgs(DeletingSelectedItemsEvent, this);
            RaiseEvent(args);
            IList list = CollectionView != null ? CollectionView.SourceCollection as IList : null;
            if (!args.Cancel && list != null)
            {
               foreach (object item in SelectedItems.Cast<object>().ToList())
                  list.Remove(item);
            }
            return;
         }
         base.OnKeyDown(e);
      }

      protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
      {
         base.OnRowEditEnding(e);
         if (!e.Cancel && e.EditAction == DataGridEditAction.Commit && CollectionView != null)
            CollectionView.RaiseEditCommitted(e.Row.Item);
      }

      /// <summary>WPF's DataGrid template with a panel for the fixed headers under the column headers.</summary>
      private static ControlTemplate GetGridTemplate()
      {
         if (s_Template == null)
         {
            s_Template = (ControlTemplate)XamlReader.Parse(
@"<ControlTemplate TargetType='{x:Type DataGrid}' xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>
  <Border Background='{TemplateBinding Background}' BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='{TemplateBinding BorderThickness}' Padding='{TemplateBinding Padding}' SnapsToDevicePixels='True'>
    <ScrollViewer x:Name='DG_ScrollViewer' Focusable='False'>
      <ScrollViewer.Template>
        <ControlTemplate TargetType='{x:Type ScrollViewer}'>
          <Grid>
            <Grid.ColumnDefinitions>
              <ColumnDefinition Width='Auto'/><ColumnDefinition Width='*'/><ColumnDefinition Width='Auto'/>
            </Grid.ColumnDefinitions>
            <Grid.RowDefinitions>
              <RowDefinition Height='Auto'/><RowDefinition Height='Auto'/><RowDefinition Height='*'/><RowDefinition Height='Auto'/>
            </Grid.RowDefinitions>
            <Button Command='{x:Static DataGrid.SelectAllCommand}' Focusable='False' Width='{Binding CellsPanelHorizontalOffset, RelativeSource={RelativeSource AncestorType={x:Type DataGrid}}}' Visibility='{Binding HeadersVisibility, ConverterParameter={x:Static DataGridHeadersVisibility.All}, Converter={x:Static DataGrid.HeadersVisibilityConverter}, RelativeSource={RelativeSource AncestorType={x:Type DataGrid}}}'/>
            <DataGridColumnHeadersPresenter x:Name='PART_ColumnHeadersPresenter' Grid.Column='1' Visibility='{Binding HeadersVisibility, ConverterParameter={x:Static DataGridHeadersVisibility.Column}, Converter={x:Static DataGrid.HeadersVisibilityConverter}, RelativeSource={RelativeSource AncestorType={x:Type DataGrid}}}'/>
            <StackPanel x:Name='PART_FixedHeadersHost' Grid.Row='1' Grid.ColumnSpan='2' Orientation='Vertical'/>
            <ScrollContentPresenter x:Name='PART_ScrollContentPresenter' CanContentScroll='{TemplateBinding CanContentScroll}' Grid.ColumnSpan='2' Grid.Row='2'/>
            <ScrollBar x:Name='PART_VerticalScrollBar' Grid.Column='2' Grid.Row='2' Maximum='{TemplateBinding ScrollableHeight}' Orientation='Vertical' Value='{Binding VerticalOffset, Mode=OneWay, RelativeSource={RelativeSource TemplatedParent}}' ViewportSize='{TemplateBinding ViewportHeight}' Visibility='{TemplateBinding ComputedVerticalScrollBarVisibility}'/>
            <Grid Grid.Column='1' Grid.Row='3'>
              <Grid.ColumnDefinitions>
                <ColumnDefinition Width='{Binding NonFrozenColumnsViewportHorizontalOffset, RelativeSource={RelativeSource AncestorType={x:Type DataGrid}}}'/>
                <ColumnDefinition Width='*'/>
              </Grid.ColumnDefinitions>
              <ScrollBar x:Name='PART_HorizontalScrollBar' Grid.Column='1' Maximum='{TemplateBinding ScrollableWidth}' Orientation='Horizontal' Value='{Binding HorizontalOffset, Mode=OneWay, RelativeSource={RelativeSource TemplatedParent}}' ViewportSize='{TemplateBinding ViewportWidth}' Visibility='{TemplateBinding ComputedHorizontalScrollBarVisibility}'/>
            </Grid>
          </Grid>
        </ControlTemplate>
      </ScrollViewer.Template>
      <ItemsPresenter SnapsToDevicePixels='{TemplateBinding SnapsToDevicePixels}'/>
    </ScrollViewer>
  </Border>
</ControlTemplate>");
         }
         return s_Template;
      }
   }

   /// <summary>The editing context of the grid (CurrentContext): EndEdit commits the row being edited.</summary>
   public class DataGridContext
   {
      private readonly DataGridControl m_Grid;

      internal DataGridContext(DataGridControl grid)
      {
         m_Grid = grid;
      }

      public void EndEdit()
      {
         if (!m_Grid.CommitEdit(DataGridEditingUnit.Row, true))
            throw new DataGridException("The row being edited has invalid values.");
      }
   }
}

namespace Xceed.Wpf.DataGrid.Views
{
   /// <summary>
   /// In this stub ViewBase is empty, unlike Xceed's ViewBase, which holds the view's settings such
   /// as its FixedHeaders and FixedFooters collections. Here only TableView has FixedHeaders, and
   /// no footers are ever shown.
   /// </summary>
   public abstract class ViewBase
   {
   }

   /// <summary>The table layout of the grid; FixedHeaders are shown under the column headers.</summary>
   public class TableView : ViewBase
   {
      private readonly System.Collections.ObjectModel.ObservableCollection<DataTemplate> m_FixedHeaders =
         new System.Collections.ObjectModel.ObservableCollection<DataTemplate>();

      public System.Collections.ObjectModel.ObservableCollection<DataTemplate> FixedHeaders
      {
         get { return m_FixedHeaders; }
      }
   }
}
