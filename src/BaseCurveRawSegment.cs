/*
 * Holds one raw curve segment as plain state: a start-point flag, a segment type and an ordered
 * list of WPF points that is created on first use.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Cyriza.WinApp.GrowthCurve
{
    public class BaseCurveRawSegment
    {
        private bool _hasStartPoint;
        private CurveSegmentType _type;  
        private List<Point> _points;

        public BaseCurveRawSegment()
        {
        }

        public bool HasStartPoint
        {
            get { return _hasStartPoint;}
            set { _hasStartPoint = value; }
        }

        public CurveSegmentType Type
        {
            get
            { return this._type;}
            set
            {
                // Assigns only when the value differs; with no change notification here, this acts
                // the same as a plain set.
                if (value != this._type)
                {
                    this._type = value;
                }
            }
        }
        
        public List<Point> Points
        {
            get 
            {
                // Created on first access, so Points is never null; there is no setter, so callers
                // fill the returned list in place.
                if (this._points == null)
                {
                    this._points = new List<Point>();
                }

                return this._points;
            }
        }
    }
}
