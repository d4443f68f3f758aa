/*
 * Controller for the milestones view. SetView must run before LoadCommandBinding, LoadData or
 * ClearData, because each of them reaches the view. LoadCommandBinding registers save, reset and
 * open-window handlers on the view. Save and reset are enabled by a bool command parameter. The
 * window command is enabled for a non-empty child id, and only when the view's owner is MainForm.
 * Reset reloads the milestones for the view's current child, and the window command opens a modal
 * milestones window over the same milestones object and the main form's config.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Cyriza.WinApp.GrowthCurve
{
    public class MilestonesController
    {
        private MilestonesView _view;

        public MilestonesController()
        {
        }

        public void SetView(MilestonesView view)
        {
            _view = view;
        }

        public MilestonesView GetView()
        {
            return _view;
        }

        public void LoadCommandBinding()
        {
            _view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.SaveMilestones,
                OnSaveMilestonesExecuted, OnSaveMilestonesCanExecuted));
            _view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.ResetMilestones,
                OnResetMilestonesExecuted, OnResetMilestonesCanExecuted));
            _view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.ViewMilestonesWindow,
                OnViewMilestonesWindowExecuted, OnViewMilestonesWindowCanExecuted));
        }

        public void LoadData(Guid childId, ChildModel child)
        {
            _view.GetMilestones().LoadData(childId, child);
        }

        public void ClearData()
        {
            _view.GetMilestones().ClearData();
        }

        private void OnSaveMilestonesCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command parameter must be a bool, or the cast throws.
            e.CanExecute = (bool)e.Parameter;
            e.Handled = true;
        }

        public void OnSaveMilestonesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _view.GetMilestones().Update();
        }

        private void OnResetMilestonesCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (bool)e.Parameter;
            e.Handled = true;
        }

        public void OnResetMilestonesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ChildModel child = _view.GetChild();
            // With no current child, nothing is reloaded.
            if (child != null)
            {
                _view.GetMilestones().LoadData(child.ID, child);
            }
        }

        private void OnViewMilestonesWindowCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // When the owner is not MainForm, the event is not marked handled and routes on, so
            // CanExecute stays false unless another handler sets it.
            if(_view.OwnerWindow is MainForm)
            {
                e.CanExecute = (Guid)e.Parameter != Guid.Empty;
                e.Handled = true;
            }
        }

        public void OnViewMilestonesWindowExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // This cast relies on the MainForm owner that the can-execute check required.
            ConfigModel config = ((MainForm)_view.OwnerWindow).GetConfigModel();
            MilestonesWindowModel model = new MilestonesWindowModel();
            MilestonesWindowController controller = new MilestonesWindowController();

            MilestonesWindowForm window = new MilestonesWindowForm(model, controller, _view.GetMilestones(), _view.GetChild(), config);
            window.Owner = _view.OwnerWindow;
            window.ShowDialog();
        }
    }
}
