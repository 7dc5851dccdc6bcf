// Stand-in for the WPF.FlipView package, which the registry does not serve: what FlipView reports
// back to its owner. The members are the ones the reader's view model implements for it.
namespace WPF.FlipView
{
    public interface FlipviewPageChangeCallback
    {
        /// <summary>The view moved forward; the argument is the new index.</summary>
        void onMoveNextPage(int direction);

        /// <summary>The view moved back; the argument is the new index.</summary>
        void onMovePreviousPage(int direction);

        /// <summary>A forward move was asked for on the last item (the final page of a book in
        /// its normal read direction).</summary>
        void onClickPreviousFinalPage();

        /// <summary>A backward move was asked for on the first item (the final page of a book whose
        /// read direction is inverted, so that its pages run from the end).</summary>
        void onClickNextFirstPage();
    }
}
