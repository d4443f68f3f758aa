/*
 * Builds a WPF Canvas that draws a growth chart from a GrowthCurveModel: reference curves with
 * their labels, four framing axes, an optional middle line, and the model's growth data points.
 * CreateGrowthCurves first checks the model. It then fixes a pixel layout from the axis ranges
 * WhoHelper returns and converts every raw value once into inner-canvas pixels through
 * GetGrowthCurveConvertModel. The converted lists then go to the drawing helpers. Axes, the
 * caption and the middle line go on the outer canvas; curves, labels and data go on a clipped
 * inner canvas added last, so it draws above the axes. MeasuredCanvas optionally runs layout
 * before each of the three returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Cyriza.WinApp.GrowthCurve;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls;
using System.Text;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Holds no state: every method works only on its arguments, so one instance can build any
    /// number of charts. Children are placed by their Margin on a Canvas, where an element with no
    /// Canvas.Left or Canvas.Top set sits at zero, so the margin alone sets its position.
    /// </summary>
    public class CreateCurveHelper
    {
        public CreateCurveHelper()
        { }

        /// <summary>
        /// Returns a canvas of exactly width by height. A null or non-Valid model, or missing
        /// reference or growth data, yields only the centred no-data text; otherwise the full chart
        /// is built.
        /// </summary>
        public Canvas CreateGrowthCurves(double width, double height, GrowthCurveModel model, ConfigModel config, bool shouldMeasured)
        {
            double canvasHeight = height;
            double canvasWidth = width;

            Canvas curveCanvas = new Canvas();
            curveCanvas.Width = width;
            curveCanvas.Height = height;
            if (model == null || model.State != ModelState.Valid)
            {
                CreateNoDataTitle(canvasWidth, canvasHeight, curveCanvas);
                MeasuredCanvas(canvasWidth, canvasHeight, shouldMeasured, curveCanvas);
                return curveCanvas;
            }

            // && binds tighter than ||, so this reads: the zscore method with no ThreeSD segments,
            // or the Pencentile method with no Ninetyseventh segments, or no growth data at all.
            // Other reference lists are not checked here; CreateSingleBaseCurveTitle skips the
            // empty ones. Empty growth data alone also shows the no-data text.
            if (model.CurveMethod == CalculateMethod.zscore && model.ThreeSD.Count == 0 || model.CurveMethod == CalculateMethod.Pencentile && model.Ninetyseventh.Count == 0 || model.GrowthData.Count == 0)
            {
                CreateNoDataTitle(canvasWidth, canvasHeight, curveCanvas);
                MeasuredCanvas(canvasWidth, canvasHeight, shouldMeasured, curveCanvas);
                return curveCanvas;
            }

            // Fixed margins in pixels: 55 below the plot for the bottom axis labels and title, 25
            // above it, 50 to the left for the Y axis labels, and 20 right of the plot. A 50-pixel
            // strip inside the plot's right edge is never reached by curves and holds the
            // reference-curve labels.
            double titleHeight = 55;
            double yAxisWidth = 50;
            double yLabelWidth = 25;
            double yEdgeWidth = 20;
            double xLabelWidth = 50; 
            double xMinValue = WhoHelper.GetXAxisMinValue(model.CurveType, model.Child.Sex, model.CurveMethod, model.CurvePeriod); //X轴最小值
            double xMaxValue = WhoHelper.GetXAxisMaxValue(model.CurveType, model.Child.Sex, model.CurveMethod, model.CurvePeriod); //X轴最大值
            double yMinValue = WhoHelper.GetYAxisMinValue(model.CurveType, model.Child.Sex, model.CurveMethod, model.CurvePeriod); //Y轴最小值
            double yMaxValue = WhoHelper.GetYAxisMaxValue(model.CurveType, model.Child.Sex, model.CurveMethod, model.CurvePeriod); //Y轴最大值
            // For an 800 by 600 canvas: areaWidth = 800 − 70 = 730, areaHeight = 600 − 80 = 520,
            // curveAreaWidth = 680 and curveAreaBottom = 545. The value range is squeezed into 680
            // pixels while the axes span the full 730.
            double areaWidth = canvasWidth - (yAxisWidth + yEdgeWidth); //绘图区域宽度
            double areaHeight = canvasHeight - (titleHeight + yLabelWidth); //绘图区域高度
            double curveAreaWidth = areaWidth - xLabelWidth; //曲线区域宽度
            double curveAreaHeight = areaHeight; //曲线区域高度
            double curveAreaLeft = yAxisWidth; //曲线区域距离Canvas左侧宽度
            double curveAreaBottom = canvasHeight - titleHeight; //曲线区域距离Canvas底部高度 
            // With an x range of 0 to 100 and the sizes above, xUnitPixel = 680 / 100 = 6.8; with
            // a y range of 2 to 28, yUnitPixel = 520 / 26 = 20. The same factors scale curves,
            // ticks and the middle line, so all of them stay aligned.
            double xUnitPixel = curveAreaWidth / (xMaxValue - xMinValue); // X轴相邻单位坐标之间像素点数
            double yUnitPixel = curveAreaHeight / (yMaxValue - yMinValue); // Y轴相邻单位坐标之间像素点数
            // The inner canvas's top-left is (50, 25) on the outer canvas, and its bottom is 25 +
            // 520 = 545, matching curveAreaBottom. Its origin (0, areaHeight) therefore coincides
            // with the axes' corner. ClipToBounds hides any converted point that falls outside the
            // plot.
            Canvas curveArea = new Canvas();
            curveArea.Width = areaWidth;
            curveArea.Height = areaHeight;
            curveArea.Margin = new Thickness(curveAreaLeft, yLabelWidth, 0, 0);
            curveArea.ClipToBounds = true;

            double xStartPixel = 0; // X轴从0点开始绘制
            double yStartPixel = curveAreaHeight; // Y轴从height点开始绘制

            // All later curve and label drawing uses only these converted lists, so the
            // raw-to-pixel mapping lives in one place.
            GrowthCurveConvertModel convertModel = GetGrowthCurveConvertModel(model, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);

            CreateGrowthCurveTitle(width, curveCanvas);

            // Axes use outer-canvas coordinates and start from the corner (curveAreaLeft,
            // curveAreaBottom), so they frame the inner canvas.
            CreateGrowthCurveAxis(model.CurveType, curveAreaLeft, curveAreaBottom, areaWidth, areaHeight, titleHeight, yAxisWidth, xUnitPixel, yUnitPixel, xMinValue, xMaxValue, yMinValue, yMaxValue, curveCanvas);

            if (model.CurveType == CalculateType.HFA || model.CurveType == CalculateType.BMI) //如果点值是身长或者BMI，则曲线上需要显示身长和身高标识线
            {
                CreateMiddleLine(curveAreaLeft, curveAreaBottom, curveAreaWidth, curveAreaHeight, xMinValue, xMaxValue, xUnitPixel, curveCanvas);
            }

            // Only the lists for the chosen method were converted, so the other method's lists
            // stay empty. Colours pair symmetric curves: black outermost, then red, then
            // goldenrod, with green for the centre curve.
            if (model.CurveMethod == CalculateMethod.zscore)
            {
                CreateBaseCurve(convertModel.ThreeSD, Colors.Black, curveArea);
                CreateBaseCurve(convertModel.TwoSD, Colors.Red, curveArea);
                CreateBaseCurve(convertModel.OneSD, Colors.Goldenrod, curveArea);
                CreateBaseCurve(convertModel.Median, Colors.Green, curveArea);
                CreateBaseCurve(convertModel.OneSDneg, Colors.Goldenrod, curveArea);
                CreateBaseCurve(convertModel.TwoSDneg, Colors.Red, curveArea);
                CreateBaseCurve(convertModel.ThreeSDneg, Colors.Black, curveArea);
            }
            else if (model.CurveMethod == CalculateMethod.Pencentile)
            {
                CreateBaseCurve(convertModel.Ninetyseventh, Colors.Red, curveArea);
                CreateBaseCurve(convertModel.Eightyfiveth, Colors.Goldenrod, curveArea);
                CreateBaseCurve(convertModel.Fiftyth, Colors.Green, curveArea);
                CreateBaseCurve(convertModel.Fifteenth, Colors.Goldenrod, curveArea);
                CreateBaseCurve(convertModel.Third, Colors.Red, curveArea);
            }

            // Labels are added after the curves so they draw on top of them.
            CreateBaseCurveTitles(model.CurveMethod, convertModel, curveArea);

            // Growth points, their line and the top-left caption are drawn only when config is
            // present, KeyPass and ActivationPass are both true, and PublishVersion is non-empty.
            // Otherwise the chart shows reference curves alone.
            if (config != null && config.KeyPass && config.ActivationPass && !string.IsNullOrEmpty(config.PublishVersion))
            {
                CreateGrowthCurve(convertModel.GrowthData, xStartPixel, yStartPixel, areaWidth, areaHeight, xLabelWidth, model.ShowMarkedline, curveArea);

                CreateGrowthCurveCurrentNodeTitle(xStartPixel, yStartPixel, areaHeight, model, curveArea);
            }

            // Added last, so the inner canvas and everything in it draws above the axes, caption
            // and middle line.
            curveCanvas.Children.Add(curveArea);

            MeasuredCanvas(canvasWidth, canvasHeight, shouldMeasured, curveCanvas);

            return curveCanvas;
        }

        /// <summary>
        /// Runs a full measure and arrange pass at the given size from the origin, so the canvas
        /// and its children get real sizes and positions even when no window hosts them. With
        /// shouldMeasure false, the canvas is returned untouched and is left to normal WPF layout.
        /// </summary>
        private void MeasuredCanvas(double width, double height, bool shouldMeasure, Canvas curveCanvas)
        {
            if (shouldMeasure)
            {
                Size finalSize = new Size(width, height);
                curveCanvas.Measure(finalSize);
                curveCanvas.Arrange(new Rect(default(Point), finalSize));
                curveCanvas.UpdateLayout();
            }
        }

        /// <summary>
        /// Fills only the reference lists for model.CurveMethod, plus the growth data for either
        /// method. Each conversion maps a raw point to x = xStartPixel + (X − xMinValue) ×
        /// xUnitPixel and y = yStartPixel − (Y − yMinValue) × yUnitPixel. The subtraction turns
        /// upward values into WPF's downward y.
        /// </summary>
        private GrowthCurveConvertModel GetGrowthCurveConvertModel(GrowthCurveModel model, double xMinValue, double xMaxValue, double yMinValue, double xUnitPixel, double yUnitPixel, double xStartPixel, double yStartPixel)
        {
            GrowthCurveConvertModel convertModel = new GrowthCurveConvertModel();

            if (model.CurveMethod == CalculateMethod.zscore)
            {
                ConvertBaseCurveSegment(model.ThreeSD, convertModel.ThreeSD, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);
                ConvertBaseCurveSegment(model.TwoSD, convertModel.TwoSD, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);
                ConvertBaseCurveSegment(model.OneSD, convertModel.OneSD, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);
                ConvertBaseCurveSegment(model.Median, convertModel.Median, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);
                ConvertBaseCurveSegment(model.OneSDneg, convertModel.OneSDneg, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);
                ConvertBaseCurveSegment(model.TwoSDneg, convertModel.TwoSDneg, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);
                ConvertBaseCurveSegment(model.ThreeSDneg, convertModel.ThreeSDneg, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);
            }
            else if (model.CurveMethod == CalculateMethod.Pencentile)
            {
                ConvertBaseCurveSegment(model.Ninetyseventh, convertModel.Ninetyseventh, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);
                ConvertBaseCurveSegment(model.Eightyfiveth, convertModel.Eightyfiveth, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);
                ConvertBaseCurveSegment(model.Fiftyth, convertModel.Fiftyth, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);
                ConvertBaseCurveSegment(model.Fifteenth, convertModel.Fifteenth, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);
                ConvertBaseCurveSegment(model.Third, convertModel.Third, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);
            }
            ConvertGrowthCurveSegment(model.GrowthData, convertModel.GrowthData, xMinValue, xMaxValue, yMinValue, xUnitPixel, yUnitPixel, xStartPixel, yStartPixel);

            return convertModel;
        }

        /// <summary>
        /// Copies the segments of one reference curve, keeping only points whose x lies within the
        /// integer bounds returned by GrowthCurveHelper.GetRoundValue, while positions use the
        /// unrounded xMinValue. Segments left with no points are dropped.
        /// </summary>
        private void ConvertBaseCurveSegment(List<BaseCurveRawSegment> rawList, List<BaseCurveSegment> convertedList, double xMinValue, double xMaxValue, double yMinValue, double xUnitPixel, double yUnitPixel, double xStartPixel, double yStartPixel)
        {
            // False means the run begun at the last raw start point has not yet produced a visible
            // point; the first visible point after that marks its converted segment as a start.
            // Example with xMin 10: raw A (a start, x 0 to 5) is dropped, and raw B (no start, x 5
            // to 20) becomes a start segment beginning at x = 10.
            bool isFirstSegmentHasStart = false;
            int xMin = GrowthCurveHelper.GetRoundValue(xMinValue);
            int xMax = GrowthCurveHelper.GetRoundValue(xMaxValue);
            foreach (BaseCurveRawSegment rawSegment in rawList)
            {
                BaseCurveSegment segment = new BaseCurveSegment();
                segment.Type = rawSegment.Type;
                segment.HasStartPoint = rawSegment.HasStartPoint;
                if (rawSegment.HasStartPoint) //只有断点才重设判断条件
                    isFirstSegmentHasStart = false;

                foreach (Point point in rawSegment.Points)
                {
                    // The bounds are inclusive, so a point exactly at xMin or xMax is kept.
                    if (point.X >= xMin && point.X <= xMax)
                    {
                        Point newPoint = new Point();
                        // Worked example with the sizes above (yMinValue 2): raw (50, 12) becomes
                        // (0 + 50 × 6.8, 520 − 10 × 20) = (340, 320).
                        newPoint.X = xStartPixel + (point.X - xMinValue) * xUnitPixel;
                        newPoint.Y = yStartPixel - (point.Y - yMinValue) * yUnitPixel;
                        segment.Points.Add(newPoint);
                        if (!isFirstSegmentHasStart)
                        {
                            segment.HasStartPoint = true;
                            isFirstSegmentHasStart = true;
                        }
                    }
                }
                if (segment.Points.Count > 0)
                    convertedList.Add(segment);
            }
        }

        /// <summary>
        /// Unlike the reference curves, growth points are not filtered by range; points outside the
        /// plot are hidden by the inner canvas's clipping. IsCurrentNode and Zscore are carried
        /// over unchanged.
        /// </summary>
        private void ConvertGrowthCurveSegment(List<GrowthCurveRawSegment> rawList, List<GrowthCurveSegment> convertedList, double xMinValue, double xMaxValue, double yMinValue, double xUnitPixel, double yUnitPixel, double xStartPixel, double yStartPixel)
        {
            foreach (GrowthCurveRawSegment rawSegment in rawList)
            {
                GrowthCurveSegment segment = new GrowthCurveSegment();
                segment.Type = rawSegment.Type;
                foreach (GrowthCurveSegmentPoint point in rawSegment.Points)
                {
                    GrowthCurveSegmentPoint newPoint = new GrowthCurveSegmentPoint();
                    newPoint.X = xStartPixel + (point.X - xMinValue) * xUnitPixel;
                    newPoint.Y = yStartPixel - (point.Y - yMinValue) * yUnitPixel;
                    newPoint.IsCurrentNode = point.IsCurrentNode;
                    newPoint.Zscore = point.Zscore;
                    segment.Points.Add(newPoint);
                }
                if (segment.Points.Count > 0)
                    convertedList.Add(segment);
            }
        }

        /// <summary>
        /// Puts the fixed caption text in a 20-pixel-high border that spans the whole canvas width,
        /// 5 pixels from the top, with the text centred horizontally.
        /// </summary>
        private void CreateGrowthCurveTitle(double canvasWidth, Canvas curveCanvas)
        {
            double titleHeight = 20;
            TextBlock titleTextBlock = new TextBlock();
            titleTextBlock.FontFamily = new FontFamily("Microsoft YaHei");
            titleTextBlock.Text = "世界卫生组织儿童成长标准2006版";
            titleTextBlock.Foreground = new SolidColorBrush(Colors.DarkGray);
            titleTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            Border titleBorder = new Border();
            titleBorder.Height = titleHeight;
            titleBorder.Child = titleTextBlock;
            titleBorder.Width = canvasWidth;
            titleBorder.Margin = new Thickness(0, 5, 0, 0);
            curveCanvas.Children.Add(titleBorder);
        }

        /// <summary>
        /// Each reference curve becomes one BaseCurve element stroked 2 pixels wide. The converted
        /// segments, with their HasStartPoint flags, are handed to it as they are.
        /// </summary>
        private void CreateBaseCurve(List<BaseCurveSegment> segments, Color color, Canvas curveCanvas)
        {
            BaseCurve curve = new BaseCurve();
            curve.Stroke = new SolidColorBrush(color);
            curve.StrokeThickness = 2;
            curve.CurveSegment = segments;
            curveCanvas.Children.Add(curve);
        }

        /// <summary>
        /// Label text colours repeat the curve colours chosen in CreateGrowthCurves, so each label
        /// matches its line.
        /// </summary>
        private void CreateBaseCurveTitles(CalculateMethod curveMethod, GrowthCurveConvertModel convertedModel, Canvas curveCanvas)
        {
            if (curveMethod == CalculateMethod.zscore)
            {
                CreateSingleBaseCurveTitle(convertedModel.ThreeSD, Colors.Black, "+3SD", curveCanvas);
                CreateSingleBaseCurveTitle(convertedModel.TwoSD, Colors.Red, "+2SD", curveCanvas);
                CreateSingleBaseCurveTitle(convertedModel.OneSD, Colors.Goldenrod, "+1SD", curveCanvas);
                CreateSingleBaseCurveTitle(convertedModel.Median, Colors.Green, "Median", curveCanvas);
                CreateSingleBaseCurveTitle(convertedModel.OneSDneg, Colors.Goldenrod, "-1SD", curveCanvas);
                CreateSingleBaseCurveTitle(convertedModel.TwoSDneg, Colors.Red, "-2SD", curveCanvas);
                CreateSingleBaseCurveTitle(convertedModel.ThreeSDneg, Colors.Black, "-3SD", curveCanvas);
            }
            else if (curveMethod == CalculateMethod.Pencentile)
            {
                CreateSingleBaseCurveTitle(convertedModel.Ninetyseventh, Colors.Red, "97th", curveCanvas);
                CreateSingleBaseCurveTitle(convertedModel.Eightyfiveth, Colors.Goldenrod, "85th", curveCanvas);
                CreateSingleBaseCurveTitle(convertedModel.Fiftyth, Colors.Green, "50th", curveCanvas);
                CreateSingleBaseCurveTitle(convertedModel.Fifteenth, Colors.Goldenrod, "15th", curveCanvas);
                CreateSingleBaseCurveTitle(convertedModel.Third, Colors.Red, "3rd", curveCanvas);
            }
        }

        /// <summary>
        /// Anchors the label to the last point of the last segment. The 50-by-20 box starts 3
        /// pixels right of that point and is shifted up 10, so the text is centred on it. For
        /// example, an end point at (680, 300) gives a margin of (683, 290), inside the 50-pixel
        /// label strip.
        /// </summary>
        private void CreateSingleBaseCurveTitle(List<BaseCurveSegment> segments, Color color, string title, Canvas curveCanvas)
        {
            // An empty list occurs when a curve has no point inside the x range; such a curve gets
            // no label.
            if (segments.Count == 0)
                return;

            BaseCurveSegment lastSegment = segments[segments.Count - 1];
            if (lastSegment.Points.Count == 0)
                return;

            Point lastPoint = lastSegment.Points[lastSegment.Points.Count - 1];

            double titleWidth = 50;
            double titleHeight = 20;

            TextBlock titleTextBlock = new TextBlock();
            titleTextBlock.FontFamily = new FontFamily("Microsoft YaHei");
            titleTextBlock.Text = title;
            titleTextBlock.Foreground = new SolidColorBrush(color);
            
            Border titleBorder = new Border();
            titleBorder.Width = titleWidth;
            titleBorder.Height = titleHeight;
            titleBorder.Child = titleTextBlock;
            titleBorder.Margin = new Thickness(lastPoint.X + 3, lastPoint.Y - titleHeight / 2, 0, 0);
            curveCanvas.Children.Add(titleBorder);
        }

        /// <summary>
        /// Every point gets a dot and, when showMarkedline is set, dashed guide lines. All points
        /// of all segments are then joined into one polyline in list order, so segment boundaries
        /// do not break the line.
        /// </summary>
        private void CreateGrowthCurve(List<GrowthCurveSegment> segments, double xStartPixel, double yStartPixel, double areaWidth, double areaHeight, double labelWidth, bool showMarkedline, Canvas curveCanvas)
        {
            Path curveItem;
            List<Point> linePoints = new List<Point>();      
            foreach (GrowthCurveSegment segment in segments)
            {
                foreach (GrowthCurveSegmentPoint segmentPoint in segment.Points)
                {
                    Point point = new Point(segmentPoint.X, segmentPoint.Y);
                    curveItem = CreateGrowthCurvePoint(point, segmentPoint.IsCurrentNode, showMarkedline);
                    if (curveItem != null)
                        curveCanvas.Children.Add(curveItem);
                    curveItem = CreateGrowthCurvePointMarkedLine(point, segmentPoint.IsCurrentNode, xStartPixel, yStartPixel, areaWidth, areaHeight, showMarkedline);
                    if (curveItem != null)
                        curveCanvas.Children.Add(curveItem);
                    linePoints.Add(point);
                }
            }

            // A single point gets only its dot, since a line needs at least two points.
            if (linePoints.Count > 1)
            {
                curveItem = CreateGrowthCurveLine(linePoints);
                if (curveItem != null)
                {
                    // The line sits in its own clipped canvas that ends 2 pixels past the
                    // curve-area width (e.g. 730 − 50 + 2 = 682), so it cannot run into the label
                    // strip. Dots and guide lines are clipped only by the inner canvas.
                    Canvas canvas = new Canvas();
                    canvas.Width = areaWidth - labelWidth + 2;
                    canvas.Height = areaHeight;
                    canvas.ClipToBounds = true;
                    canvas.Children.Add(curveItem);
                    curveCanvas.Children.Add(canvas);
                }
            }
        }

        /// <summary>
        /// EllipseGeometry takes radii, so the dot is 4 pixels across and filled, or 8 pixels
        /// across and hollow when showMarkedline is set, before the 1-pixel stroke.
        /// </summary>
        private Path CreateGrowthCurvePoint(Point point, bool isCurrentNode, bool showMarkedline)
        {
            Path curveItem = null;

            double pointWidth = 2;
            double pointHeight = 2;

            if (showMarkedline)
            {
                pointWidth = 4;
                pointHeight = 4;
            }

            Color color = Colors.Blue;
            EllipseGeometry ellipseGeometry = new EllipseGeometry(point, pointWidth, pointHeight);
            curveItem = new Path();
            curveItem.Stroke = new SolidColorBrush(color);
            curveItem.StrokeThickness = 1;
            if (!showMarkedline)
            {
                curveItem.Fill = new SolidColorBrush(color);
            }
            curveItem.Data = ellipseGeometry;

            return curveItem;
        }

        /// <summary>
        /// Returns null when guide lines are off or the point lies more than 2 pixels beyond either
        /// horizontal end of the area. Otherwise one path holds a horizontal line across the whole
        /// area width at the point's y and a vertical line over the whole area height at its x.
        /// </summary>
        private Path CreateGrowthCurvePointMarkedLine(Point point, bool isCurrentNode, double xStartPixel, double yStartPixel, double areaWidth, double areaHeight, bool showMarkedline)
        {
            Path curveItem = null;

            if (!showMarkedline || point.X < xStartPixel - 2 || point.X > xStartPixel + areaWidth + 2)
                return curveItem;

            GeometryGroup geometryGroup = new GeometryGroup();

            LineGeometry yLine = new LineGeometry();
            yLine.StartPoint = new Point(xStartPixel, point.Y);
            yLine.EndPoint = new Point(xStartPixel + areaWidth, point.Y);

            LineGeometry xLine = new LineGeometry();
            xLine.StartPoint = new Point(point.X, yStartPixel);
            xLine.EndPoint = new Point(point.X, yStartPixel - areaHeight);

            geometryGroup.Children.Add(yLine);
            geometryGroup.Children.Add(xLine);
            curveItem = new Path();
            // The current node's guide lines are IndianRed and all others Silver. Dashes are 5 on
            // and 3 off in multiples of the 1-pixel stroke, and aliased edges keep those thin
            // dashes sharp.
            curveItem.Stroke = isCurrentNode ? new SolidColorBrush(Colors.IndianRed) : new SolidColorBrush(Colors.Silver);
            curveItem.StrokeThickness = 1;
            curveItem.StrokeDashArray = new DoubleCollection(new double[] { 5, 3 });
            curveItem.Data = geometryGroup;
            curveItem.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);    

            return curveItem;
        }

        /// <summary>
        /// Builds one open, unfilled figure: the first point starts it and each later point adds a
        /// stroked straight segment. Freeze makes the geometry read-only, which lets WPF render it
        /// without change tracking.
        /// </summary>
        private Path CreateGrowthCurveLine(List<Point> linePoints)
        {
            Path curveItem = null;
            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext geometryContext = streamGeometry.Open())
            {
                // False here means no figure has been started yet.
                bool isFirstPoint = false;
                foreach (Point point in linePoints.ToArray())
                {
                    if (!isFirstPoint)
                    {
                        geometryContext.BeginFigure(point, false, false);
                        isFirstPoint = true;
                    }
                    else
                        geometryContext.LineTo(point, true, false);
                }
            }
            streamGeometry.Freeze();

            curveItem = new Path();
            curveItem.Stroke = new SolidColorBrush(Colors.Blue);
            curveItem.StrokeThickness = 2;
            curveItem.Data = streamGeometry;

            return curveItem;
        }

        /// <summary>
        /// Draws four axes from one scale set: the bottom one with tick labels and title, the top
        /// with ticks only, the left with labels and title, and the right with ticks only.
        /// Horizontal axes span areaWidth and vertical ones areaHeight, so the frame also encloses
        /// the label strip.
        /// </summary>
        private void CreateGrowthCurveAxis(CalculateType curveType, double xStartPixel, double yStartPixel, double areaWidth, double areaHeight, double xAxisHeight, double yAxisWidth, double xUnitPixel, double yUnitPixel, double xMinValue, double xMaxValue, double yMinValue, double yMaxValue, Canvas curveCanvas)
        {
            double xMainScale;
            double xSubScale;
            double yMainScale;
            double ySubScale;

            // Every sub step gets a tick. Values divisible by the main step get the longer tick
            // and, where enabled, a label.
            WhoHelper.GetGrowthCurveAxisScale(curveType, areaHeight, xUnitPixel, yUnitPixel, out xMainScale, out xSubScale, out yMainScale, out ySubScale);

            string xAxisTitle;
            string yAxixTitle;
            GetGrowthCurveAxisTitle(curveType, out xAxisTitle, out yAxixTitle);

            // The factor changes only the bottom axis label numbers; the axis title text comes
            // from GetGrowthCurveAxisTitle.
            CreateGrowthCurveXAxis(xStartPixel, yStartPixel, areaWidth, xMinValue, xMaxValue, xMainScale, xSubScale, xUnitPixel, xAxisTitle, GetGrowthCurveAxisTitleFactor(curveType), false, false, true, true, curveCanvas);
            // The top axis sits at yStartPixel − areaHeight, the inner canvas's top edge (545 −
            // 520 = 25 in the example).
            CreateGrowthCurveXAxis(xStartPixel, yStartPixel - areaHeight, areaWidth, xMinValue, xMaxValue, xMainScale, xSubScale, xUnitPixel, xAxisTitle, GetGrowthCurveAxisTitleFactor(curveType), true, true, false, false, curveCanvas);

            CreateGrowthCurveYAxis(xStartPixel, yStartPixel, areaHeight, yMinValue, yMaxValue, yMainScale, ySubScale, yUnitPixel, yAxixTitle, false, true, true, true, curveCanvas);
            // The right axis sits at xStartPixel + areaWidth, e.g. 50 + 730 = 780, leaving
            // yEdgeWidth pixels to the canvas edge.
            CreateGrowthCurveYAxis(xStartPixel + areaWidth, yStartPixel, areaHeight, yMinValue, yMaxValue, yMainScale, ySubScale, yUnitPixel, yAxixTitle, true, true, false, false, curveCanvas);
        }

        /// <summary>
        /// Draws the axis line and all ticks into one path. Labels are collected separately and
        /// added after the path, so they draw over it.
        /// </summary>
        private void CreateGrowthCurveXAxis(double xStartPixel, double yStartPixel, double axisLength, double minValue, double maxValue, double mainScale, double subScale, double unitPixel, string axisTitle,
                                            double axisTitleFactor, bool isTopPosition, bool showInnerScale, bool hasScaleText, bool hasAxisTitle, Canvas curveCanvas)
        {
            double scaleMaxLength = 8;
            double scaleMinLength = 4;
            List<Border> textLabels = new List<Border>();
            double scaleTextHeight = 18;
            double scaleTextWidth = 20;

            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext geometryContext = streamGeometry.Open())
            {
                Point startPoint = new Point();
                Point endPoint = new Point();

                // The line begins one pixel left of the corner, so it overlaps the vertical axis
                // there.
                startPoint.X = xStartPixel - 1;
                startPoint.Y = yStartPixel;
                endPoint.X = xStartPixel + axisLength;
                endPoint.Y = yStartPixel;
                geometryContext.BeginFigure(startPoint, false, false);
                geometryContext.LineTo(endPoint, true, false);

                // Ticks are stepped in decimal rather than double, so repeated additions of a step
                // such as 0.1 stay exact and the j % mainScaleM == 0 tests hit every main tick.
                decimal minValueM = (decimal)minValue;
                decimal maxValueM = (decimal)maxValue;
                decimal mainScaleM = (decimal)mainScale;
                decimal subScaleM = (decimal)subScale;

                // Ticks start at the first multiple of the sub step at or above minValue and run
                // up to maxValue inclusive.
                decimal minValueStart = GetAxisStartValue(minValueM, subScaleM);
                for (decimal j = minValueStart; j <= maxValueM; j += subScaleM)
                {
                    // Positions use the same mapping as the curves, offset by xStartPixel, so
                    // ticks line up with the converted points.
                    startPoint.X = xStartPixel + ((double)j - minValue) * unitPixel;
                    startPoint.Y = yStartPixel;
                    endPoint.X = startPoint.X;
                    // The bottom axis (outer ticks) and the top axis (inner ticks) both take this
                    // branch, so their ticks point downward: 8 pixels for main ticks and 4 for sub
                    // ticks. The other two combinations draw upward.
                    if ((!isTopPosition && !showInnerScale) ||
                        (isTopPosition && showInnerScale))
                    {
                        endPoint.Y = yStartPixel + ((j % mainScaleM == 0) ? scaleMaxLength : scaleMinLength);
                    }
                    else 
                    {
                        endPoint.Y = yStartPixel - ((j % mainScaleM == 0) ? scaleMaxLength : scaleMinLength);
                    }

                    if (hasScaleText && j % mainScaleM == 0)
                    {
                        TextBlock scaleText = new TextBlock();
                        scaleText.FontFamily = new FontFamily("Microsoft YaHei");
                        // Labels show the axis value divided by the factor, rounded to a whole
                        // number; with factor 30.4375, a tick at 730 gives 730 / 30.4375 ≈ 23.98,
                        // shown as 24. The 20-pixel box is centred on the tick and starts at the
                        // tick's lower end.
                        scaleText.Text = ((double)j / axisTitleFactor).ToString("0");
                        scaleText.HorizontalAlignment = HorizontalAlignment.Center;
                        scaleText.VerticalAlignment = VerticalAlignment.Center;

                        Border scaleTextBorder = new Border();
                        scaleTextBorder.Width = scaleTextWidth;
                        scaleTextBorder.Height = scaleTextHeight;
                        scaleTextBorder.Margin = new Thickness(startPoint.X - scaleTextWidth / 2, endPoint.Y, 0, 0);
                        scaleTextBorder.Child = scaleText;

                        textLabels.Add(scaleTextBorder);
                    }

                    geometryContext.BeginFigure(startPoint, false, false);
                    geometryContext.LineTo(endPoint, true, false);
                }
            }
            streamGeometry.Freeze();

            Path axis = new Path();
            axis.Stroke = new SolidColorBrush(Colors.Black);
            axis.StrokeThickness = 1;
            axis.Data = streamGeometry;
            axis.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);

            curveCanvas.Children.Add(axis);
            foreach (Border textLabel in textLabels)
            {
                curveCanvas.Children.Add(textLabel);
            }

            if (hasAxisTitle)
            {
                TextBlock title = new TextBlock();
                title.FontFamily = new FontFamily("Microsoft YaHei");
                title.Text = axisTitle;
                title.HorizontalAlignment = HorizontalAlignment.Center;
                Border titleBorder = new Border();
                titleBorder.Width = axisLength;
                titleBorder.Child = title;
                // The title spans the axis length, centred, 28 pixels below the axis line and
                // under the tick labels.
                titleBorder.Margin = new Thickness(xStartPixel, yStartPixel + 28 , 0, 0);
                curveCanvas.Children.Add(titleBorder);               
            }
        }

        /// <summary>
        /// Works like CreateGrowthCurveXAxis for a vertical axis growing upward from yStartPixel.
        /// Values are labelled as they are, with no factor.
        /// </summary>
        private void CreateGrowthCurveYAxis(double xStartPixel, double yStartPixel, double axisLength, double minValue, double maxValue, double mainScale, double subScale, double unitPixel, string axisTitle,
                                            bool isRightPosition, bool showInnerScale, bool hasScaleText, bool hasAxisTitle, Canvas curveCanvas)
        {
            double scaleMaxLength = 8;
            double scaleMinLength = 4;
            List<Border> textLabels = new List<Border>();
            double scaleTextHeight = 18;
            double scaleTextWidth = 20;

            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext geometryContext = streamGeometry.Open())
            {
                Point startPoint = new Point();
                Point endPoint = new Point();

                startPoint.X = xStartPixel;
                startPoint.Y = yStartPixel;
                endPoint.X = xStartPixel;
                endPoint.Y = yStartPixel - axisLength;
                geometryContext.BeginFigure(startPoint, false, false);
                geometryContext.LineTo(endPoint, true, false);

                decimal minValueM = (decimal)minValue;
                decimal maxValueM = (decimal)maxValue;
                decimal mainScaleM = (decimal)mainScale;
                decimal subScaleM = (decimal)subScale;

                decimal minValueStart = GetAxisStartValue(minValueM, subScaleM);
                for (decimal j = minValueStart; j <= maxValueM; j += subScaleM)
                {
                    startPoint.X = xStartPixel;
                    startPoint.Y = yStartPixel - ((double)j - minValue) * unitPixel;
                    // The left axis with inner ticks and the right axis with inner ticks both
                    // point into the plot: rightward on the left axis and leftward on the right
                    // one.
                    if ((!isRightPosition && showInnerScale) ||
                        (isRightPosition && !showInnerScale))
                    {
                        endPoint.X = xStartPixel + ((j % mainScaleM == 0) ? scaleMaxLength : scaleMinLength);
                    }
                    else
                    {
                        endPoint.X = xStartPixel - ((j % mainScaleM == 0) ? scaleMaxLength : scaleMinLength);
                    }
                    endPoint.Y = startPoint.Y;

                    if (hasScaleText && j % mainScaleM == 0)
                    {
                        TextBlock scaleText = new TextBlock();
                        scaleText.FontFamily = new FontFamily("Microsoft YaHei");
                        // Labels are right-aligned in a 20-by-18 box that ends 5 pixels left of
                        // the axis and is centred vertically on the tick. The "0" format shows
                        // whole numbers only.
                        scaleText.Text = j.ToString("0");
                        scaleText.HorizontalAlignment = HorizontalAlignment.Right;
                        scaleText.VerticalAlignment = VerticalAlignment.Center;

                        Border scaleTextBorder = new Border();
                        scaleTextBorder.Width = scaleTextWidth;
                        scaleTextBorder.Height = scaleTextHeight;
                        scaleTextBorder.Margin = new Thickness(startPoint.X - scaleTextWidth - 5, endPoint.Y - scaleTextHeight / 2, 0, 0);
                        scaleTextBorder.Child = scaleText;

                        textLabels.Add(scaleTextBorder);
                    }

                    geometryContext.BeginFigure(startPoint, false, false);
                    geometryContext.LineTo(endPoint, true, false);
                }
            }
            streamGeometry.Freeze();

            Path axis = new Path();
            axis.Stroke = new SolidColorBrush(Colors.Black);
            axis.StrokeThickness = 1;
            axis.Data = streamGeometry;
            axis.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);

            curveCanvas.Children.Add(axis);
            foreach (Border textLabel in textLabels)
            {
                curveCanvas.Children.Add(textLabel);
            }

            if (hasAxisTitle)
            {
                TextBlock title = new TextBlock();
                title.FontFamily = new FontFamily("Microsoft YaHei");
                title.Text = axisTitle;
                title.HorizontalAlignment = HorizontalAlignment.Center;
                Border titleBorder = new Border();
                titleBorder.Width = axisLength;
                titleBorder.Child = title;
                // RotateTransform turns the box −90 degrees about its top-left corner, so a box
                // placed at the axis bottom with width axisLength runs upward along the axis, 43
                // pixels to its left. Its text reads from bottom to top.
                titleBorder.Margin = new Thickness(xStartPixel - 43, yStartPixel, 0, 0);
                titleBorder.RenderTransform = new RotateTransform(-90);
                curveCanvas.Children.Add(titleBorder);
            }
        }

        /// <summary>
        /// Rounds minValueM up to the next multiple of subScaleM and returns an exact multiple as
        /// it is. Examples: 3.2 with step 0.5 gives mod 0.2 and start 3.5; 45 with step 5 gives mod
        /// 0 and start 45.
        /// </summary>
        private decimal GetAxisStartValue(decimal minValueM, decimal subScaleM)
        {
            decimal mod = minValueM % subScaleM;
            decimal left = minValueM - mod + subScaleM;
            if (mod == 0)
            {
                left = minValueM;
            }

            return left;
        }

        /// <summary>
        /// A type not listed leaves both titles empty.
        /// </summary>
        private void GetGrowthCurveAxisTitle(CalculateType curveType, out string xAxisTitle, out string yAxisTitle)
        {
            xAxisTitle = "";
            yAxisTitle = "";

            switch (curveType)
            {
                case CalculateType.WFA:
                    xAxisTitle = "年龄(WHO标准月)";
                    yAxisTitle = "体重(kg)";
                    break;
                case CalculateType.HFA:
                    xAxisTitle = "年龄(WHO标准月)";
                    yAxisTitle = "身长/身高(cm)";
                    break;
                case CalculateType.WFL:
                    xAxisTitle = "身长(cm)";
                    yAxisTitle = "体重(kg)";
                    break;
                case CalculateType.WFH:
                    xAxisTitle = "身高(cm)";
                    yAxisTitle = "体重(kg)";
                    break;
                case CalculateType.BMI:
                    xAxisTitle = "年龄(WHO标准月)";
                    yAxisTitle = "BMI(kg/m2)";
                    break;
                case CalculateType.HCA:
                    xAxisTitle = "年龄(WHO标准月)";
                    yAxisTitle = "头围(cm)";
                    break;
                case CalculateType.ACA:
                    xAxisTitle = "年龄(WHO标准月)";
                    yAxisTitle = "上臂围(cm)";
                    break;
                case CalculateType.TSF:
                    xAxisTitle = "年龄(WHO标准月)";
                    yAxisTitle = "三头肌皮褶厚度(mm)";
                    break;
                case CalculateType.SSF:
                    xAxisTitle = "年龄(WHO标准月)";
                    yAxisTitle = "肩胛下皮褶厚度(mm)";
                    break;
            }
        }

        /// <summary>
        /// WFL and WFH keep factor 1, so their labels show the raw value; every other type divides
        /// by 30.4375.
        /// </summary>
        private double GetGrowthCurveAxisTitleFactor(CalculateType type)
        {
            double factor = 1;
            switch (type)
            {
                case CalculateType.WFL:
                case CalculateType.WFH:
                    factor = 1;
                    break;
                default:
                    factor = 30.4375;
                    break;
            }

            return factor;
        }

        /// <summary>
        /// Centres a 150-by-20 box; on an 800-by-600 canvas its margin is (400 − 75, 300 − 10) =
        /// (325, 290).
        /// </summary>
        private void CreateNoDataTitle(double canvasWidth, double canvasHeight, Canvas curveCanvas)
        {
            double titleWidth = 150;
            double titleHeight = 20;

            TextBlock titleTextBlock = new TextBlock();
            titleTextBlock.FontFamily = new FontFamily("Microsoft YaHei");
            titleTextBlock.Text = "没有数据";
            titleTextBlock.HorizontalAlignment = HorizontalAlignment.Center;

            Border titleBorder = new Border();
            titleBorder.Width = titleWidth;
            titleBorder.Height = titleHeight;
            titleBorder.Child = titleTextBlock;
            titleBorder.Margin = new Thickness(canvasWidth / 2 - titleWidth / 2, canvasHeight / 2 - titleHeight / 2, 0, 0);
            curveCanvas.Children.Add(titleBorder);         
        }

        /// <summary>
        /// Draws a silver vertical line at x value 730 with a text label on each side. It uses
        /// outer-canvas coordinates, like the axes.
        /// </summary>
        private void CreateMiddleLine(double xStartPixel, double yStartPixel, double curveAreaWidth, double curveAreaHeight, double xMinValue, double xMaxValue, double xUnitPixel, Canvas curveCanvas)
        {
            double middleValue = 730; // 身长/身高 曲线图中间显示身长和身高标识，大概是年龄730天之后：身长转换为身高（立位）
            // The line is drawn only when xMinValue ≤ 731 and xMaxValue ≥ 730.
            if (middleValue + 1 < xMinValue || middleValue > xMaxValue)
                return;
            LineGeometry lineGeometry = new LineGeometry();
            // Example: xMinValue 0 and xUnitPixel 0.3 put the line at 50 + 730 × 0.3 = 269.
            Point startPoint = new Point(xStartPixel + (middleValue - xMinValue) * xUnitPixel, yStartPixel);
            Point endPoint = new Point(xStartPixel + (middleValue - xMinValue) * xUnitPixel, yStartPixel - curveAreaHeight);
            lineGeometry.StartPoint = startPoint;
            lineGeometry.EndPoint = endPoint;
            Path line = new Path();
            line.Stroke = new SolidColorBrush(Colors.Silver);
            line.StrokeThickness = 2;
            line.Data = lineGeometry;
            curveCanvas.Children.Add(line);

            TextBlock lieTextBlock = new TextBlock();
            lieTextBlock.FontFamily = new FontFamily("Microsoft YaHei");
            lieTextBlock.Text = "身长";
            lieTextBlock.FontSize = 14;
            lieTextBlock.Foreground = new SolidColorBrush(Colors.Silver);
            lieTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            Border lieTextBorder = new Border();
            lieTextBorder.Width = 100;
            lieTextBorder.Child = lieTextBlock;
            // The left label's 100-pixel box ends at the line, 50 pixels above the bottom axis. It
            // is added only if it starts right of the left axis, e.g. 269 − 100 = 169 > 50.
            lieTextBorder.Margin = new Thickness(startPoint.X - lieTextBorder.Width , yStartPixel - 50, 0, 0);

            if (startPoint.X - lieTextBorder.Width > xStartPixel)
            {
                curveCanvas.Children.Add(lieTextBorder);
            }

            TextBlock standTextBlock = new TextBlock();
            standTextBlock.FontFamily = new FontFamily("Microsoft YaHei");
            standTextBlock.Text = "身高";
            standTextBlock.FontSize = 14;
            standTextBlock.Foreground = new SolidColorBrush(Colors.Silver);
            standTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            Border standTextBorder = new Border();
            standTextBorder.Width = 100;
            standTextBorder.Child = standTextBlock;
            standTextBorder.Margin = new Thickness(startPoint.X, yStartPixel - 50, 0 , 0);

            // The right label's box starts at the line. It is added only if a 100-pixel box ends
            // before the curve area's right edge, e.g. 269 + 100 = 369 < 50 + 680 = 730.
            if (startPoint.X + lieTextBorder.Width < xStartPixel + curveAreaWidth)
            {
                curveCanvas.Children.Add(standTextBorder);
            }
        }

        /// <summary>
        /// Puts the caption 10 pixels inside the inner canvas's top-left corner; the y margin comes
        /// out as 10 because the caller passes the area height as yStartPixel. A Sex of 1 selects
        /// the first prefix and any other value the second, followed by the nickname. Age and score
        /// follow when CurvePoint is Multiple; otherwise a fixed suffix does.
        /// </summary>
        private void CreateGrowthCurveCurrentNodeTitle(double xStartPixel, double yStartPixel, double areaHeight, GrowthCurveModel model, Canvas curveCanvas)
        {
            StringBuilder titleSb = new StringBuilder(512);
            titleSb.Append(model.Child.Sex == 1 ? "男孩: " : "女孩: ");
            titleSb.Append(model.Child.NickName);
            if (model.CurvePoint == CalculatePoint.Multiple)
            {
                titleSb.Append(",");
                titleSb.Append("年龄: ");
                // Age comes from WhoHelper.CalculateAge, given the visit card's measure date and
                // the child's birth date.
                titleSb.Append(WhoHelper.CalculateAge(model.VisitCard.MeasureDate, model.Child.BirthDate));
                titleSb.Append(", ");
                titleSb.Append(model.CurveMethod == CalculateMethod.zscore ? "Z 评分: " : "百分比分数: ");
                titleSb.Append(GetGrowthCurveCurrentNodeZscoreOrPercentile(model));           
            }
            else
            {
                titleSb.Append("的成长曲线");
            }
            TextBlock titleTextBlock = new TextBlock();
            titleTextBlock.FontFamily = new FontFamily("Microsoft YaHei");
            titleTextBlock.Text = titleSb.ToString();
            Border titleBorder = new Border();
            titleBorder.Child = titleTextBlock;
            titleBorder.Margin = new Thickness(xStartPixel + 10, yStartPixel - areaHeight + 10, 0, 0);
            curveCanvas.Children.Add(titleBorder);
        }

        /// <summary>
        /// Picks the result pair that matches CurveType; WFL and WFH share the wfl fields. A type
        /// not listed returns an empty string rather than "NA".
        /// </summary>
        private string GetGrowthCurveCurrentNodeZscoreOrPercentile(GrowthCurveModel model)
        {
            string resultValue = string.Empty;
            switch (model.CurveType)
            {
                case CalculateType.WFA:
                    resultValue = FormatGrowthCurveCurrentNodeZscoreOrPercentile(model.CurveMethod, model.CompareResult.wfa_z, model.CompareResult.wfa_p);
                    break;
                case CalculateType.HFA:
                    resultValue = FormatGrowthCurveCurrentNodeZscoreOrPercentile(model.CurveMethod, model.CompareResult.lfa_z, model.CompareResult.lfa_p);
                    break;
                case CalculateType.WFL:
                case CalculateType.WFH:
                    resultValue = FormatGrowthCurveCurrentNodeZscoreOrPercentile(model.CurveMethod, model.CompareResult.wfl_z, model.CompareResult.wfl_p);
                    break;
                case CalculateType.BMI:
                    resultValue = FormatGrowthCurveCurrentNodeZscoreOrPercentile(model.CurveMethod, model.CompareResult.bmi_z, model.CompareResult.bmi_p);
                    break;
                case CalculateType.HCA:
                    resultValue = FormatGrowthCurveCurrentNodeZscoreOrPercentile(model.CurveMethod, model.CompareResult.hc_z, model.CompareResult.hc_p);
                    break;
                case CalculateType.ACA:
                    resultValue = FormatGrowthCurveCurrentNodeZscoreOrPercentile(model.CurveMethod, model.CompareResult.ac_z, model.CompareResult.ac_p);
                    break;
                case CalculateType.TSF:
                    resultValue = FormatGrowthCurveCurrentNodeZscoreOrPercentile(model.CurveMethod, model.CompareResult.tsf_z, model.CompareResult.tsf_p);
                    break;
                case CalculateType.SSF:
                    resultValue = FormatGrowthCurveCurrentNodeZscoreOrPercentile(model.CurveMethod, model.CompareResult.ssf_z, model.CompareResult.ssf_p);
                    break;
            }

            return resultValue;
        }

        /// <summary>
        /// Shows the z-score with two decimals for the zscore method, and the percentile with one
        /// decimal for any other method. A null value for the chosen method gives "NA". Example:
        /// −1.236 becomes "−1.24" and 85.46 becomes "85.5".
        /// </summary>
        private string FormatGrowthCurveCurrentNodeZscoreOrPercentile(CalculateMethod method, double? zscore, double? percentile)
        {
            string resultValue = "NA";
            string zFormat = "0.00";
            string percentileFormat = "0.0"; //不显示百分号

            if (method == CalculateMethod.zscore)
            {
                if (zscore != null)
                {
                    double zTempValue = (double)zscore;
                    resultValue = zTempValue.ToString(zFormat);
                }
            }
            else
            {
                if (percentile != null)
                {
                    resultValue = ((double)percentile).ToString(percentileFormat);
                }
            }

            return resultValue;
        }
    }
}
