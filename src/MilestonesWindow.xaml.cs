/*
 * Holds the child and milestones model for the milestones window. LoadData stores the child and
 * marks the state Valid, while MilestonesModel is set separately through its property. Both
 * setters only assign the field.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    public class MilestonesWindowModel : DataModel
    {
        private MilestonesModel _milestonesModel;
        private ChildModel _child;

        public MilestonesWindowModel()
        {
        }

        public MilestonesModel MilestonesModel
        {
            get { return _milestonesModel; }
            set { _milestonesModel = value; }
        }

        public ChildModel Child
        {
            get { return _child; }
            set { _child = value; }
        }

        public void LoadData(ChildModel child)
        {
            this.Child = child;
            this.State = ModelState.Valid;
        }
    }
}
