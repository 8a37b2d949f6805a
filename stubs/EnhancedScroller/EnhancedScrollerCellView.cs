// Stand-in for the EnhancedScroller plug-in fork: a small replacement written from its callers in the launcher, not
// the real library. In this fork a cell view is a slate of the project's UI, and the scroller passes refresh tags on
// to its active cell views; the base versions do nothing.
namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : solvodex.SolvodexUISlate
    {
        public enum RefreshTag
        {
            NORMAL,
            ENABLE,
            DISABLE,
            DELETE,
            DELETED,
            FINISH,
            TRANSPARENCE,
            OPACITY
        }

        public virtual void RefreshCellView(RefreshTag tag = RefreshTag.NORMAL)
        {
        }

        public virtual void RefreshCellView(int tag = 0)
        {
        }

        public virtual void DontClearCache()
        {
        }
    }
}
