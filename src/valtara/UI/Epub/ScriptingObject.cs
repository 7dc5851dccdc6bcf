/*
 * Forwards resize, click, link, scroll, wheel, swipe, page-offset and key events to a ReaderPage2
 * reader and its EpubReaderViewModel. The geometry handlers act only when CurrentReadMode is
 * Vertical or, for others, Horizontal. They round the offset up and compare it with the edges to
 * show popups or turn pages. Both wheel handlers share one pair of counters, so a page turns only
 * after more than five consecutive edge events in one direction. Swipes turn at once, and key
 * presses turn when the same offset is reported twice.
 */
using System;
using System.Runtime.InteropServices;
using App.Ui;

namespace valtara.UI.Epub
{
    [ComVisible(true)]
    public class ScriptingObject
    {
        private ReaderPage2 epubReader;
        /// <summary>
        /// Read once from reader.ViewModel in the constructor; every mode check and progress update
        /// uses this reference.
        /// </summary>
        private EpubReaderViewModel epubViewModel;
        /// <summary>
        /// Counts consecutive edge wheel events in the StringTable.bti(-2033511170) direction; the
        /// opposite direction zeroes it.
        /// </summary>
        private int MouseWheelDownCount;
        private int MouseWheelUpCount;
        /// <summary>
        /// Last offset seen by OnKeyPressCallback; because it starts at 0, a first report of offset
        /// 0 matches at once.
        /// </summary>
        private int TempOffset;

        public ScriptingObject(ReaderPage2 reader)
        {
            this.epubReader = reader;
            this.epubViewModel = reader.ViewModel;
        }

        public void OnWindowResize()
        {
            this.epubReader.RecalculatePagesAsync();
        }

        public void OnDocumentClicked()
        {
            this.epubReader.ToggleToolbar();
        }

        public void OnHyperlinkClicked(string title, string href)
        {
            this.epubReader.ShowFootnoteAsync(title, href);
        }

        public void OnWindowScroll(double clientHeight, double offsetY, double totalHeight)
        {
            if (this.epubViewModel.CurrentReadMode == ScrollDirection.Vertical)
            {
                // Rounding up makes a fractional position such as 1390.2 count as 1391 in the edge
                // tests.
                var num = Math.Ceiling(offsetY);
                // Within 10 units of the bottom counts as the end: clientHeight 600, offset 1391
                // and totalHeight 2000 give 1991 >= 1990.
                if (num + clientHeight >= totalHeight - 10)
                {
                    this.epubReader.ShowPagePopup();
                }
                else if (num <= 0.0)
                {
                    this.epubReader.ShowNavigationPopup();
                }
                else
                {
                    this.epubReader.NavigationPopup.IsOpen = false;
                    this.epubReader.SettingsPopup.IsOpen = false;
                }

                // Runs on every vertical scroll, whichever popup branch was taken.
                this.epubViewModel.UpdatePackProgress((int)num, clientHeight, totalHeight);
            }
        }

        public void OnMouseWheelVertical(string direction, double clientHeight, double offsetY, double totalHeight)
        {
            if (this.epubViewModel.CurrentReadMode == ScrollDirection.Vertical)
            {
                var num = Math.Ceiling(offsetY);
                // Unlike OnWindowScroll, there is no 10-unit tolerance here.
                if (num + clientHeight >= totalHeight && direction == StringTable.bti(-2033511170))
                {
                    this.epubReader.ShowPagePopup();
                    this.MouseWheelDownCount++;
                    this.MouseWheelUpCount = 0;
                    // The sixth consecutive matching edge event turns the page. Events away from
                    // the edges do not reset the counts.
                    if (this.MouseWheelDownCount > 5)
                    {
                        this.MouseWheelDownCount = 0;
                        this.epubReader.ApplyPageChange(1, false);
                    }
                }
                else if (num <= 0.0 && direction == StringTable.bti(-2033511181))
                {
                    this.epubReader.ShowNavigationPopup();
                    this.MouseWheelUpCount++;
                    this.MouseWheelDownCount = 0;
                    if (this.MouseWheelUpCount > 5)
                    {
                        this.MouseWheelUpCount = 0;
                        this.epubReader.ApplyPageChange(-1, true);
                    }
                }
            }
        }

        public void OnMouseWheelHorizontal(string direction, double clientWidth, double offsetX, double totalWidth)
        {
            if (this.epubViewModel.CurrentReadMode == ScrollDirection.Horizontal)
            {
                // Same edge-and-count rules as the vertical wheel handler, but without popups and
                // using ForwardStep and BackwardStep.
                var num = Math.Ceiling(offsetX);
                if (num + clientWidth >= totalWidth && direction == StringTable.bti(-2033511170))
                {
                    this.MouseWheelDownCount++;
                    this.MouseWheelUpCount = 0;
                    if (this.MouseWheelDownCount > 5)
                    {
                        this.MouseWheelDownCount = 0;
                        this.epubReader.ApplyPageChange(EpubReaderViewModel.ForwardStep, false);
                    }
                }
                else if (num <= 0.0 && direction == StringTable.bti(-2033511181))
                {
                    this.MouseWheelUpCount++;
                    this.MouseWheelDownCount = 0;
                    if (this.MouseWheelUpCount > 5)
                    {
                        this.MouseWheelUpCount = 0;
                        this.epubReader.ApplyPageChange(EpubReaderViewModel.BackwardStep, true);
                    }
                }
            }
        }

        public void OnTouchSwipe(string direction, double clientWidth, double offsetX, double totalWidth)
        {
            if (this.epubViewModel.CurrentReadMode == ScrollDirection.Horizontal)
            {
                var num = Math.Ceiling(offsetX);
                // At the edge a swipe turns the page at once, with no counting.
                if (num + clientWidth >= totalWidth && direction == StringTable.bti(-2033511170))
                {
                    this.epubReader.ApplyPageChange(EpubReaderViewModel.ForwardStep, false);
                    return;
                }

                if (num <= 0.0 && direction == StringTable.bti(-2033511181))
                {
                    this.epubReader.ApplyPageChange(EpubReaderViewModel.BackwardStep, true);
                }
            }
        }

        public void OnChangePageCallBack(int xOffset, int totalWidth)
        {
            if (this.epubViewModel.CurrentReadMode == ScrollDirection.Horizontal)
            {
                // Any exception while computing or setting CurrentPage is swallowed.
                try
                {
                    // TotalPage 20, xOffset 1500 and totalWidth 6000 give page 5; Math.Round
                    // rounds halves to even, so 750 of 6000 gives 2.5, which becomes 2.
                    var num = Math.Round(this.epubViewModel.TotalPage * xOffset / (double)totalWidth);
                    this.epubViewModel.CurrentPage = (int)num;
                }
                catch
                {
                }
            }
        }

        public void OnKeyPressCallback(string direction, int offset)
        {
            if (this.epubViewModel.CurrentReadMode == ScrollDirection.Vertical)
            {
                // A repeat of the last offset turns the page: 1200 then 1200 triggers it, while
                // 1200 then 1240 only stores 1240.
                if (this.TempOffset == offset)
                {
                    this.TempOffset = 0;
                    // Only the StringTable.bti(-2033511181) direction goes back; any other string
                    // goes forward.
                    if (direction == StringTable.bti(-2033511181))
                    {
                        this.epubReader.ApplyPageChange(-1, true);
                        return;
                    }

                    this.epubReader.ApplyPageChange(1, false);
                    return;
                }

                this.TempOffset = offset;
            }
        }
    }
}
