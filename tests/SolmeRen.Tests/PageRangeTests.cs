/*
 * Checks how a range string selects pages from a five-page document, and that the unselected pages
 * are the complement of that selection.
 */
using Xunit;

namespace SolmeRen.Tests
{
    public class PageRangeTests
    {
        /// <summary>
        /// An open end fills to 1 or to the count, and 4-9 is clipped to 5. Unreadable parts such
        /// as x or 1-y are dropped while the rest of the list is kept.
        /// </summary>
        [Theory]
        [InlineData("", "1,2,3,4,5")]
        [InlineData("2-3", "2,3")]
        [InlineData("-2", "1,2")]
        [InlineData("4-", "4,5")]
        [InlineData("3", "3")]
        [InlineData("4-9", "4,5")]
        [InlineData("odd", "1,3,5")]
        [InlineData("even", "2,4")]
        [InlineData("x,1-y,5", "5")]
        public void SelectedPagesFollowTheRange(string range, string expected)
        {
            var pages = Core.Tools.SolmeRen.GetSelectedPageNumbers(range, 5);
            Assert.Equal(expected, string.Join(",", pages));
        }

        [Theory]
        [InlineData("", "")]
        [InlineData("2-3", "1,4,5")]
        public void UnselectedPagesAreTheRest(string range, string expected)
        {
            var pages = Core.Tools.SolmeRen.GetUnSelectedPageNumbers(range, 5);
            Assert.Equal(expected, string.Join(",", pages));
        }
    }
}
