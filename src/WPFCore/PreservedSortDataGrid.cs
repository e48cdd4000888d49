using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace IOT.Common.WPFCore
{
    public class PreservedSortDataGrid : DataGrid
    {
        // DataGrid clears its sort while it coerces a new ItemsSource, so the user's sort is kept
        // here when it is made and applied again once the new items are in.
        private readonly List<SortDescription> preservedSort = new List<SortDescription>();

        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            base.OnSorting(eventArgs);
            this.preservedSort.Clear();
            this.preservedSort.AddRange(this.Items.SortDescriptions);
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            if (newValue == null || this.preservedSort.Count == 0)
            {
                return;
            }

            this.Items.SortDescriptions.Clear();
            foreach (SortDescription sort in this.preservedSort)
            {
                this.Items.SortDescriptions.Add(sort);
                foreach (DataGridColumn column in this.Columns.Where(c => c.SortMemberPath == sort.PropertyName))
                {
                    column.SortDirection = sort.Direction;
                }
            }
        }
    }
}
