/*
 * Plain data holder for one milestones window: a title, a Color, two double heights, start and end
 * points, Lower95 and Upper95 start and end points, and an optional observed point. Every property
 * reads and writes its field directly with no checks. Nothing keeps the points in order or ties
 * the heights to them, so whatever builds the segment must supply consistent values.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;

namespace Cyriza.WinApp.GrowthCurve
{
    public class MilestonesWindowSegment
    {
        private string _title;
        private Color _milestonesColor;
        /// <summary>
        /// Value-type fields start at zero, so an unset height reads 0 and an unset point reads
        /// (0,0).
        /// </summary>
        private double _line95Height;
        private double _rectangleHeight;
        private Point _lower95StartPoint;
        private Point _lower95EndPoint;
        private Point _upper95StartPoint;
        private Point _upper95EndPoint;
        private Point _startPoint;
        private Point _endPoint;
        /// <summary>
        /// Nullable so a window can carry no observed point; it stays null until a value is set.
        /// </summary>
        private Point? _observedPoint;

        public MilestonesWindowSegment()
        {
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public Color MilestonesColor
        {
            get { return _milestonesColor; }
            set { _milestonesColor = value; }
        }

        public double Line95Height
        {
            get { return _line95Height; }
            set { _line95Height = value; }
        }

        public double RectangleHeight
        {
            get { return _rectangleHeight; }
            set { _rectangleHeight = value; }
        }

        public Point Lower95StartPoint
        {
            get { return _lower95StartPoint; }
            set { _lower95StartPoint = value; }
        }

        public Point Lower95EndPoint
        {
            get { return _lower95EndPoint; }
            set { _lower95EndPoint = value; }
        }

        public Point Upper95StartPoint
        {
            get { return _upper95StartPoint; }
            set { _upper95StartPoint = value; }
        }

        public Point Upper95EndPoint
        {
            get { return _upper95EndPoint; }
            set { _upper95EndPoint = value; }
        }

        public Point StartPoint
        {
            get { return _startPoint; }
            set { _startPoint = value; }
        }

        public Point EndPoint
        {
            get { return _endPoint; }
            set { _endPoint = value; }
        }

        public Point? ObservedPoint
        {
            get { return _observedPoint; }
            set { _observedPoint = value; }
        }
    }
}
