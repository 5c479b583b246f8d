using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DORNEVAN.Presentation.Wpf.Controls;

/// <summary>
/// A list view whose grid columns fill its width: the columns share the width the list has, in the
/// proportion of the widths they were given.
/// </summary>
public class ExtendedListViewForGrid : ListView
{
    public ExtendedListViewForGrid()
    {
        HorizontalContentAlignment = HorizontalAlignment.Stretch;
        SizeChanged += (_, _) => FillColumns();
    }

    private void FillColumns()
    {
        if (View is not GridView grid || grid.Columns.Count == 0)
            return;

        var given = grid.Columns.Sum(c => double.IsNaN(c.Width) ? c.ActualWidth : c.Width);
        var available = ActualWidth - SystemParameters.VerticalScrollBarWidth - 8;
        if (given <= 0 || available <= 0)
            return;

        foreach (var column in grid.Columns)
            column.Width = (double.IsNaN(column.Width) ? column.ActualWidth : column.Width) * available / given;
    }
}
