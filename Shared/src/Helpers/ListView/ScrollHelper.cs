/*
 * Drives an SfListView so that it steps forward one row at a time while left alone and snaps to
 * whole rows after a scroll settles. Two timestamps link the timer loop and the scroll-state
 * handler: lastScrolled, reset by any scrolling or auto step, holds the next step until the list
 * has been still for the interval, and holdSnapUntil keeps the handler from snapping for half a
 * second after an auto step.
 */
using Shared.General;
using Shared.ServiceInterfaces;
using Shared.Setup;
using System;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using SignaturePad.Forms;
using Xamarin.Forms;
using Syncfusion.GridCommon.ScrollAxis;

namespace Shared.Helpers.ListView
{
    public class ScrollHelper
    {

        Syncfusion.ListView.XForms.SfListView listView;
        VisualContainer container;
        bool autoscrolling;
        /// <summary>
        /// Milliseconds; the loop checks once a second, so with 4000 a step lands about four to
        /// five seconds after the last scroll.
        /// </summary>
        double autoScrollInterval = 4000;
        DateTime lastScrolled = DateTime.Now;
        DateTime holdSnapUntil = DateTime.Now;

        public ScrollHelper(SfListView listView)
        {
            this.listView = listView;
            container = listView.GetVisualContainer();

            listView.ScrollStateChanged += ListView_ScrollStateChanged;

        }

        public void StartAutoScrolling(double scrollInterval)
        {
            this.autoScrollInterval = scrollInterval;

            // A zero or negative interval never starts a loop.
            if (autoScrollInterval <= 0)
            {
                return;
            }

            // While a loop is already running, calling again only changes the interval it reads.
            if (!autoscrolling)
            {
                autoscroll();
            }
        }

        public void StopAutoScrolling()
        {
            // The loop sees this at its next one-second check and exits.
            autoscrolling = false;
        }

        private async void autoscroll()
        {
            autoscrolling = true;

            while (autoscrolling)
            {
                if (DateTime.Now.Subtract(lastScrolled).TotalMilliseconds > autoScrollInterval)
                {
                    VisibleLinesCollection collection = container.ScrollRows.GetVisibleLines();

                    int lineCount = container.ScrollRows.LineCount;

                    if (collection != null)
                    {
                        // Picks the row whose top lies within half a row of the list's top; if
                        // none does, this tick does nothing.
                        VisibleLineInfo firstItem = collection.FirstOrDefault<VisibleLineInfo>(x => Math.Abs(x.Origin) < listView.ItemSize / 2);

                        if (firstItem != null)
                        {
                            holdSnapUntil = DateTime.Now.AddMilliseconds(500);
                            lastScrolled = DateTime.Now;
                            // On the last row the list wraps back to the first, with animation.
                            if (firstItem.LineIndex >= lineCount - 1)
                            {
                                listView.ScrollTo(0, true);
                            }
                            else
                            {
                                listView.LayoutManager.ScrollToRowIndex(firstItem.LineIndex + 1);
                            }
                            lastScrolled = DateTime.Now;
                        }
                    }

                }
                await Task.Delay(1000);
            }

        }

        private void ListView_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {

            if (e.ScrollState == ScrollState.Idle)
            {

                // Snapping is skipped for 500 ms after an auto step, so the handler does not move
                // a row the step has just placed.
                if (DateTime.Now.CompareTo(holdSnapUntil) <= 0)
                {
                    return;
                }

                VisibleLinesCollection collection = container.ScrollRows.GetVisibleLines();

                if (collection.Count < 1)
                {
                    return;
                }

                if (collection[0].IsClipped)
                {
                    // With ItemSize 100, a first row whose ScrollOffset is 30 snaps back to that
                    // row, while 70 snaps to the next one.
                    if (collection[0].ScrollOffset < listView.ItemSize / 2)
                    {
                        listView.LayoutManager.ScrollToRowIndex(collection[0].LineIndex, true);
                    }
                    else if (collection.Count > 1)
                    {
                        listView.LayoutManager.ScrollToRowIndex(collection[1].LineIndex, true);
                    }
                    lastScrolled = DateTime.Now;
                }

            }
            else
            {
                // Dragging or settling counts as activity and puts off the next auto step.
                lastScrolled = DateTime.Now;
            }

        }

    }
}
