// Stand-in for Syncfusion GridCommon ScrollAxis (not served here): the lines (rows, or columns when horizontal) that an SfListView built, and which of them the recorded scroll offset leaves in view.
using System;
using System.Collections.Generic;
using Syncfusion.ListView.XForms;

namespace Syncfusion.GridCommon.ScrollAxis
{
    /// <summary>
    /// The library's class also carries members such as the line's Size; only these four are filled
    /// here.
    /// </summary>
    public class VisibleLineInfo
    {
        internal VisibleLineInfo(int lineIndex, double origin, bool isClipped)
        {
            LineIndex = lineIndex;
            Origin = origin;
            ScrollOffset = Math.Max(0, -origin);
            IsClipped = isClipped;
        }

        public int LineIndex { get; }
        public double Origin { get; }
        public double ScrollOffset { get; }
        public bool IsClipped { get; }
    }

    public class VisibleLinesCollection : List<VisibleLineInfo>
    {
        internal VisibleLinesCollection() { }
    }

    public class ScrollAxisBase
    {
        readonly SfListView list;

        internal ScrollAxisBase(SfListView list) => this.list = list;

        public int LineCount => list.Lines.Count;

        public VisibleLinesCollection GetVisibleLines() => GetVisibleLines(true);

        public VisibleLinesCollection GetVisibleLines(bool includeHeaders)
        {
            var result = new VisibleLinesCollection();
            double viewport = list.Viewport > 0 ? list.Viewport : double.MaxValue;
            for (int i = 0; i < list.Lines.Count; i++)
            {
                var line = list.Lines[i];
                double origin = line.Start - list.Offset;
                if (origin + line.Size <= 0 || origin >= viewport || (line.Header && !includeHeaders)) continue;
                result.Add(new VisibleLineInfo(i, origin, origin < 0 || origin + line.Size > viewport));
            }
            return result;
        }
    }
}
