// Stand-in for the Xceed DataGrid for WPF: the event arguments and the exception that its grid and view source raise.
using System;
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
   public delegate void CancelRoutedEventHandler(object sender, CancelRoutedEventArgs e);

   /// <summary>A routed event that the handler can cancel (DataGridControl.DeletingSelectedItems).</summary>
   public class CancelRoutedEventArgs : RoutedEventArgs
   {
      public CancelRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
      public bool Cancel { get; set; }
   }

   public class DataGridItemEventArgs : EventArgs
   {
      public DataGridItemEventArgs(DataGridCollectionView collectionView, object item)
      {
         CollectionView = collectionView;
         Item = item;
      }
      public DataGridCollectionView CollectionView { get; private set; }
      public object Item { get; private set; }
   }

   public class DataGridItemHandledEventArgs : DataGridItemEventArgs
   {
      public DataGridItemHandledEventArgs(DataGridCollectionView collectionView, object item) : base(collectionView, item) { }
      public bool Handled { get; set; }
   }

   /// <summary>CreatingNewItem: the handler may give the new item (NewItem + Handled) or Cancel the insertion.</summary>
   public class DataGridCreatingNewItemEventArgs : EventArgs
   {
      public DataGridCreatingNewItemEventArgs(DataGridCollectionView collectionView)
      {
         CollectionView = collectionView;
      }
      public DataGridCollectionView CollectionView { get; private set; }
      public object NewItem { get; set; }
      public bool Cancel { get; set; }
      public bool Handled { get; set; }
   }

   /// <summary>CommittingNewItem: the handler may add the item itself (Index, NewCount + Handled) or Cancel.</summary>
   public class DataGridCommittingNewItemEventArgs : EventArgs
   {
      public DataGridCommittingNewItemEventArgs(DataGridCollectionView collectionView, object item)
      {
         CollectionView = collectionView;
         Item = item;
         Index = -1;
      }
      public DataGridCollectionView CollectionView { get; private set; }
      public object Item { get; private set; }
      public int Index { get; set; }
      public int NewCount { get; set; }
      public bool Cancel { get; set; }
      public bool Handled { get; set; }
   }

   public class DataGridException : Exception
   {
      public DataGridException(string message) : base(message) { }
   }
}
