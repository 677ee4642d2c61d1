/*
 * Orders ListView items by the text of one column. When both cells parse as integers they are
 * compared as numbers; otherwise they are compared as case-insensitive text. The result is then
 * kept, negated or zeroed according to OrderOfSort.
 */
using System.Collections;
using System.Windows.Forms;

namespace EXEStart;

public class ListViewColumnSorter : IComparer
{
    private readonly CaseInsensitiveComparer ObjectCompare;
    public int SortColumn { get; set; }

    public SortOrder OrderOfSort { get; set; }

    public ListViewColumnSorter()
    {
        SortColumn = 0;
        ObjectCompare = new CaseInsensitiveComparer();
    }

    public int Compare(object x, object y)
    {
        int compareResult;
        var listviewX = (ListViewItem)x;
        var listviewY = (ListViewItem)y;

        int xValue, yValue;
        // For example, "10" and "9" compare as 10 > 9, though as text "10" comes first; "10"
        // against "abc" falls back to text.
        if (int.TryParse(listviewX.SubItems[SortColumn].Text, out xValue) && int.TryParse(listviewY.SubItems[SortColumn].Text, out yValue))
        {
            compareResult = xValue.CompareTo(yValue);
        }
        else
        {
            compareResult = ObjectCompare.Compare(listviewX.SubItems[SortColumn].Text, listviewY.SubItems[SortColumn].Text);
        }

        if (OrderOfSort == SortOrder.Ascending)
            return compareResult;

        if (OrderOfSort == SortOrder.Descending)
            return -compareResult;

        // With SortOrder.None every pair compares equal.
        return 0;
    }
}
