/*
 * A Canvas subclass with nothing beyond an empty constructor.
 */
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    public class CurveCanvas : Canvas
    {
        public CurveCanvas()
            : base()
        {
        }
    }
}
