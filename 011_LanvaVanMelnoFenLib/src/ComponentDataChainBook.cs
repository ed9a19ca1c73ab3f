/*
 * Keeps the full item list in its own ArrayList and passes only part of it on through the base
 * chain's Propagate methods: in SinglePage mode only the items of page PageIndex, in AllPages mode
 * everything. Add, Remove and Update work out whether the touched item falls on the visible page
 * and adjust what was passed on one item at a time. Changing PageIndex, PageSize or PageViewMode
 * instead clears what was passed on and re-sends a whole page or the whole list through
 * RebuildNext. PageCountChanged is raised by Clear in either mode and by Add and Remove in
 * SinglePage mode, whenever the page count differs from before the call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class ComponentDataChainBook : ComponentDataChain
    {
        public ComponentDataChainBook(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }
        public ComponentDataChainBook()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Holds every item in insertion order regardless of paging; all page index arithmetic
        /// below refers to positions in this list.
        /// </summary>
        private readonly ArrayList _list = new ArrayList();

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Clamped to the list end, so with 250 items and PageSize 100, page 2 ends at min(250,
        /// 300) - 1 = 249; on an empty list it is -1.
        /// </summary>
        public int CurrentPageLastIndex
        {
            get { return Math.Min(_list.Count, CurrentPageStartIndex + PageSize) - 1; }
        }

        /// <summary>
        /// Number of items on the visible page: 50 in the example above, 0 on an empty list.
        /// </summary>
        public int CurrentPageSize
        {
            get { return CurrentPageLastIndex - CurrentPageStartIndex + 1; }
        }

        public int CurrentPageStartIndex
        {
            get { return PageIndex * PageSize; }
        }

        /// <summary>
        /// Ceiling division; an empty list still counts as one page so that page 0 stays a valid
        /// PageIndex. 250 items at size 100 give (250 + 99) / 100 = 3.
        /// </summary>
        public int PageCount
        {
            get
            {
                if (_list.Count == 0) return 1;
                return (_list.Count + PageSize - 1) / PageSize;
            }
        }

        private int _pageIndex;
        [System.ComponentModel.DefaultValue(0)]
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                // Valid range is 0 to PageCount - 1; setting the current value again does nothing
                // and sends nothing.
                if ((value < 0) || (value >= PageCount)) { throw new ArgumentOutOfRangeException(); }

                if (_pageIndex != value)
                {
                    _pageIndex = value;
                    // In AllPages mode only the index is stored and the passed-on set is left as
                    // it is.
                    if (PageViewMode == ViewMode.SinglePage)
                    { RebuildNext(GetPage(_pageIndex)); }
                }
            }
        }

        private int _pageSize = 100;
        [System.ComponentModel.DefaultValue(100)]
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                if (value < 1) { throw new ArgumentException(); }

                if (_pageSize != value)
                {
                    // The index is reset before the size changes, so GetPage(0) already uses the
                    // new size and no index beyond the new page count can remain.
                    _pageIndex = 0;
                    _pageSize = value;
                    if (PageViewMode == ViewMode.SinglePage)
                    { RebuildNext(GetPage(_pageIndex)); }
                }
            }
        }

        private ViewMode _pageViewMode = ViewMode.SinglePage;
        [System.ComponentModel.DefaultValue(ViewMode.SinglePage)]
        public ViewMode PageViewMode
        {
            get { return _pageViewMode; }
            set
            {
                if (_pageViewMode != value)
                {
                    _pageViewMode = value;
                    // Switching mode replaces everything sent on, either with the current page or
                    // with a copy of the full list.
                    if (_pageViewMode == ViewMode.SinglePage)
                    { RebuildNext(GetPage(_pageIndex)); }
                    else
                    { RebuildNext(_list.OfType<object>().ToList()); }
                }
            }
        }

        public enum ViewMode
        {
            SinglePage,
            AllPages
        }



        public override void Add(object obj)
        {
            if (PageViewMode == ViewMode.AllPages)
            {
                _list.Add(obj);
                PropagateAdd(obj);
            }
            else
            {
                int pageCount = PageCount;
                // Free slots on the visible page, measured before the item is appended; only the
                // last page can have any, so a new item is passed on only when the last page is
                // visible and not full. With 250 items on page 2, 50 slots remain and the new item
                // is sent.
                int itemsPerPageCapacity = PageSize - CurrentPageSize;
                _list.Add(obj);
                if (itemsPerPageCapacity > 0)
                { PropagateAdd(obj); }
                // Crossing a page boundary, for example the 301st item at size 100, turns 3 pages
                // into 4 and raises PageCountChanged.
                if (pageCount != PageCount)
                { OnPageCountChanged(); }
            }
        }

        public override void Add(IEnumerable enumerable)
        {
            if (PageViewMode == ViewMode.AllPages)
            {
                foreach (var obj in enumerable)
                {
                    _list.Add(obj);
                }
                PropagateAdd(enumerable);
            }
            else
            {
                int pageCount = PageCount;
                int itemsPerPageCapacity = PageSize - CurrentPageSize;
                // Items are collected up to the free slot count and sent as one batch; the rest
                // are stored but not passed on. No batch is built when the visible page is already
                // full.
                ArrayList list = (itemsPerPageCapacity > 0) ? new ArrayList(itemsPerPageCapacity) : null;
                foreach (var obj in enumerable)
                {
                    _list.Add(obj);
                    if ((list != null) && (itemsPerPageCapacity > 0))
                    {
                        list.Add(obj);
                        itemsPerPageCapacity--;
                    }
                }
                if (list != null)
                { PropagateAdd(list); }
                if (pageCount != PageCount)
                { OnPageCountChanged(); }
            }
        }

        public event EventHandler PageCountChanged;
        private void OnPageCountChanged()
        {
            if (PageCountChanged != null)
            {
                PageCountChanged(this, EventArgs.Empty);
            }
        }

        public override void Clear()
        {
            // Clearing returns to page 0; the event fires only when more than one page existed,
            // since an empty list still has one page.
            int pageCount = PageCount;
            _list.Clear();
            _pageIndex = 0;
            PropagateClear();
            if (pageCount != PageCount)
            { OnPageCountChanged(); }
        }

        public int GetPageIndex(object obj)
        {
            int pageIndex = -1;
            // Returns -1 for an item not in the list; otherwise divides its position by the page
            // size, so position 205 at size 100 is page 2.
            int dataIndex = _list.IndexOf(obj);
            if (dataIndex >= 0)
            {
                pageIndex = dataIndex / PageSize;
            }
            return pageIndex;
        }

        /// <summary>
        /// Returns a copy of the slice for the given page; page 0 of an empty list yields an empty
        /// array.
        /// </summary>
        private IEnumerable<object> GetPage(int pageIndex)
        {
            int dataIndexStart = pageIndex * PageSize;
            int dataIndexEnd = Math.Min(_list.Count, dataIndexStart + PageSize) - 1;
            int count = dataIndexEnd - dataIndexStart + 1;
            object[] enumerable = new object[count];
            _list.CopyTo(dataIndexStart, enumerable, 0, count);
            return enumerable;
        }


        public override void Remove(object obj)
        {
            if (PageViewMode == ViewMode.AllPages)
            {
                _list.Remove(obj);
                PropagateRemove(obj);
            }
            else
            {
                int pageCount = PageCount;
                int dataIndex = _list.IndexOf(obj);
                int pageDataStartIndex = CurrentPageStartIndex;
                int pageDataEndIndex = CurrentPageLastIndex;
                // Chooses which visible item leaves the view: an item before the page shifts every
                // later item back by one, so the page's first item moves onto the previous page;
                // an item on the page leaves itself; an item after the page gives -1 and the view
                // is left untouched.
                int deleteDataIndex = (dataIndex < pageDataStartIndex) ? pageDataStartIndex : ((dataIndex <= pageDataEndIndex) ? dataIndex : -1);
                if (deleteDataIndex >= 0)
                {
                    PropagateRemove(_list[deleteDataIndex]);

                    // When items exist beyond the page, the first of them shifts onto the page and
                    // is passed on to fill the gap. Both steps use positions taken before the
                    // removal.
                    if (_list.Count > (pageDataEndIndex + 1))
                    {
                        object obj2 = _list[(pageDataEndIndex + 1)];
                        PropagateAdd(obj2);
                    }
                }

                // The stored list changes only after the view has been adjusted, because the index
                // arithmetic above relies on the old positions.
                _list.Remove(obj);

                // Steps back one page when the current page held a single item and is not the
                // first page; the field is set directly, bypassing the PageIndex setter.
                if ((pageDataStartIndex == pageDataEndIndex) && (_pageIndex > 0))
                { _pageIndex--; }

                if (pageCount != PageCount)
                { OnPageCountChanged(); }
            }
        }

        public override void Update(object obj)
        {
            if (PageViewMode == ViewMode.AllPages)
            { PropagateUpdate(obj); }
            else
            {
                // In SinglePage mode an update is passed on only for an item on the visible page.
                if (GetPageIndex(obj) == _pageIndex)
                { PropagateUpdate(obj); }
            }
        }


        private void RebuildNext(IEnumerable<object> enumerable)
        {
            // The previously sent items are withdrawn before the new set is sent.
            PropagateClear();
            PropagateAdd(enumerable);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        private System.ComponentModel.IContainer components;
    }
}
