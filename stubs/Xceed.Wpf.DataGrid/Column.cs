// Stand-in for the Xceed DataGrid for WPF: Column, CellEditor and the CellEditorBinding markup extension, built on
// WPF's DataGridColumn. A column shows the property FieldName of the row item and edits it with a TextBox, or with
// the EditTemplate of its CellEditor, whose {xcdg:CellEditorBinding} binds to that same property.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Xceed.Wpf.DataGrid
{
   public class Column : DataGridColumn
   {
      private string m_strFieldName;

      public string FieldName
      {
         get { return m_strFieldName; }
         set
         {
            m_strFieldName = value;
            SortMemberPath = value;
         }
      }

      public object Title
      {
         get { return Header; }
         set { Header = value; }
      }

      public bool ReadOnly
      {
         get { return IsReadOnly; }
         set { IsReadOnly = value; }
      }

      public CellEditor CellEditor { get; set; }

      internal Binding CreateBinding(BindingMode mode, UpdateSourceTrigger trigger)
      {
         return new Binding(FieldName ?? "")
         {
            Mode = mode,
            UpdateSourceTrigger = trigger,
            ValidatesOnExceptions = true,
            ConverterCulture = CultureInfo.CurrentCulture
         };
      }

      protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
      {
         TextBlock tb = new TextBlock { Margin = new Thickness(2, 0, 2, 0) };
         tb.SetBinding(TextBlock.TextProperty, CreateBinding(BindingMode.OneWay, UpdateSourceTrigger.Default));
         return tb;
      }

      protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
      {
         if (CellEditor != null && CellEditor.EditTemplate != null)
         {
            // The {xcdg:CellEditorBinding} of the template reads the field name while the template is loaded.
            CellEditorBinding.CurrentColumn = this;
            try
            {
               return (FrameworkElement)CellEditor.EditTemplate.LoadContent();
            }
            finally
            {
               CellEditorBinding.CurrentColumn = null;
            }
         }
         TextBox tbox = new TextBox();
         tbox.SetBinding(TextBox.TextProperty, CreateBinding(BindingMode.TwoWay, UpdateSourceTrigger.Explicit));
         return tbox;
      }

      protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
      {
         editingElement.Focus();
         TextBox tbox = editingElement as TextBox;
         if (tbox != null)
            tbox.SelectAll();
         return null;
      }

      protected override bool CommitCellEdit(FrameworkElement editingElement)
      {
         // An editor that shows an error (e.g. text that is not a date) keeps the cell in edit.
         if (Validation.GetHasError(editingElement))
            return false;
         bool bOk = true;
         foreach (BindingExpressionBase be in BindingOperations.GetSourceUpdatingBindings(editingElement))
         {
            be.UpdateSource();
            bOk &= !be.HasError;
         }
         return bOk;
      }

      protected override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
      {
         foreach (BindingExpressionBase be in BindingOperations.GetSourceUpdatingBindings(editingElement))
            be.UpdateTarget();
      }
   }

   /// <summary>The editor of a column's cells: EditTemplate is the element shown while a cell is edited.</summary>
   public class CellEditor
   {
      public DataTemplate EditTemplate { get; set; }
   }

   /// <summary>In a CellEditor's EditTemplate: binds the editor to the value of the cell being edited.</summary>
   [MarkupExtensionReturnType(typeof(object))]
   public class CellEditorBinding : MarkupExtension
   {
      [ThreadStatic]
      internal static Column CurrentColumn;

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         if (CurrentColumn == null)
            return null;
         return CurrentColumn.CreateBinding(BindingMode.TwoWay, UpdateSourceTrigger.Explicit).ProvideValue(serviceProvider);
      }
   }
}
