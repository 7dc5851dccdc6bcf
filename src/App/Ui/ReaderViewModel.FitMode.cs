/*
 * Handles zoom steps, fit modes, page sizing and the start of rendering. CalculatePageSize turns a
 * page layout, the window size and zoomStep into PageWidth, PageHeight and a pixel size, and it is
 * used both when sizing slots and when workers render. Navigate(bool, int, bool) picks the slot,
 * drops stale bitmaps and starts mainWorker or queues a retry, while ResetPagesAll and
 * ToggleDoublePage tear down and rebuild the slots.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
namespace App.Ui
{
    internal sealed partial class ReaderViewModel
    {
        /// <summary>
        /// Zooms in by 5 above zero and by 2 below it, so -4 goes to -2, then 0, then 5; at 150 it
        /// stops. DisplayScale rises by one, up to 30.
        /// </summary>
        public void ZoomInPage()
        {
            if (zoomStep >= 0 && zoomStep < maxZoomStep)
                zoomStep += 5;
            else if (zoomStep >= minZoomStep && zoomStep <= 0)
                zoomStep += 2;
            if (DisplayScale < MAXIMUM_DISPLAY_SCALE)
                DisplayScale += 1;
        }
        /// <summary>
        /// Zooms out with the same step sizes, so 5 goes to 0 and then -2; at -60 it stops.
        /// DisplayScale falls by one, down to -30.
        /// </summary>
        public void ApplyLayout()
        {
            if (zoomStep > minZoomStep && zoomStep <= 0)
                zoomStep -= 2;
            else if (zoomStep >= 0 && zoomStep <= maxZoomStep)
                zoomStep -= 5;
            if (DisplayScale > MINIMUM_DISPLAY_SCALE)
                DisplayScale -= 1;
        }
        /// <summary>
        /// Uses the same step sizes as the zoom buttons: scale 3 gives zoomStep 15, and -3 gives
        /// -6.
        /// </summary>
        public void DisplayZoom(int step)
        {
            DisplayScale = step;
            if (step < 0)
            {
                zoomStep = step * 2;
            }
            else if (step > 0)
            {
                zoomStep = step * 5;
            }
            else
            {
                zoomStep = 0;
            }
        }
        /// <summary>
        /// A window taller than it is wide fits the page to its width; otherwise the page fits the
        /// window height.
        /// </summary>
        private void CalAutoFit()
        {
            var _ = isFitWidthMode;
            if (OriginalWindowHeight > OriginalWindowWidth)
            {
                isFitWidthMode = true;
            }
            else isFitWidthMode = false;
        }

        /// <summary>
        /// A layout with a zero or negative side leaves PageWidth and PageHeight as they were.
        /// Fitting height with zoom 0, a 1000-high window and a 600 by 800 page gives a height of
        /// 1000 and a width of 750. In double-page mode the width doubles to 1500; with a 1200-wide
        /// window it becomes 1176 and the height becomes 800 * 1176 / 600 / 2 = 784.
        /// </summary>
        private void CalculatePageSize(PageLayout s, bool force, out int pageWidth, out int pageHeight, bool resize, bool isCurrent)
        {
            double dw = PageWidth;
            double dh = PageHeight;
            if (s.Height > 0.0 && s.Width > 0.0)
            {
                if (!isFitWidthMode)
                {
                    PageHeight = (100 + zoomStep) * OriginalWindowHeight / 100;
                    PageWidth = (int)(s.Width * PageHeight / s.Height);
                    if (IsDoublePageMode)
                    {
                        PageWidth *= 2;
                        if (PageWidth > OriginalWindowWidth)
                        {
                            PageWidth = OriginalWindowWidth * 0.98;
                            PageHeight = (int)(s.Height * PageWidth / s.Width / 2);
                        }
                    }
                }
                else
                {
                    // Fitting width takes 98% of the zoomed window width, halved for books that
                    // read vertically; a 1000-wide window and a 600 by 800 page give 980 by 1306.
                    PageWidth = (100 + zoomStep) * OriginalWindowWidth / 100 * (readerState.GetBook().IsVerticalReadDirection ? 0.5 : 1) * 0.98;
                    PageHeight = (int)(s.Height * PageWidth / s.Width);
                }
            }

            // Only the current slot resizes the view, and only when its size changed or force is
            // set; vertical mode in double-page fit-width sends half the height.
            if ((dw != PageWidth || dh != PageHeight || force) && isCurrent)
            {

                if (CurrentReadMode != ScrollDirection.Vertical)
                {
                    view.SetContentSize(PageWidth, PageHeight);
                }
                else if (IsDoublePageMode && isFitWidthMode)
                {
                    view.SetContentSize(PageWidth, PageHeight / 2);
                }
                else
                {
                    view.SetContentSize(PageWidth, PageHeight);
                }
            }
            AppHelpers.ConvertToPixels(PageWidth, PageHeight, out pageWidth, out pageHeight);
            // When fitting height in double-page mode the pixel height is doubled, and
            // worker_DoWork halves both sides afterwards; a rotated page takes its height as its
            // width.
            if (!isFitWidthMode && IsDoublePageMode)
                pageHeight = pageHeight * 2;
            if (IsRotated())
                pageWidth = pageHeight;
        }

        /// <summary>
        /// A slot outside 0 to totalPages means the current slot; any other value becomes the
        /// current slot. Vertical mode needs all three workers idle before rendering, while other
        /// modes need only mainWorker; otherwise the slot waits in pendingPage for on_timer.
        /// </summary>
        public void Navigate(bool forceRefesh = false, int a = -1, bool clear = false)
        {
            if (forceRefesh)
            {
                UpdateSizeAllPages();
            }
            if (a < 0 || a > totalPages)
                a = currentPage;
            else
                RefreshPages(a);
            if (clear && CurrentReadMode == ScrollDirection.Book)
                FreeNonVisiblePages();
            else
                ToggleOption(forceRefesh);

            if (CurrentReadMode == ScrollDirection.Vertical ? !mainWorker.IsBusy && !nextWorker.IsBusy && !previousWorker.IsBusy : !mainWorker.IsBusy)
            {
                mainWorker.StartWork(a, forceRefesh);
                pendingPage = -1;
            }
            else
            {
                pendingPage = a;
                on_timer();
            }
        }

        /// <summary>
        /// The page at startPage is not rendered, so its bitmap stays as created.
        /// </summary>
        private void RenderPage(int id, Bitmap img, nint source)
        {
            if (id == readerState.startPage)
                return;
            nint source2 = renderer.LoadPage(source, readerState.ColumnOf(id));
            CopyPixelsToBitmap(source2, img);
            renderer.FreePage(source2);
        }

        /// <summary>
        /// The shorter image is centred vertically: with heights 800 and 600 the second image
        /// starts at 400 - 300 = 100.
        /// </summary>
        private void MergeBitmaps(Bitmap img1, Bitmap img2, Bitmap img)
        {
            using (Graphics graph = Graphics.FromImage(img))
            {
                int m1 = img1.Height;
                int top1 = 0;
                int top2 = m1 / 2 - img2.Height / 2;
                if (img1.Height < img2.Height)
                {
                    int m2 = img2.Height;
                    top2 = 0;
                    top1 = m2 / 2 - img1.Height / 2;
                }
                graph.DrawImageUnscaled(img1, 0, top1);
                graph.DrawImageUnscaled(img2, img1.Width, top2);
            }
        }

        /// <summary>
        /// Drops every bitmap and cancels a main render before switching the fit mode, and zoom
        /// returns to 100%.
        /// </summary>
        public void ApplyLayout(FitMode b)
        {
            ToggleOption(true);
            if (mainWorker.IsBusy)
                mainWorker.CancelAsync();
            fitMode = b;
            zoomStep = 0;
        }

        /// <summary>
        /// Called when the window size changes: every bitmap is dropped, the window size and page
        /// size are replaced, and auto mode picks its fit again.
        /// </summary>
        public void Navigate(double w, double h)
        {
            ToggleOption(true);
            OriginalWindowHeight = h;
            OriginalWindowWidth = w;
            if (fitMode == FitMode.auto)
            {
                CalAutoFit();
            }
        }

        /// <summary>
        /// Closes every cached document and releases every stream before clearing the slots.
        /// It holds the view model's lock, so it waits for a worker that is still rendering.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void ResetPagesAll()
        {
            MemoryStreamStore.ReleaseAll();
            foreach (ReaderState.PageHandle value in readerState.GetPageHandles().Values)
            {
                renderer.CloseDocument(value.GetDocument());
            }
            renderer.CloseAll();
            readerState.GetPageHandles().Clear();
            ToggleOption(true);
            // Emptying the slots lets Navigate(state, listView) rebuild them from scratch.
            Pages.Clear();
        }

        public bool isFull()
        {
            return isFullScreen;
        }

        public void fullScreen(bool k)
        {
            isFullScreen = k;
        }

        /// <summary>
        /// Converts the slot between modes through bookState: leaving double-page mode turns slot 3
        /// into page index 3 * 2 + 1 = 7, capped at the page count, and entering it turns slot 5
        /// into index 6, which Navigate then maps to slot 3. Documents and slots are reset and the
        /// settings are copied into bookState before Navigate rebuilds everything from it.
        /// </summary>
        public void ToggleDoublePage()
        {
            IsDoublePageMode = !IsDoublePageMode;

            bookState.PackPageIndex(readerState.pageHeight);

            int cp = currentPage;
            if (!IsDoublePageMode)
            {
                cp = currentPage * 2 + 1;
                if (cp > bookState.TotalPages())
                    cp = bookState.TotalPages();
                bookState.CurrentPageIndex(cp);
            }
            else
            {
                bookState.CurrentPageIndex(currentPage + 1);
            }
            ResetPagesAll();

            bookState.IsDoublePage(IsDoublePageMode);
            bookState.fitMode = fitMode;
            bookState.CurrentReadMode = CurrentReadMode;
            Navigate(bookState, view);
            RaisePropertyChanged(nameof(fitMode));
            RaisePropertyChanged(nameof(Pages));
            view.ScrollToPage(currentPage, false);
        }
    }
}
