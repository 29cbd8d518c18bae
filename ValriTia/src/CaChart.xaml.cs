/*
 * A plain chart for the sales and top 10 windows. PrepareChart keeps the table and draws the
 * y column of each row, in row order, against the x column's text: bars for chart type 1, a line
 * for 2. Each call replaces the drawing; a table without rows or columns draws nothing. The chart
 * is drawn again when its size changes.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ValriTia
{
    /// <summary>
    /// Interaction logic for CaChart.xaml
    /// </summary>
    public partial class CaChart : UserControl
    {
        /// <summary>
        /// Kept between calls so the redraw on a size change can use the last table and columns
        /// again.
        /// </summary>
        private DataTable chartData;
        private string xCol = "";
        private string yCol = "";
        private int chartKind = 1;

        public CaChart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only chartType 1 draws bars; any other value draws the line.
        /// </summary>
        public void PrepareChart(DataTable data, string seriesTitle, string caption, string xColumn, string yColumn, int chartType)
        {
            chartData = data;
            xCol = xColumn;
            yCol = yColumn;
            chartKind = chartType;
            txtCaption.Text = caption;
            txtLegend.Text = seriesTitle;
            DrawChart();
        }

        private void chartCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DrawChart();
        }

        private void DrawChart()
        {
            chartCanvas.Children.Clear();
            if (chartData == null || chartData.Rows.Count == 0 || !chartData.Columns.Contains(xCol) || !chartData.Columns.Contains(yCol))
            {
                return;
            }
            // The bottom 20 units hold the x labels. Each row gets an equal slot: a canvas 400
            // wide with 5 rows gives 80 per slot.
            double labelHeight = 20;
            double plotHeight = chartCanvas.ActualHeight - labelHeight;
            double slotWidth = chartCanvas.ActualWidth / chartData.Rows.Count;
            // Before layout the canvas size is 0, so nothing is drawn; the size-change handler
            // draws once a size exists.
            if (plotHeight <= 0 || slotWidth <= 0)
            {
                return;
            }

            // Starting from 0 means negative values never set the scale; if no value is above 0,
            // every bar is 0 high.
            double maxValue = 0;
            foreach (DataRow row in chartData.Rows)
            {
                maxValue = Math.Max(maxValue, ValueOf(row));
            }

            Polyline line = new Polyline { Stroke = Brushes.SteelBlue, StrokeThickness = 2 };
            for (int i = 0; i < chartData.Rows.Count; i++)
            {
                // Scales each value to the plot height, with negatives drawn as 0: a maximum of
                // 50, a value of 25 and a plot height of 180 give 90.
                double barHeight = maxValue > 0 ? Math.Max(ValueOf(chartData.Rows[i]), 0) / maxValue * plotHeight : 0;
                // The middle of slot i: with slots 80 wide, row 2 is at 200.
                double centre = slotWidth * (i + 0.5);
                if (chartKind == 1)
                {
                    Rectangle bar = new Rectangle { Width = slotWidth * 0.6, Height = barHeight, Fill = Brushes.SteelBlue };
                    Canvas.SetLeft(bar, centre - bar.Width / 2);
                    // Canvas y grows downward, so this top puts the bar's foot on the label
                    // baseline.
                    Canvas.SetTop(bar, plotHeight - barHeight);
                    chartCanvas.Children.Add(bar);
                }
                else
                {
                    line.Points.Add(new Point(centre, plotHeight - barHeight));
                }

                TextBlock label = new TextBlock { Text = chartData.Rows[i][xCol].ToString(), Width = slotWidth, TextAlignment = TextAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis, FontSize = 10 };
                Canvas.SetLeft(label, slotWidth * i);
                Canvas.SetTop(label, plotHeight + 2);
                chartCanvas.Children.Add(label);
            }
            // The line is added once, after all of its points are collected.
            if (chartKind != 1)
            {
                chartCanvas.Children.Add(line);
            }
        }

        private double ValueOf(DataRow row)
        {
            return row[yCol] == DBNull.Value ? 0 : Convert.ToDouble(row[yCol]);
        }
    }
}
