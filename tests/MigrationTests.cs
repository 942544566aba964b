/*
 * Tests ListViewItemComparer, which orders ListView rows by one column, and CredentialValidator's
 * check of a domain account. The Sorted helper sets the column, sorts a copy of the rows through
 * Compare and returns only that column's texts. Sort order is set separately, before sorting. The
 * credential test first creates the account with MainLib.CreateUserOnHost, then validates one
 * right and one wrong password.
 */
using System.Linq;
using System.Windows.Forms;
using iemtlib;
using Xunit;
using ZALib;

namespace Tests
{
    public class MigrationTests
    {
        /// <summary>
        /// The first cell becomes the item text and the rest become subitems, so column n is
        /// SubItems[n].
        /// </summary>
        static ListViewItem Row(params string[] cells)
        {
            return new ListViewItem(cells);
        }

        /// <summary>
        /// The column must be set before Compare is called, since Compare reads the cell at that
        /// index.
        /// </summary>
        static string[] Sorted(ListViewItemComparer sorter, int column, params ListViewItem[] rows)
        {
            sorter.SetSortColumn(column);
            var list = rows.ToList();
            list.Sort((x, y) => sorter.Compare(x, y));
            return list.Select(r => r.SubItems[column].Text).ToArray();
        }

        [Fact]
        public void ComparerSortsByTheChosenColumnNumbersAsNumbersTextIgnoringCase()
        {
            var sorter = new ListViewItemComparer();
            sorter.SetSortOrder(SortOrder.Ascending);
            // As numbers, 9 < 10 < 100; as text the order would be "10", "100", "9".
            Assert.Equal(new[] { "9", "10", "100" }, Sorted(sorter, 1, Row("a", "100"), Row("b", "9"), Row("c", "10")));
            // Case is ignored, so "Banana" sorts between "apple" and "cherry".
            Assert.Equal(new[] { "apple", "Banana", "cherry" }, Sorted(sorter, 0, Row("cherry"), Row("apple"), Row("Banana")));
            sorter.SetSortOrder(SortOrder.Descending);
            Assert.Equal(new[] { "100", "10", "9" }, Sorted(sorter, 1, Row("a", "9"), Row("b", "100"), Row("c", "10")));
        }

        [Fact]
        public void ComparerFallsBackToTextForMixedCellsAndKeepsOrderWithoutSortOrder()
        {
            var sorter = new ListViewItemComparer();
            sorter.SetSortOrder(SortOrder.Ascending);
            // "10" against "9x" compares as text, so "10" comes first.
            Assert.True(sorter.Compare(Row("10"), Row("9x")) < 0);
            // Both cells parse as numbers, so 9 comes before 10.
            Assert.True(sorter.Compare(Row("9"), Row("10")) < 0);
            Assert.Equal(0, sorter.Compare(Row("ABC"), Row("abc")));
            sorter.SetSortOrder(SortOrder.None);
            // With SortOrder.None the comparer reports even "a" and "b" as equal.
            Assert.Equal(0, sorter.Compare(Row("a"), Row("b")));
        }

        [Fact]
        public void CredentialValidatorChecksADomainAccount()
        {
            // Creates the account on the domain first, so the validators have an account to check.
            var domain = new ConnectToUserInfo { AD = true, Dom = "validator.test" };
            Assert.Equal(StateResultConst.Success, MainLib.CreateUserOnHost("carol", "Right#1", domain).State);

            var right = new CredentialValidator("carol", "Right#1", "validator.test");
            right.Validate();
            var wrong = new CredentialValidator("carol", "Wrong#1", "validator.test");
            wrong.Validate();

            // validationResult is read only after Validate; any non-success state counts as a
            // rejected password.
            Assert.Equal(StateResultConst.Success, right.validationResult.State);
            Assert.NotEqual(StateResultConst.Success, wrong.validationResult.State);
        }
    }
}
