/*
 * A read-only, single-selection data grid that follows the current item of its DataContext's
 * default collection view and switches tabs when a row is double-clicked. When the DataContext
 * changes, the CurrentChanged handler moves from the old view to the new one. Each current-item
 * change scrolls that item into view, or, while the grid is hidden, sets NeedsScroll so the scroll
 * runs once the grid becomes visible.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;
using System.ComponentModel;
using IOT.Common.WPFCore.Extensions;

namespace IOT.Common.WPFCore
{
    public class BrowseGrid : PreservedSortDataGrid
    {
        public static readonly DependencyProperty ItemSelectionTabProperty;
        static BrowseGrid()
        {
            ItemSelectionTabProperty = DependencyProperty.Register("ItemSelectionTab", typeof(TabItem),
                typeof(BrowseGrid), new UIPropertyMetadata(null));

            // These defaults are overridden for this type only, so individual instances can still
            // set other values.
            DataGrid.SelectionModeProperty.OverrideMetadata(typeof(BrowseGrid), new FrameworkPropertyMetadata(DataGridSelectionMode.Single));
            DataGrid.IsReadOnlyProperty.OverrideMetadata(typeof(BrowseGrid), new FrameworkPropertyMetadata(true));
            // Keeping selection in step with the view's CurrentItem means that selecting a row
            // raises CurrentChanged, which drives viewSource_CurrentChanged.
            Selector.IsSynchronizedWithCurrentItemProperty.OverrideMetadata(typeof(BrowseGrid), new FrameworkPropertyMetadata(true));
            DataGrid.AutoGenerateColumnsProperty.OverrideMetadata(typeof(BrowseGrid), new FrameworkPropertyMetadata(false));
			ItemsControl.IsTextSearchEnabledProperty.OverrideMetadata(typeof(BrowseGrid), new FrameworkPropertyMetadata(true));
        }

		/// <summary>
		/// Set when the current item changes while the grid is hidden, and cleared only after a
		/// scroll actually happens.
		/// </summary>
		protected bool NeedsScroll { get; set; }

		public BrowseGrid()
		{
			GridSearch.SetUseSortColumn(this, true);
			this.MouseDoubleClick += BrowseGrid_MouseDoubleClick;
            this.DataContextChanged += BrowseGrid_DataContextChanged;
			this.IsVisibleChanged += BrowseGrid_IsVisibleChanged;
        }

		private void BrowseGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				// If the view has no current item, NeedsScroll stays true and the scroll is tried
				// again on the next visibility change.
				if (this.IsVisible && NeedsScroll)
				{
					ICollectionView viewSource = CollectionViewSource.GetDefaultView(this.DataContext);
					if (viewSource != null && viewSource.CurrentItem != null)
					{
						this.ScrollIntoView(viewSource.CurrentItem);
						this.NeedsScroll = false;
					}
				}
			}
			catch { }
		}

		void BrowseGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Detaching from the old view stops changes in a DataContext the grid no longer shows
			// from scrolling it.
			ICollectionView oldViewSource = CollectionViewSource.GetDefaultView(e.OldValue);
			if (oldViewSource != null)
			{
				oldViewSource.CurrentChanged -= this.viewSource_CurrentChanged;
			}

			ICollectionView newViewSource = CollectionViewSource.GetDefaultView(e.NewValue);
			if (newViewSource != null)
			{
				newViewSource.CurrentChanged += this.viewSource_CurrentChanged;
			}
		}

		private void viewSource_CurrentChanged(object sender, System.EventArgs e)
		{
			try
			{
				ICollectionView viewSource = sender as ICollectionView;
				if (viewSource != null && viewSource.CurrentItem != null)
				{
					if (this.IsVisible)
					{
						this.ScrollIntoView(viewSource.CurrentItem);
					}
					else
					{
						// The scroll is deferred to BrowseGrid_IsVisibleChanged instead of being
						// run on a hidden grid.
						this.NeedsScroll = true;
					}
				}
			}
			catch { }
		}

		public TabItem ItemSelectionTab
		{
            get { return (TabItem)GetValue(ItemSelectionTabProperty); }
            set { SetValue(ItemSelectionTabProperty, value); }
        }

        // Summary:
        //      Intercept the double click so we can change tabs
        protected virtual void BrowseGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject source = e.OriginalSource as FrameworkElement;
            // Only double-clicks inside a row switch tabs, so clicks on headers or empty space are
            // ignored, as is any source that is not a FrameworkElement.
            if (source != null && source.FindVisualAncestors<DataGridRow>().Any())
            {
                // With no ItemSelectionTab set, the nearest ancestor TabControl is used. Otherwise
                // the first ancestor whose items contain that tab is used, so an outer TabControl
                // can be the target.
                TabControl tabControl = this.FindLogicalAncestors<TabControl>().FirstOrDefault(tc => ItemSelectionTab == null || tc.Items.Contains(ItemSelectionTab));
                if (tabControl != null)
                {
                    if (ItemSelectionTab == null)
                    {
                        tabControl.SelectedIndex = 0;
                    }
                    else if (tabControl.Items.Contains(ItemSelectionTab))
                    {
                        tabControl.SelectedItem = ItemSelectionTab;
                    }

                    // The event is marked handled only when a TabControl was found; otherwise it
                    // keeps bubbling.
                    e.Handled = true;
                }
            }
        }
    }
}
