/*
 * An attached property that, while true on a DataGrid, makes keyboard text search follow the sort
 * column. Turning it on subscribes a static Sorting handler, and turning it off unsubscribes it.
 * On each sort, the handler points TextSearch's text path at the sorted column's member path.
 */
using System.Windows;
using System.Windows.Controls;

namespace IOT.Common.WPFCore
{
    public static class GridSearch
    {
        // While true on a DataGrid, its text search follows the column the grid is sorted by.
        public static readonly DependencyProperty UseSortColumnProperty = DependencyProperty.RegisterAttached("UseSortColumn", typeof(bool),
            typeof(GridSearch), new UIPropertyMetadata(false, UseSortColumnChanged));

        public static bool GetUseSortColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(UseSortColumnProperty);
        }

        public static void SetUseSortColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(UseSortColumnProperty, value);
        }

        private static void UseSortColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements that are not DataGrids accept the value, but it has no effect on them.
            DataGrid grid = d as DataGrid;
            if (grid != null)
            {
                if ((bool)e.NewValue)
                {
                    // The callback runs only when the value actually changes, so setting true
                    // twice does not add the handler twice.
                    grid.Sorting += Grid_Sorting;
                }
                else
                {
                    grid.Sorting -= Grid_Sorting;
                }
            }
        }

        private static void Grid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // This runs on every sort request, so the search path always follows the most recently
            // clicked column.
            TextSearch.SetTextPath((DataGrid)sender, e.Column.SortMemberPath);
        }
    }
}
