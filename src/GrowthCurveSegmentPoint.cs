using System.Windows;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Represents a point on a GrowthCurveSegment.
    /// </summary>
    public class GrowthCurveSegmentPoint
    {
        private Point _point;

        private bool _isCurrentNode;

        /// <summary>
        /// Stored as given; the setter's equality check skips no side effect, so it acts as a plain
        /// assignment.
        /// </summary>
        private double _zscore;
        
        /// <summary>
        /// Constructs GrowthCurveSegmentPoint.
        /// </summary>
        public GrowthCurveSegmentPoint()
        {
            _point = new Point();
        }

        /// <summary>
        /// Specifies the x-coordinate of the drawing.
        /// </summary>
        public double X
        {
            get { return _point.X; }
            set { _point.X = value; }
        }

        /// <summary>
        /// Specifies the y-coordinate of the drawing.
        /// </summary>
        public double Y
        {
            get { return _point.Y; }
            set { _point.Y = value; }
        }

        /// <summary>
        /// Indicates whether the node is current node.
        /// </summary>
        public bool IsCurrentNode
        {
            get 
            { 
                return _isCurrentNode; 
            }
            set 
            {
                if (value != _isCurrentNode)
                {
                    _isCurrentNode = value;
                }
            }
        }

        /// <summary>
        /// Represents the Z-Score.
        /// </summary>
        public double Zscore
        {
            get
            {
                return _zscore;
            }
            set
            {
                if (value != _zscore)
                {
                    _zscore = value;
                }
            }
        }
    }

}
