/*
 * Derives from BaseCurveRawSegment and adds no members of its own.
 */
using System.Windows;
using System.Windows.Markup;

namespace Cyriza.WinApp.GrowthCurve
{
    public class BaseCurveSegment : BaseCurveRawSegment
    {
        public BaseCurveSegment()
        {

        }
    }
}
