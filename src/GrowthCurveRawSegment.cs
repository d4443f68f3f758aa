/*
 * Holds one curve segment as a type plus a list of points; GrowthCurveSegment adds nothing to it.
 */
using System;
using System.Collections.Generic;

namespace Cyriza.WinApp.GrowthCurve
{
    public class GrowthCurveRawSegment
    {
        private CurveSegmentType _type;
        private List<GrowthCurveSegmentPoint> _points;

        public GrowthCurveRawSegment()
        {
        }

        public CurveSegmentType Type
        {
            get
            {
                return _type;
            }
            set
            {
                // Assigning the current value is a no-op; no change notification is raised either
                // way.
                if (value != _type)
                {
                    _type = value;
                }
            }
        }

        public List<GrowthCurveSegmentPoint> Points
        {
            get
            {
                // The list is created on first read and has no setter, so callers fill it in place
                // rather than replacing it.
                if (_points == null)
                {
                    _points = new List<GrowthCurveSegmentPoint>();
                }
                return _points;
            }
        }
    }

    public class GrowthCurveSegment : GrowthCurveRawSegment
    {
    }
}
