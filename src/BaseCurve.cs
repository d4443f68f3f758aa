/*
 * Draws a WPF shape from an ordered list of segments and handles two segment types: straight lines
 * through the points, or a smooth Bezier spline through them; any other type draws nothing.
 * DefiningGeometry opens a fresh StreamGeometry on every read and hands its context to
 * DrawGeometry. DrawGeometry walks CurveSegment in order and appends each segment's lines or
 * curves to the current figure. A segment starts a new figure only when HasStartPoint is set;
 * otherwise it carries on from where the previous segment ended.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 基础的P线，线由一个或多个<see cref="BaseCurveSegment"/>组成。
    /// </summary>
    public class BaseCurve : Shape
    {
        /// <summary>
        /// 初始化 <see cref="BaseCurve"/> 类的新实例。
        /// </summary>
        public BaseCurve()
        {
        }

        /// <summary>
        /// 该Curve包含分段折线，一个Segment一段折线
        /// </summary>
        public List<BaseCurveSegment> CurveSegment
        {
            // Only assigning a different list raises the change that triggers remeasure and
            // re-render; editing the items of the list already set does not.
            get { return (List<BaseCurveSegment>)GetValue(CurveSegmentProperty); }
            set { SetValue(CurveSegmentProperty, value); }
        }

        /// <summary>
        /// The default is null, and DrawGeometry enumerates the list without a check, so a list
        /// must be assigned before the shape is measured or rendered.
        /// </summary>
        public static readonly DependencyProperty CurveSegmentProperty =
            DependencyProperty.Register("CurveSegment", typeof(List<BaseCurveSegment>),
            typeof(BaseCurve), new FrameworkPropertyMetadata(null,
            FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// 获取一个 <see cref="System.Windows.Media.Geometry"/> 定义形状的形状。
        /// </summary>
        /// <returns>一个定义形状的 <see cref="System.Windows.Media.Geometry"/> 。</returns>
        protected override Geometry DefiningGeometry
        {
            get
            {
                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    DrawGeometry(context);
                }
                // Freezing makes the geometry read-only before it is handed to WPF.
                geometry.Freeze();
                return geometry;
            }
        }
        
        private void DrawGeometry(StreamGeometryContext context)
        {
            Point[] points;
            foreach (BaseCurveSegment curveSegment in this.CurveSegment)
            {

                switch (curveSegment.Type)
                {
                    case CurveSegmentType.PolyLine:
                        points = curveSegment.Points.ToArray();
                        for (int i = 0; i < points.Length; i++)
                        {
                            // Example: points A, B, C with HasStartPoint give BeginFigure(A),
                            // LineTo(B), LineTo(C); without it, A becomes a LineTo from the
                            // previous segment's last point.
                            if (i == 0 && curveSegment.HasStartPoint)
                            {
                                context.BeginFigure(points[i], false, false);
                            }
                            else
                            {
                                context.LineTo(points[i], true, false);
                            }
                        }
                        break;
                    case CurveSegmentType.PolyBezier:
                        points = curveSegment.Points.ToArray();
                        Point[] controlPoints1;
                        Point[] controlPoints2;
                        // The helper fills the two control-point arrays, one pair per curve; the
                        // loop below reads points[i + 1], so the helper must give fewer control
                        // points than there are points, one per span between neighbours.
                        BesizerSplineHelper.GetCurveControlPoints(points, out controlPoints1, out controlPoints2);
                        for (int i = 0; i < controlPoints1.Length; i++)
                        {
                           
                            if (i == 0 && curveSegment.HasStartPoint)
                            {
                                // Without a start point, the first curve begins at the end of the
                                // previous segment and points[0] only shapes the control points.
                                context.BeginFigure(points[i], false, false);
                            }
                            context.BezierTo(controlPoints1[i], controlPoints2[i], points[i + 1], true, false);
                           
                        }
                        break;
                }
            }
        }
    }
}
