/*
 * Sorts ListView rows by the text of one column. The caller sets the column and the direction, and
 * Compare then compares the two rows' cells as numbers when both parse as long, and as
 * case-insensitive text otherwise.
 */
using System.Collections;
using System.Windows.Forms;

/// <summary>
/// this class provide listview header sorting function
/// </summary>
public sealed class ListViewItemComparer : IComparer
{
    private int columnToSort;
    private CaseInsensitiveComparer objectCompare;
    private SortOrder orderOfSort;

    public ListViewItemComparer()
    {
        this.columnToSort = 0;
        // Starts with no order, so Compare reports every pair equal until SetSortOrder is called.
        this.orderOfSort = SortOrder.None;
        this.objectCompare = new CaseInsensitiveComparer();
    }

    public int Compare(object x, object y)
    {
        int compareResult;
        ListViewItem listviewX = (ListViewItem)x;
        ListViewItem listviewY = (ListViewItem)y;
        if (listviewX == null || listviewY == null) return 0;
        // columnToSort must be a valid sub-item index for both rows being compared.
        string str1 = listviewX.SubItems[this.columnToSort].Text;
        string str2 = listviewY.SubItems[this.columnToSort].Text;
        long num1 = -1L;
        long num2 = -1L;
        // Both cells must parse for a numeric compare: "10" against "9" gives 10 above 9, while
        // "10" against "x9" falls back to text, where "10" sorts first.
        if (long.TryParse(str1, out num1) && long.TryParse(str2, out num2)) compareResult = this.objectCompare.Compare(num1, num2);
        else compareResult = this.objectCompare.Compare(str1, str2);
        if (this.orderOfSort == SortOrder.Ascending) return compareResult;
        if (this.orderOfSort == SortOrder.Descending) return -compareResult;
        // SortOrder.None treats every pair as equal.
        return 0;
    }

    public SortOrder GetSortOrder()
    {
        return this.orderOfSort;
    }

    public int GetSortColumn()
    {
        return this.columnToSort;
    }
    public void SetSortOrder(SortOrder value)
    {
        this.orderOfSort = value;
    }

    public void SetSortColumn(int value)
    {
        this.columnToSort = value;
    }
}
