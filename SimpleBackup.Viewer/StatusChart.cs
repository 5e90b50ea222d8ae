/*
 * Draws a backup status gauge: an inner ring shows progress as a percentage, and thin series show
 * disk usage in gigabytes. Six ObservableValue fields hold the numbers. The series built by
 * InitGauge keep references to those same objects, so the public setters update the chart without
 * rebuilding the series. InitGauge runs in the constructor and again on every resize to rescale
 * the radius and label size. Setting BackedUp recomputes free space from DiskSize and DiskUsed, so
 * set those two first.
 */
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.WinForms;
using SkiaSharp;
using System;
using System.Collections.Generic;

namespace SimpleBackup.Viewer
{
    class StatusChart : PieChart
    {
        readonly ObservableValue progressPercents = new ObservableValue(0.0);
        readonly ObservableValue remainingPercents = new ObservableValue(100.0);
        /// <summary>
        /// Holds null and pads each series' values list, so that progress values always sit at
        /// index 0 and disk values at index 1.
        /// </summary>
        readonly ObservableValue zero = new ObservableValue(null);
        readonly ObservableValue diskUsed = new ObservableValue(0.0);
        readonly ObservableValue backedUp = new ObservableValue(0.0);
        readonly ObservableValue remainingSpace = new ObservableValue(0.0);

        /// <summary>
        /// Write-only; the two parts always sum to 100, e.g. 40 sets progress 40 and remaining 60.
        /// </summary>
        public double Percentage
        {
            set
            {
                this.progressPercents.Value = value;
                this.remainingPercents.Value = 100 - value;
            }
        }

        public double DiskUsed
        {
            get => this.diskUsed.Value ?? 0;
            set => this.diskUsed.Value = value;
        }

        public double BackedUp
        {
            get => this.backedUp.Value ?? 0;
            set
            {
                this.backedUp.Value = value;
                // Free space is derived only here, e.g. size 500, used 200, backed up 50 gives
                // 250. Changing DiskSize or DiskUsed later leaves it stale until BackedUp is set
                // again.
                this.remainingSpace.Value = this.DiskSize - this.DiskUsed - value;
            }
        }

        public double DiskSize { get; set; }

        public StatusChart()
        {
            this.InitGauge();
            // DiskSize is assigned before BackedUp so the derived free space starts at 100 - 0 - 0
            // = 100.
            this.Percentage = 0;
            this.DiskSize = 100;
            this.DiskUsed = 0;
            this.BackedUp = 0;
        }

        /// <summary>
        /// Rebuilds every series so the radius and label size follow the new dimensions; the data
        /// lives in the fields and survives the rebuild.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.InitGauge();
        }

        void InitGauge()
        {
            // Starts the arc at -225 degrees and sweeps 270, leaving a 90-degree gap in the gauge.
            this.InitialRotation = -225;
            this.MaxAngle = 270;
            this.IsClockwise = true;

            // Example: a 400x300 control gives minSize 300, chartSize 150, innerRadius 75 and
            // label size 60.0; the first two divisions are integer divisions.
            var minSize = Math.Min(this.Size.Width, this.Size.Height);
            var chartSize = minSize / 2;
            var innerRadius = chartSize / 2;
            var dataLabelsSize = minSize / 5.0;

            this.Series = new ISeries[]
            {
                new PieSeries<ObservableValue>(true, false)
                {
                    // Only this series shows a data label, placed at the arc end and rounded to a
                    // whole number; the other series use ChartFormatter, which yields no text.
                    Values = new List<ObservableValue> { this.progressPercents, this.zero },
                    InnerRadius = innerRadius,
                    HoverPushout = 0,
                    Name = "Progress [%]",
                    Fill = new SolidColorPaint(SKColors.ForestGreen),
                    DataLabelsFormatter = chartPoint => $"{chartPoint.Coordinate.PrimaryValue:n0}",
                    DataLabelsPosition = PolarLabelsPosition.End,
                    DataLabelsSize = dataLabelsSize,
                    DataLabelsPaint = new SolidColorPaint(SKColors.Red),
                    ToolTipLabelFormatter = SeriesFormatter(0),
                },
                new PieSeries<ObservableValue>(true, false)
                {
                    Values = new List<ObservableValue> { this.remainingPercents, this.zero },
                    InnerRadius = innerRadius,
                    HoverPushout = 0,
                    Name = "Remaining [%]",
                    Fill = new SolidColorPaint(SKColors.LightBlue),
                    DataLabelsFormatter = ChartFormatter(),
                    ToolTipLabelFormatter = SeriesFormatter(0),
                },
                new PieSeries<ObservableValue>(true, false)
                {
                    Values = new List<ObservableValue> { this.zero, this.diskUsed },
                    HoverPushout = 0,
                    Name = "Disk used [Gb]",
                    MaxRadialColumnWidth = 5,
                    Fill = new SolidColorPaint(SKColors.ForestGreen),
                    DataLabelsFormatter = ChartFormatter(),
                    ToolTipLabelFormatter = SeriesFormatter(3),
                },
                new PieSeries<ObservableValue>(true, false)
                {
                    Values = new List<ObservableValue> { this.zero, this.backedUp },
                    HoverPushout = 0,
                    Name = "New data [Gb]",
                    MaxRadialColumnWidth = 5,
                    Fill = new SolidColorPaint(SKColors.Red),
                    DataLabelsFormatter = ChartFormatter(),
                    ToolTipLabelFormatter = SeriesFormatter(3),
                },
                new PieSeries<ObservableValue>(true, false)
                {
                    Values = new List<ObservableValue> { this.zero, this.remainingSpace },
                    HoverPushout = 0,
                    Name = "Disk free [Gb]",
                    MaxRadialColumnWidth = 5,
                    Fill = new SolidColorPaint(SKColors.LightBlue),
                    DataLabelsFormatter = ChartFormatter(),
                    ToolTipLabelFormatter = SeriesFormatter(3),
                }
            };
        }

        /// <summary>
        /// Returns a label formatter that gives null for every point, so those series show no data
        /// label text.
        /// </summary>
        internal static Func<ChartPoint<ObservableValue, DoughnutGeometry, LabelGeometry>, string> ChartFormatter() => chartPoint => null;
        /// <summary>
        /// Builds tooltip text as the series name plus its value in "n" format, e.g. "Disk used
        /// [Gb] 12.346" for 12.3456 with 3 digits; the separators follow the current culture.
        /// </summary>
        internal static Func<ChartPoint<ObservableValue, DoughnutGeometry, LabelGeometry>, string> SeriesFormatter(int noOfDigits) => chartPoint => $"{chartPoint.Context.Series.Name} {chartPoint.Coordinate.PrimaryValue.ToString($"n{noOfDigits}")}";
    }
}
