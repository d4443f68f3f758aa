/*
 * User control that shows a child's milestones and loads them lazily. A new ChildModel arriving as
 * DataContext is stored. If the enclosing TabItem is selected, the child is loaded through the
 * MilestonesController at once; otherwise the view is marked dirty and loads on the next Loaded
 * event while the tab is shown. SetModelController must run first to wire the controller, the
 * model and LayoutRoot's DataContext. Checking an observed-milestone CheckBox opens a modal
 * MilestonesForm for that milestone type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// MilestonesView.xaml 的交互逻辑
    /// </summary>
    public partial class MilestonesView : UserControl
    {
        private MilestonesController _controller;
        private MilestonesModel _model;
        private ChildModel _child;
        /// <summary>
        /// True when the child changed while the tab was hidden and the data has not been reloaded
        /// since.
        /// </summary>
        private Boolean _isDirty = false;

        public MilestonesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gives the controller this view and loads its command bindings before the model is bound
        /// to LayoutRoot.
        /// </summary>
        public void SetModelController(MilestonesController controller, MilestonesModel model)
        {
            this._model = model;
            this._controller = controller;
            this._controller.SetView(this);
            this._controller.LoadCommandBinding();

            LayoutRoot.DataContext = model;
        }

        public ChildModel GetChild() 
        {
            return _child;
        }

        public MilestonesModel GetMilestones() {
            return _model;
        }

        public MilestonesController GetController() {
            return _controller;
        }

        public Window OwnerWindow
        {
            get
            {
                return Window.GetWindow(this);
            }
        }

        /// <summary>
        /// Walks up the logical parents to the nearest TabItem and reports whether it is selected;
        /// the result is false when no TabItem encloses the control.
        /// </summary>
        public bool IsTabShow
        {
            get 
            {
                bool visible = false;
                DependencyObject parent = this;
                while ((parent = LogicalTreeHelper.GetParent(parent)) != null)
                {
                    if (parent.GetType() == typeof(TabItem))
                    {
                        visible = (parent as TabItem).IsSelected;
                        break;
                    }
                }
                return visible;
            }
        }

        private void LoadMilestones()
        {
            // Without both a model and a controller nothing loads; with them, a null child clears
            // the shown data instead.
            if (_model != null && _controller != null)
            {
                if (this._child != null)
                {
                    _controller.LoadData(this._child.ID, this._child);
                }
                else
                {
                    _controller.ClearData();
                }
            }
            this._isDirty = false;
        }

        private void MilestonesUI_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again each time the control re-enters the visual tree, so a deferred
            // reload happens when the tab is next shown.
            if (this.IsTabShow && this._isDirty)
            {
                LoadMilestones();
            }
        }

        private void MilestonesUI_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The comparison is by reference; a DataContext that is not a ChildModel yields null,
            // which leads to ClearData.
            ChildModel old = this.DataContext as ChildModel;
            if (old != this._child) {
                this._child = old;
                if (this.IsTabShow)
                {
                    this.LoadMilestones();
                }
                else 
                {
                    this._isDirty = true;
                }
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e) {
            CheckBox checkBtn = e.Source as CheckBox;
            if (checkBtn != null) {
                // Only a click that leaves the box checked opens the form; unchecking does nothing
                // here.
                if (checkBtn.IsChecked != null && checkBtn.IsChecked.Value == true) {
                    MilestoneType type = MilestoneType.SittingWithoutSupport;
                    // Maps the CheckBox's Name to a milestone type; an unlisted name keeps
                    // SittingWithoutSupport.
                    switch (checkBtn.Name) {
                        case "SittingwsObservedCheckBox": 
                            type = MilestoneType.SittingWithoutSupport;
                            break;
                        case "StandingwaObservedCheckBox":
                            type = MilestoneType.StandingWithAssistance;
                            break;
                        case "CrawlinghkObservedCheckBox":
                            type = MilestoneType.CrawlingWithHandAndKnees;
                            break;
                        case "WalkingwaObservedCheckBox":
                            type = MilestoneType.WalkingWithAssistance;
                            break;
                        case "StandingObservedCheckBox":
                            type = MilestoneType.StandingAlone;
                            break;
                        case "WalkingObservedCheckBox":
                            type = MilestoneType.WalkingAlone;
                            break;
                    }
                    MilestonesForm form = new MilestonesForm(type, GetMilestones());
                    // Setting Owner ties the modal form to the window that contains this control.
                    form.Owner = this.OwnerWindow;
                    form.ShowDialog();
                }
            }
        }
    }
}
