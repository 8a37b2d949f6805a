// Stand-in for the EnhancedScroller plug-in fork: a small replacement written from its callers in the launcher, not
// the real library. The scroller asks its delegate for the number of cells, the size of each along the scroll axis,
// and a cell view for each cell that comes into view.
namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);

        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);

        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }
}
