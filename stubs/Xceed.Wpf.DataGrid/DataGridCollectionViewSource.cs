// Stand-in for the Xceed DataGrid for WPF: DataGridCollectionViewSource and DataGridCollectionView, built on WPF's
// CollectionViewSource and ListCollectionView. The view source raises the new-item and edit events that the grid and
// its insertion row report through the view.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
   public class DataGridCollectionViewSource : CollectionViewSource
   {
      static DataGridCollectionViewSource()
      {
         // CollectionViewType can be set only between BeginInit and EndInit: the grid's view is its default here.
         CollectionViewTypeProperty.OverrideMetadata(typeof(DataGridCollectionViewSource),
            new FrameworkPropertyMetadata(typeof(DataGridCollectionView)));
      }

      /// <summary>The type of the items; a new item is created from it when no CreatingNewItem handler gives one.</summary>
      public Type ItemType { get; set; }

      public event EventHandler<DataGridCreatingNewItemEventArgs> CreatingNewItem;
      public event EventHandler<DataGridCommittingNewItemEventArgs> CommittingNewItem;
      public event EventHandler<DataGridItemHandledEventArgs> CancelingNewItem;
      public event EventHandler<DataGridItemEventArgs> EditCommitted;

      protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
      {
         base.OnPropertyChanged(e);
         if (e.Property == ViewProperty && e.NewValue is DataGridCollectionView)
            ((DataGridCollectionView)e.NewValue).ParentSource = this;
      }

      internal void OnCreatingNewItem(DataGridCreatingNewItemEventArgs e) { if (CreatingNewItem != null) CreatingNewItem(this, e); }
      internal void OnCommittingNewItem(DataGridCommittingNewItemEventArgs e) { if (CommittingNewItem != null) CommittingNewItem(this, e); }
      internal void OnCancelingNewItem(DataGridItemHandledEventArgs e) { if (CancelingNewItem != null) CancelingNewItem(this, e); }
      internal void OnEditCommitted(DataGridItemEventArgs e) { if (EditCommitted != null) EditCommitted(this, e); }
   }

   public class DataGridCollectionView : ListCollectionView
   {
      public DataGridCollectionView(IList list) : base(list) { }

      internal DataGridCollectionViewSource ParentSource { get; set; }

      /// <summary>A new item for the insertion row, or null when the insertion is cancelled.</summary>
      internal object CreateNewItem()
      {
         DataGridCreatingNewItemEventArgs e = new DataGridCreatingNewItemEventArgs(this);
         if (ParentSource != null)
            ParentSource.OnCreatingNewItem(e);
         if (e.Cancel)
            return null;
         if (e.Handled)
            return e.NewItem;
         Type itemType = ParentSource != null ? ParentSource.ItemType : null;
         return itemType != null ? Activator.CreateInstance(itemType) : null;
      }

      /// <summary>Adds the new item to the source collection, unless a CommittingNewItem handler did it or cancelled.</summary>
      internal bool CommitNewItem(object item)
      {
         DataGridCommittingNewItemEventArgs e = new DataGridCommittingNewItemEventArgs(this, item);
         if (ParentSource != null)
            ParentSource.OnCommittingNewItem(e);
         if (e.Cancel)
            return false;
         if (!e.Handled)
         {
            IList list = SourceCollection as IList;
            if (list == null)
               return false;
            list.Add(item);
         }
         return true;
      }

      internal void CancelNewItem(object item)
      {
         if (ParentSource != null)
            ParentSource.OnCancelingNewItem(new DataGridItemHandledEventArgs(this, item));
      }

      internal void RaiseEditCommitted(object item)
      {
         if (ParentSource != null)
            ParentSource.OnEditCommitted(new DataGridItemEventArgs(this, item));
      }
   }
}
