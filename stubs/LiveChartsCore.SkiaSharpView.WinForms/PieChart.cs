// Stand-in for the PieChart control of LiveChartsCore.SkiaSharpView.WinForms, which no registry here
// serves: a plain WinForms control that holds the chart's settings and series and draws nothing.
using System.Collections.Generic;
using System.Windows.Forms;

namespace LiveChartsCore.SkiaSharpView.WinForms
{
    public class PieChart : UserControl
    {
        public double InitialRotation { get; set; }
        public double MaxAngle { get; set; } = 360;
        public bool IsClockwise { get; set; } = true;
        public IEnumerable<ISeries> Series { get; set; } = new ISeries[0];
        public double? Total { get; set; }
    }
}
