/*
 * Draws a chart of six milestone rows onto a canvas. Each row is a colored bar between a lower and
 * an upper x value, with an I-shaped mark for each of its two 95 bands, set between a bottom and a
 * top axis. Every redraw goes through CreateMilestonesWindow. It clears the canvas, derives pixel
 * scales from the canvas size and the MilestoneHelper axis ranges, and turns the model into
 * MilestonesWindowConvertModel segments through GetMilestonesWindowConvertModel. It then adds the
 * title, the axes, the bars and, when the config checks pass, the observed-date markers. GetConfig
 * supplies the config, preferring the hosting MilestonesWindowForm and falling back to the Config
 * property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// MilestonesWindowPlotter
    /// </summary>
    public partial class MilestonesWindowPlotter : UserControl
    {
        /// <summary>
        /// Holds the config handed in through Config; GetConfig returns it only when the control
        /// does not sit in a MilestonesWindowForm, so inside that window it is ignored.
        /// </summary>
        private ConfigModel _config;

        /// <summary>
        /// Drawing happens on a DataContext change, on a change of its State to Valid, or on a
        /// resize. Loaded only sets the lock overlay.
        /// </summary>
        public MilestonesWindowPlotter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting this neither redraws nor updates the lock overlay; the value is read at the next
        /// Loaded or CreateMilestonesWindow call, so the overlay reflects it only if it is set
        /// before Loaded fires.
        /// </summary>
        internal ConfigModel Config
        {
            get { return _config; }
            set { _config = value; }
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old model to the new one, so only the
        /// current DataContext can trigger redraws; without the unsubscribe, a replaced model
        /// changing its State would still redraw this control.
        /// </summary>
        private void MilestonesWindowPlotterUI_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MilestonesWindowModel oldModel = e.OldValue as MilestonesWindowModel;
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= new PropertyChangedEventHandler(MilestonesWindowModel_PropertyChanged);
            }
            // The direct cast requires any non-null DataContext to be a MilestonesWindowModel,
            // whereas the as-cast above tolerates other old values.
            MilestonesWindowModel model = (MilestonesWindowModel)this.DataContext;
            if (model != null)
            {
                model.PropertyChanged += new PropertyChangedEventHandler(MilestonesWindowModel_PropertyChanged);
            }
            // Once laid out, a model that is already Valid is drawn now and any other state leaves
            // the canvas empty; before that, the first SizeChanged draws it.
            if (this.IsLoaded)
            {
                CreateMilestonesWindow();
            }
        }

        /// <summary>
        /// Reacts only to State; a change to any other property, or State moving to anything other
        /// than Valid, leaves the current drawing in place.
        /// </summary>
        private void MilestonesWindowModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "State")
            {
                MilestonesWindowModel model = (MilestonesWindowModel)this.DataContext;
                if (model.State == ModelState.Valid)
                {
                    CreateMilestonesWindow();
                }
            }
        }

        /// <summary>
        /// Re-centers a visible lock image with left margin = half the control width minus half the
        /// image width, e.g. a 400 wide control and a 40 wide image give 180; the chart is then
        /// redrawn because every pixel position derives from the canvas size.
        /// </summary>
        private void MilestonesWindowPlotterUI_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (LockImage.IsVisible)
            {
                LockImage.Margin = new Thickness(this.ActualWidth / 2.0d - LockImage.ActualWidth / 2.0d, this.ActualHeight / 2.0d - LockImage.ActualHeight / 2.0d, 0.0d, 0.0d);
            }
            CreateMilestonesWindow();
        }

        /// <summary>
        /// Children are added in drawing order, and in a Canvas a later child paints over an
        /// earlier one, so the axes lie under the bars and the observed markers lie on top.
        /// </summary>
        private void CreateMilestonesWindow()
        {
            // Clearing first keeps a redraw on each resize or State change from stacking duplicate
            // shapes, and it leaves an invalid model with an empty canvas rather than stale
            // output.
            MilestonesWindowCanvas.Children.Clear();

            MilestonesWindowModel model = (MilestonesWindowModel)this.DataContext;
            if (model == null || model.State != ModelState.Valid)
            {
                return;
            }

            // Config is read from the hosting window, or handed in for the printed chart. Without
            // one, observed dates are not drawn.
            ConfigModel config = GetConfig();

            // Sizes are read from the laid-out canvas, so every pixel value below is in canvas
            // coordinates with y growing downward.
            double canvasHeight = MilestonesWindowCanvas.ActualHeight;
            double canvasWidth = MilestonesWindowCanvas.ActualWidth;

            // Fixed pixel margins: 55 below the plot for the bottom axis, its labels and title, 25
            // above the plot, and 10 on each side.
            double xAxisHeight = 55.0d;
            double yAxisWidth = 10.0d;
            double footHeight = 25.0d;
            double xAxisLeftPaddingWidth = 10.0d;
            // The x range shares its units with the day counts and bar bounds used in
            // GetMilestonesWindowConvertModel.
            double xNormAxisMinValue = MilestoneHelper.GetXAxisMinValue();
            double xNormAxisMaxValue = MilestoneHelper.GetXAxisMaxValue();
            double yAxisMinValue = MilestoneHelper.GetYAxisMinValue();
            double yAxisMaxValue = MilestoneHelper.GetYAxisMaxValue();

            // Worked layout for a 620 by 400 canvas: the bottom axis sits at y 345, the plot is
            // 600 wide and 320 tall, and the top axis lands at y 25, just under the title border
            // that spans y 5 to 25.
            double xStartPixel = yAxisWidth;
            double yStartPixel = canvasHeight - xAxisHeight;
            double xAreaPixel = canvasWidth - (yAxisWidth + xAxisLeftPaddingWidth);
            double yAreaPixel = canvasHeight - (xAxisHeight + footHeight);
            // Pixels per axis unit, e.g. a 600 pixel area over a range of 600 gives 1; a value's
            // offset from the axis minimum times this gives its pixel offset from the origin.
            double xUnitPixel = xAreaPixel / (xNormAxisMaxValue - xNormAxisMinValue);
            double yUnitPixel = yAreaPixel / (yAxisMaxValue - yAxisMinValue);

            // The segments are computed once and shared by the bar drawing and the observed-marker
            // drawing below, so both use the same points.
            MilestonesWindowConvertModel convertModel = GetMilestonesWindowConvertModel(model, xNormAxisMinValue, yAxisMinValue, xStartPixel, yStartPixel, xUnitPixel, yUnitPixel);

            // 标题文本
            CreateMilestonesWindowTitle(model.Child, canvasWidth);

            // X轴
            CreateMilestonesWindowAxis(xStartPixel, yStartPixel, xAreaPixel, yAreaPixel, xAxisHeight, yAxisWidth,
                xUnitPixel, yUnitPixel, xNormAxisMinValue, xNormAxisMaxValue, yAxisMinValue, yAxisMaxValue);

            // 画移动模块，6个等级
            CreateMilestones(convertModel.SittingwsSegment);
            // Each call adds one row's bar, its two band marks and its title.
            CreateMilestones(convertModel.StandingwaSegment);
            CreateMilestones(convertModel.CrawlinghkSegment);
            CreateMilestones(convertModel.WalkingwaSegment);
            CreateMilestones(convertModel.StandingSegment);
            CreateMilestones(convertModel.WalkingSegment);

            // 画观察日期的标识
            if (config != null && config.KeyPass && config.ActivationPass && !String.IsNullOrEmpty(config.PublishVersion))
            {
                    // These markers appear only under the same config checks that hide the lock
                    // overlay in the Loaded handler, and after all bars so they paint over them; a
                    // row with no observed point adds nothing.
                    CreateMilestonesObserved(convertModel.SittingwsSegment, yStartPixel, yAreaPixel);
                    CreateMilestonesObserved(convertModel.StandingwaSegment, yStartPixel, yAreaPixel);
                    CreateMilestonesObserved(convertModel.CrawlinghkSegment, yStartPixel, yAreaPixel);
                    CreateMilestonesObserved(convertModel.WalkingwaSegment, yStartPixel, yAreaPixel);
                    CreateMilestonesObserved(convertModel.StandingSegment, yStartPixel, yAreaPixel);
                    CreateMilestonesObserved(convertModel.WalkingSegment, yStartPixel, yAreaPixel);
            }
        }

        /// <summary>
        /// Builds the six segments from the model. Each gets a color from MilestoneHelper based on
        /// its assessed flag and observed date, a fixed row at startY, fixed x bounds for the bar
        /// and both bands, and the child's age in days at the observed date.
        /// </summary>
        private MilestonesWindowConvertModel GetMilestonesWindowConvertModel(MilestonesWindowModel model, double xMinValue, double yMinValue, double xStartPixel, double yStartPixel, double xUnitPixel, double yUnitPixel)
        {
            MilestonesWindowConvertModel milestonesWindowConvertModel = new MilestonesWindowConvertModel();

            MilestonesModel milestones = model.MilestonesModel;

            // Without a child, the birth date falls back to DateTime.MinValue, so any real
            // observed date yields a very large positive day count.
            DateTime birthDate = milestones.Child == null ? DateTime.MinValue : milestones.Child.BirthDate;

            double startY;
            int days;
            Color milestonesWindowColor = MilestoneHelper.GetMeasureDateColor(MilestoneType.SittingWithoutSupport, milestones.SittingwsAssessed, birthDate, milestones.SittingwsObservedDate);
            // Rows are 15 y units apart, from 10 to 85; since bars are 10 units tall, neighboring
            // bars leave a 5 unit gap.
            startY = 10.0d;
            // GetDays gives -1 for a missing date, which PopulateMilestonesWindowSegment turns
            // into no observed point.
            days = GetDays(birthDate, milestones.SittingwsObservedDate);
            // In parameter order, the six numbers are the bar's lower and upper x, then the start
            // and end of the lower 95 band and of the upper 95 band, all in the same x units as
            // the day count.
            PopulateMilestonesWindowSegment(milestonesWindowConvertModel.SittingwsSegment, "坐直", milestonesWindowColor, 115.0d, 279.0d, 112.0d, 118.0d, 272.0d, 286.0d, days, startY, xMinValue, yMinValue, xStartPixel, yStartPixel, xUnitPixel, yUnitPixel);

            milestonesWindowColor = MilestoneHelper.GetMeasureDateColor(MilestoneType.StandingWithAssistance, milestones.StandingwaAssessed, birthDate, milestones.StandingwaObservedDate);
            startY = 25.0d;
            days = GetDays(birthDate, milestones.StandingwaObservedDate);
            PopulateMilestonesWindowSegment(milestonesWindowConvertModel.StandingwaSegment, "站立(有支撑)", milestonesWindowColor, 147.0d, 348.0d, 144.0d, 151.0d, 339.0d, 356.0d, days, startY, xMinValue, yMinValue, xStartPixel, yStartPixel, xUnitPixel, yUnitPixel);

            milestonesWindowColor = MilestoneHelper.GetMeasureDateColor(MilestoneType.CrawlingWithHandAndKnees, milestones.CrawlinghkAssessed, birthDate, milestones.CrawlinghkObservedDate);
            startY = 40.0d;
            days = GetDays(birthDate, milestones.CrawlinghkObservedDate);
            PopulateMilestonesWindowSegment(milestonesWindowConvertModel.CrawlinghkSegment, "爬行(用手和膝盖)", milestonesWindowColor, 157.0d, 409.0d, 152.0d, 162.0d, 397.0d, 422.0d, days, startY, xMinValue, yMinValue, xStartPixel, yStartPixel, xUnitPixel, yUnitPixel);

            milestonesWindowColor = MilestoneHelper.GetMeasureDateColor(MilestoneType.WalkingWithAssistance, milestones.WalkingwaAssessed, birthDate, milestones.WalkingwaObservedDate);
            startY = 55.0d;
            days = GetDays(birthDate, milestones.WalkingwaObservedDate);
            PopulateMilestonesWindowSegment(milestonesWindowConvertModel.WalkingwaSegment, "行走(有支撑)", milestonesWindowColor, 181.0d, 418.0d, 176.0d, 186.0d, 407.0d, 429.0d, days, startY, xMinValue, yMinValue, xStartPixel, yStartPixel, xUnitPixel, yUnitPixel);

            milestonesWindowColor = MilestoneHelper.GetMeasureDateColor(MilestoneType.StandingAlone, milestones.StandingAssessed, birthDate, milestones.StandingObservedDate);
            startY = 70.0d;
            days = GetDays(birthDate, milestones.StandingObservedDate);
            PopulateMilestonesWindowSegment(milestonesWindowConvertModel.StandingSegment, "站立", milestonesWindowColor, 211.0d, 514.0d, 205.0d, 217.0d, 500.0d, 529.0d, days, startY, xMinValue, yMinValue, xStartPixel, yStartPixel, xUnitPixel, yUnitPixel);

            milestonesWindowColor = MilestoneHelper.GetMeasureDateColor(MilestoneType.WalkingAlone, milestones.WalkingAssessed, birthDate, milestones.WalkingObservedDate);
            startY = 85.0d;
            days = GetDays(birthDate, milestones.WalkingObservedDate);
            PopulateMilestonesWindowSegment(milestonesWindowConvertModel.WalkingSegment, "行走", milestonesWindowColor, 250.0d, 534.0d, 244.0d, 256.0d, 521.0d, 547.0d, days, startY, xMinValue, yMinValue, xStartPixel, yStartPixel, xUnitPixel, yUnitPixel);

            return milestonesWindowConvertModel;
        }

        /// <summary>
        /// Converts axis values to canvas points with x = xStartPixel + (value - xMinValue) *
        /// xUnitPixel and y = yStartPixel - (yValue - yMinValue) * yUnitPixel, the minus flipping
        /// the axis because canvas y grows downward; all points share one y, so bar and bands lie
        /// on one row.
        /// </summary>
        private void PopulateMilestonesWindowSegment(MilestonesWindowSegment segment,
            String title, Color color, double xLowerValue, double xUpperValue,
            double xLower95LValue, double xLower95UValue, double xUpper95LValue, double xUpper95UValue,
            int days, double yValue, double xMinValue, double yMinValue, double xStartPixel, double yStartPixel, double xUnitPixel, double yUnitPixel)
        {
            double xPixel;
            double yPixel;
            segment.Title = title;
            segment.MilestonesColor = color;
            // Heights scale with yUnitPixel, so bar and mark sizes follow the canvas height: at
            // 3.2 pixels per unit the bar is 32 pixels tall and the band marks 12.8.
            segment.Line95Height = 4.0d * yUnitPixel;
            segment.RectangleHeight = 10.0d * yUnitPixel;
            // With xStartPixel 10, xMinValue 0 and xUnitPixel 1, a lower value of 115 lands at x
            // 125.
            xPixel = xStartPixel + (xLowerValue - xMinValue) * xUnitPixel;
            yPixel = yStartPixel - (yValue - yMinValue) * yUnitPixel;
            segment.StartPoint = new Point(xPixel, yPixel);
            xPixel = xStartPixel + (xUpperValue - xMinValue) * xUnitPixel;
            segment.EndPoint = new Point(xPixel, yPixel);
            xPixel = xStartPixel + (xLower95LValue - xMinValue) * xUnitPixel;
            segment.Lower95StartPoint = new Point(xPixel, yPixel);
            xPixel = xStartPixel + (xLower95UValue - xMinValue) * xUnitPixel;
            segment.Lower95EndPoint = new Point(xPixel, yPixel);
            xPixel = xStartPixel + (xUpper95LValue - xMinValue) * xUnitPixel;
            segment.Upper95StartPoint = new Point(xPixel, yPixel);
            xPixel = xStartPixel + (xUpper95UValue - xMinValue) * xUnitPixel;
            segment.Upper95EndPoint = new Point(xPixel, yPixel);
            // Only a positive day count places the observed point: a missing date (-1), or a date
            // on or before the birth date, leaves it null, and the marker methods then draw
            // nothing for this row.
            if (days > 0)
            {
                xPixel = xStartPixel + (days - xMinValue) * xUnitPixel;
                segment.ObservedPoint = new Point(xPixel, yPixel);
            }
            else
            {
                segment.ObservedPoint = null;
            }
        }

        /// <summary>
        /// Centers one line of text across the full canvas width in a 20 pixel border offset 5
        /// pixels from the top, filling the band above the top axis; Sex equal to 1 picks the first
        /// prefix and any other value picks the second.
        /// </summary>
        private void CreateMilestonesWindowTitle(ChildModel child, double canvasWidth)
        {
            double titleHeight = 20.0d;
            TextBlock textBlock = new TextBlock();
            textBlock.Text = (child.Sex == 1 ? "男孩: " : "女孩: ") + child.NickName + "的成长里程碑";
            textBlock.Foreground = new SolidColorBrush(Colors.DarkGray);
            textBlock.HorizontalAlignment = HorizontalAlignment.Center;
            Border border = new Border(); border.Height = titleHeight; border.Child = textBlock;
            border.Width = canvasWidth; border.Margin = new Thickness(0.0d, 5.0d, 0.0d, 0.0d);
            MilestonesWindowCanvas.Children.Add(border);
        }

        /// <summary>
        /// Draws the same scale twice: the bottom axis at yStartPixel with tick labels and the axis
        /// title, and the top axis at yStartPixel - areaHeight with neither.
        /// </summary>
        private void CreateMilestonesWindowAxis(
            double xStartPixel, double yStartPixel, double areaWidth, double areaHeight, double xAxisHeight, double yAxisWidth,
            double xUnitPixel, double yUnitPixel, double xMinValue, double xMaxValue, double yMinValue, double yMaxValue)
        {
            // 下方X轴刻度和刻度文本
            double subScaleMM = 30.4375d;
            // The main step equals three sub steps (3 × 30.4375 = 91.3125), so every third tick is
            // long and, on the labeled axis, carries a label.
            double mainScaleMM = 91.3125d;
            double axisTitleFactorMM = 30.4375d;
            String axisTitle = "年龄(WHO月)";
            CreateMilestonesWindowXAxis(
                xStartPixel, yStartPixel, areaWidth, xMinValue, xMaxValue, mainScaleMM, subScaleMM, xUnitPixel, axisTitle, axisTitleFactorMM,
                false, false, true, true
                );

            // 上方X轴刻度和刻度文本
            CreateMilestonesWindowXAxis(
                xStartPixel, yStartPixel - areaHeight, areaWidth, xMinValue, xMaxValue, mainScaleMM, subScaleMM, xUnitPixel, axisTitle, axisTitleFactorMM,
                true, true, false, false
                );
        }

        /// <summary>
        /// Puts the axis line and all ticks into one StreamGeometry drawn by a single Path, and
        /// collects tick labels to add afterward so they paint above the line. Ticks start at the
        /// first sub-scale multiple at or above minValue and step by subScale up to maxValue
        /// inclusive.
        /// </summary>
        private void CreateMilestonesWindowXAxis(
            double xStartPixel,
            double yStartPixel,
            double axisLength,
            double minValue,
            double maxValue,
            double mainScale,
            double subScale,
            double unitPixel,
            String axisTitle,
            double axisTitleFactor,
            Boolean isTopPosition,
            Boolean showInnerScale,
            Boolean hasScaleText,
            Boolean hasAxisTitle
            )
        {
            double scaleOuterHeight = 8.0d; double scaleInnerHeight = 4.0d;

            List<Border> scaleTextChileds = new List<Border>();
            double scaleTextSpaceHeight = 18.0d; double scaleTextSpaceWidth = 20.0d;

            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
            {
                // The base line begins one pixel left of the plot origin and runs axisLength to
                // the right.
                Point startPoint = new Point(xStartPixel - 1.0d, yStartPixel);
                Point endPoint = new Point(xStartPixel + axisLength, yStartPixel);

                // Each stroke is its own unfilled, open figure, so the line and ticks never join
                // into a closed shape.
                streamGeometryContext.BeginFigure(startPoint, false, false);
                streamGeometryContext.LineTo(endPoint, true, false);

                // Tick values are stepped in decimal so repeated additions of the sub scale stay
                // exact and the remainder test against the main scale hits zero; with arbitrary
                // double values the sums could drift and long ticks and labels would be skipped.
                decimal minValueM = (decimal)minValue;
                decimal maxValueM = (decimal)maxValue;
                decimal mainScaleM = (decimal)mainScale;
                decimal subScaleM = (decimal)subScale;

                decimal axisValue = GetAxisStartValue(minValueM, subScaleM);
                while (axisValue <= maxValueM)
                {
                    startPoint.X = xStartPixel + ((double)axisValue - minValue) * unitPixel;
                    startPoint.Y = yStartPixel;
                    endPoint.X = startPoint.X;
                    // With both flags false (bottom axis) or both true (top axis), the tick runs
                    // downward, so bottom ticks hang below the plot and top ticks point into it;
                    // mixed flags draw it upward. Main-scale multiples get 8 pixel ticks, others
                    // 4.
                    if (!isTopPosition && !showInnerScale || isTopPosition && showInnerScale)
                    {
                        endPoint.Y = yStartPixel + ((axisValue % mainScaleM == 0) ? scaleOuterHeight : scaleInnerHeight);
                    }
                    else
                    {
                        endPoint.Y = yStartPixel - ((axisValue % mainScaleM == 0) ? scaleOuterHeight : scaleInnerHeight);
                    }

                    if (hasScaleText && axisValue % mainScaleM == 0)
                    {
                        TextBlock scaleTextChiled = new TextBlock();
                        // At axis value 91.3125 with factor 30.4375 the label reads 3. The label
                        // box is 20 wide, centered on the tick, and starts where the tick ends, so
                        // on the bottom axis it spans yStartPixel + 8 to + 26.
                        scaleTextChiled.Text = ((double)axisValue / axisTitleFactor).ToString("0");
                        scaleTextChiled.HorizontalAlignment = HorizontalAlignment.Center;
                        scaleTextChiled.VerticalAlignment = VerticalAlignment.Center;
                        Border scaleTextBorder = new Border();
                        scaleTextBorder.Width = scaleTextSpaceWidth; scaleTextBorder.Height = scaleTextSpaceHeight;
                        scaleTextBorder.Margin = new Thickness(startPoint.X - scaleTextSpaceWidth / 2.0d, endPoint.Y, 0.0d, 0.0d);
                        scaleTextBorder.Child = scaleTextChiled;
                        scaleTextChileds.Add(scaleTextBorder);
                    }

                    streamGeometryContext.BeginFigure(startPoint, false, false);
                    streamGeometryContext.LineTo(endPoint, true, false);

                    // The increment uses the same decimal conversion as subScaleM, so every tick
                    // value stays an exact multiple of it.
                    axisValue = axisValue + (decimal)subScale;
                }
            }
            // Freezing makes the finished geometry read-only, so WPF can render it without
            // tracking changes.
            streamGeometry.Freeze();
            Path xAxis = new Path();
            xAxis.Stroke = new SolidColorBrush(Colors.Black); xAxis.StrokeThickness = 1.0d;
            xAxis.Data = streamGeometry;
            // Aliased edges keep one pixel lines crisp instead of blurred across two pixel rows;
            // every shape in the chart uses this mode.
            RenderOptions.SetEdgeMode(xAxis, EdgeMode.Aliased);
            MilestonesWindowCanvas.Children.Add(xAxis);

            foreach (Border scaleTextChild in scaleTextChileds)
            {
                MilestonesWindowCanvas.Children.Add(scaleTextChild);
            }

            if (hasAxisTitle)
            {
                TextBlock scaleTextChiled = new TextBlock();
                scaleTextChiled.Text = axisTitle;
                scaleTextChiled.HorizontalAlignment = HorizontalAlignment.Center;
                Border scaleTextBorder = new Border(); scaleTextBorder.Width = axisLength;
                scaleTextBorder.Child = scaleTextChiled;
                // The title sits 28 pixels below the axis, just under tick labels that end at +26,
                // inside the 55 pixel band below the plot.
                scaleTextBorder.Margin = new Thickness(xStartPixel, yStartPixel + 28.0d, 0.0d, 0.0d);
                MilestonesWindowCanvas.Children.Add(scaleTextBorder);
            }
        }

        /// <summary>
        /// Rounds minValue up to the next multiple of subScale, or keeps it when it already is one:
        /// min 10 with step 30.4375 gives remainder 10 and start 30.4375, while min 0 gives 0.
        /// </summary>
        private decimal GetAxisStartValue(decimal minValueM, decimal subScaleM)
        {
            decimal remainM = minValueM % subScaleM;
            decimal axisStartValueM = minValueM - remainM + subScaleM;
            if (remainM == 0)
            {
                axisStartValueM = minValueM;
            }
            return axisStartValueM;
        }

        /// <summary>
        /// Adds one row: the filled bar first, then the lower and upper band marks, then the title,
        /// so later items paint over the bar where they overlap.
        /// </summary>
        private void CreateMilestones(MilestonesWindowSegment segment)
        {
            Path milestones = CreateMilestonesGeometry(segment.StartPoint, segment.EndPoint, segment.MilestonesColor, segment.RectangleHeight);
            MilestonesWindowCanvas.Children.Add(milestones);

            milestones = CreateMilestones95Geometry(segment.Lower95StartPoint, segment.Lower95EndPoint, segment.Line95Height);
            MilestonesWindowCanvas.Children.Add(milestones);

            milestones = CreateMilestones95Geometry(segment.Upper95StartPoint, segment.Upper95EndPoint, segment.Line95Height);
            MilestonesWindowCanvas.Children.Add(milestones);

            AddMilestonesTitle(segment);
        }

        /// <summary>
        /// Builds an I-shaped mark: a vertical stroke of lineHeight at each end, joined by a
        /// horizontal stroke at the row's y; e.g. lineHeight 12.8 makes the end strokes reach 6.4
        /// above and below the row.
        /// </summary>
        private Path CreateMilestones95Geometry(Point startPoint, Point endPoint, double lineHeight)
        {
            Path milestone95 = null;
            GeometryGroup milestoneGeometry = new GeometryGroup();

            LineGeometry landmark; double x, y;
            double halfHeight = lineHeight / 2.0d;

            landmark = new LineGeometry();
            x = startPoint.X; y = startPoint.Y - halfHeight;
            landmark.StartPoint = new Point(x, y);
            y = startPoint.Y + halfHeight;
            landmark.EndPoint = new Point(x, y);
            milestoneGeometry.Children.Add(landmark);

            landmark = new LineGeometry();
            x = startPoint.X; y = startPoint.Y;
            landmark.StartPoint = new Point(x, y);
            x = endPoint.X;
            landmark.EndPoint = new Point(x, y);
            milestoneGeometry.Children.Add(landmark);

            landmark = new LineGeometry();
            x = endPoint.X; y = endPoint.Y - halfHeight;
            landmark.StartPoint = new Point(x, y);
            y = endPoint.Y + halfHeight;
            landmark.EndPoint = new Point(x, y);
            milestoneGeometry.Children.Add(landmark);

            milestone95 = new Path();
            milestone95.Stroke = new SolidColorBrush(Colors.Black);
            milestone95.StrokeThickness = 1.0d;
            milestone95.Data = milestoneGeometry;
            RenderOptions.SetEdgeMode(milestone95, EdgeMode.Aliased);

            return milestone95;
        }

        /// <summary>
        /// The rectangle spans the bar's x range and the given height centered on the row's y; a
        /// Rect built from two corner points contains both, so the order of the corners does not
        /// matter.
        /// </summary>
        private Path CreateMilestonesGeometry(Point startPoint, Point endPoint, Color color, double height)
        {
            Path milestone = null;
            RectangleGeometry milestoneGeometry = new RectangleGeometry();

            double x, y;
            double halfHeight = height / 2.0d;

            x = startPoint.X; y = startPoint.Y - halfHeight;
            Point rectStartPoint = new Point(x, y);
            x = endPoint.X; y = endPoint.Y + halfHeight;
            Point rectEndPoint = new Point(x, y);

            milestoneGeometry.Rect = new Rect(rectStartPoint, rectEndPoint);

            milestone = new Path();
            milestone.Stroke = new SolidColorBrush(Colors.LightGray);
            milestone.StrokeThickness = 1.0d;
            milestone.Fill = new SolidColorBrush(color);
            milestone.Data = milestoneGeometry;
            RenderOptions.SetEdgeMode(milestone, EdgeMode.Aliased);

            return milestone;
        }

        /// <summary>
        /// Centers a 100 pixel wide label on the bar's midpoint, e.g. a bar from 125 to 289 gives a
        /// left margin of 157, and places its top 10 pixels above the row's center line.
        /// </summary>
        private void AddMilestonesTitle(MilestonesWindowSegment segment)
        {
            double titleWidth = 100.0d; double x, y;

            TextBlock textBlock = new TextBlock();
            textBlock.Text = segment.Title;
            textBlock.HorizontalAlignment = HorizontalAlignment.Center;
            Border border = new Border(); border.Width = titleWidth; border.Child = textBlock;
            x = segment.StartPoint.X + (segment.EndPoint.X - segment.StartPoint.X) / 2.0d - titleWidth / 2.0d; y = segment.StartPoint.Y - 10.0d;
            border.Margin = new Thickness(x, y, 0.0d, 0.0d);
            MilestonesWindowCanvas.Children.Add(border);
        }

        /// <summary>
        /// Adds the observed marker for one row: an orange block at the observed x, then dashed
        /// gray guides; both helpers return null when the row has no observed point, which is why
        /// each result is checked.
        /// </summary>
        private void CreateMilestonesObserved(MilestonesWindowSegment segment, double yStartPixel, double areaHeight)
        {
            Path path = null;
            path = CreateMilestonesObservedRect(segment.ObservedPoint, Colors.Orange, yStartPixel, areaHeight, segment.RectangleHeight);
            if (path != null)
            {
                MilestonesWindowCanvas.Children.Add(path);
            }
            path = CreateMilestonesObservedMarkedLine(segment.ObservedPoint, Colors.Gray, yStartPixel, areaHeight, segment.RectangleHeight);
            if (path != null)
            {
                MilestonesWindowCanvas.Children.Add(path);
            }
        }

        /// <summary>
        /// The block is 6 pixels wide, centered on the observed x, and as tall as the bar, e.g. x
        /// 200 gives a rectangle from 197 to 203.
        /// </summary>
        private Path CreateMilestonesObservedRect(Point? observedPoint, Color color, double yStartPixel, double areaHeight, double height)
        {
            Path path = null;

            if (observedPoint == null)
            {
                return path;
            }

            RectangleGeometry milestonesObservedGeometry = new RectangleGeometry();

            double x, y;
            double halfHeight = height / 2.0d;

            Point observedPointValue = (Point)observedPoint;

            x = observedPointValue.X - 3.0d; y = observedPointValue.Y - halfHeight;
            Point rectStartPoint = new Point(x, y);
            x = observedPointValue.X + 3.0d; y = observedPointValue.Y + halfHeight;
            Point rectEndPoint = new Point(x, y);

            milestonesObservedGeometry.Rect = new Rect(rectStartPoint, rectEndPoint);

            path = new Path();
            path.Stroke = new SolidColorBrush(Colors.LightGray);
            path.StrokeThickness = 1.0d;
            path.Fill = new SolidColorBrush(color);
            path.Data = milestonesObservedGeometry;
            RenderOptions.SetEdgeMode(path, EdgeMode.Aliased);

            return path;
        }

        /// <summary>
        /// Draws two dashed vertical guides at the observed x: one from the bar's top edge up to
        /// the top axis, and one from the bottom axis up to the bar's bottom edge, leaving the bar
        /// itself uncovered.
        /// </summary>
        private Path CreateMilestonesObservedMarkedLine(Point? observedPoint, Color color, double yStartPixel, double areaHeight, double height)
        {
            Path path = null;

            if (observedPoint == null)
            {
                return path;
            }

            GeometryGroup milestonesObservedMarkedLineGeometry = new GeometryGroup();

            Point observedPointValue = (Point)observedPoint;

            double curveHeight = height / 2.0d;

            LineGeometry firstLine = new LineGeometry();
            firstLine.StartPoint = new Point(observedPointValue.X, observedPointValue.Y - curveHeight);
            firstLine.EndPoint = new Point(observedPointValue.X, yStartPixel - areaHeight);

            LineGeometry secondLine = new LineGeometry();
            secondLine.StartPoint = new Point(observedPointValue.X, yStartPixel);
            secondLine.EndPoint = new Point(observedPointValue.X, observedPointValue.Y + curveHeight);

            milestonesObservedMarkedLineGeometry.Children.Add(firstLine);
            milestonesObservedMarkedLineGeometry.Children.Add(secondLine);

            path = new Path();
            path.Stroke = new SolidColorBrush(color);
            path.StrokeThickness = 1.0d;
            // Dash lengths are multiples of the stroke thickness, here 5 pixels drawn and 3 left
            // empty.
            path.StrokeDashArray = new DoubleCollection(new double[] { 5.0d, 3.0d });
            path.Data = milestonesObservedMarkedLineGeometry;
            RenderOptions.SetEdgeMode(path, EdgeMode.Aliased);

            return path;
        }

        /// <summary>
        /// Returns whole days from birth to the observed date as given by TimeSpan.Days; a null
        /// date or DateTime.MinValue yields -1 as the no-date value.
        /// </summary>
        private int GetDays(DateTime birthDate, DateTime? observedDate)
        {
            if (observedDate == null || ((DateTime)observedDate) == DateTime.MinValue)
            {
                return -1;
            }
            return (((DateTime)observedDate) - birthDate).Days;
        }

        /// <summary>
        /// Any failed config check shows the lock image, dims the canvas to 30% opacity and centers
        /// the image; otherwise the image is collapsed and full opacity restored. The check matches
        /// the one that gates the observed markers in CreateMilestonesWindow, so the two should
        /// change together.
        /// </summary>
        private void MilestonesWindowPlotterUI_Loaded(object sender, RoutedEventArgs e)
        {
            ConfigModel config = GetConfig();
            if (config == null || !config.KeyPass || !config.ActivationPass || String.IsNullOrEmpty(config.PublishVersion))
            {
                LockImage.Visibility = System.Windows.Visibility.Visible;
                MilestonesWindowCanvas.Opacity = 0.3d;
                LockImage.Margin = new Thickness(this.ActualWidth / 2.0d - LockImage.ActualWidth / 2.0d, this.ActualHeight / 2.0d - LockImage.ActualHeight / 2.0d, 0.0d, 0.0d);
            }
            else
            {
                LockImage.Visibility = System.Windows.Visibility.Collapsed;
                MilestonesWindowCanvas.Opacity = 1.0d;
            }
        }

        /// <summary>
        /// A MilestonesWindowForm host supplies a config. Any other host, or no window at all,
        /// yields the config handed in through Config (the printed chart), else null.
        /// </summary>
        private ConfigModel GetConfig()
        {
            Window window = Window.GetWindow(this);
            if (window is MilestonesWindowForm)
            {
                return ((MilestonesWindowForm)window).GetConfig();
            }
            return _config;
        }
    }
}
