// Stand-in for the Xceed DataGrid for WPF: DataRow and DataCell, the row and cell containers of DataGridControl,
// built on WPF's DataGridRow and DataGridCell (the row template generates DataCell containers).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

namespace Xceed.Wpf.DataGrid
{
   public class DataRow : DataGridRow
   {
      private static ControlTemplate s_Template;

      public DataRow()
      {
         Template = GetRowTemplate();
      }

      /// <summary>WPF's DataGridRow template, with a cells presenter that generates DataCell containers.</summary>
      private static ControlTemplate GetRowTemplate()
      {
         if (s_Template == null)
         {
            s_Template = (ControlTemplate)XamlReader.Parse(
@"<ControlTemplate TargetType='{x:Type DataGridRow}' xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
                  xmlns:prim='clr-namespace:System.Windows.Controls.Primitives;assembly=PresentationFramework'
                  xmlns:xcdg='clr-namespace:Xceed.Wpf.DataGrid;assembly=Xceed.Wpf.DataGrid'>
  <Border x:Name='DGR_Border' Background='{TemplateBinding Background}' BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='{TemplateBinding BorderThickness}' SnapsToDevicePixels='True'>
    <prim:SelectiveScrollingGrid>
      <prim:SelectiveScrollingGrid.ColumnDefinitions>
        <ColumnDefinition Width='Auto'/><ColumnDefinition Width='*'/>
      </prim:SelectiveScrollingGrid.ColumnDefinitions>
      <prim:SelectiveScrollingGrid.RowDefinitions>
        <RowDefinition Height='*'/><RowDefinition Height='Auto'/>
      </prim:SelectiveScrollingGrid.RowDefinitions>
      <xcdg:DataCellsPresenter Grid.Column='1' ItemsPanel='{TemplateBinding ItemsPanel}' SnapsToDevicePixels='{TemplateBinding SnapsToDevicePixels}'/>
      <prim:DataGridRowHeader Grid.RowSpan='2' prim:SelectiveScrollingGrid.SelectiveScrollingOrientation='Vertical' Visibility='{Binding HeadersVisibility, ConverterParameter={x:Static DataGridHeadersVisibility.Row}, Converter={x:Static DataGrid.HeadersVisibilityConverter}, RelativeSource={RelativeSource AncestorType={x:Type DataGrid}}}'/>
    </prim:SelectiveScrollingGrid>
  </Border>
</ControlTemplate>");
         }
         return s_Template;
      }
   }

   public class DataCellsPresenter : DataGridCellsPresenter
   {
      protected override DependencyObject GetContainerForItemOverride()
      {
         return new DataCell();
      }
   }

   public class DataCell : DataGridCell
   {
      /// <summary>The row that holds this cell.</summary>
      public DataGridRow ParentRow
      {
         get
         {
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (parent != null && !(parent is DataGridRow))
               parent = VisualTreeHelper.GetParent(parent);
            return parent as DataGridRow;
         }
      }
   }
}
