/*
 * Connects a GrowthCompareView to the view-growth-curve command. It forwards load and clear calls
 * to the view's compare result and registers a command binding that opens a modal GrowthCurveForm.
 * SetView must run before the other methods, since each one dereferences the stored view.
 */
using System;
using System.Windows.Input;

namespace Cyriza.WinApp.GrowthCurve
{
    public class GrowthCompareController
    {
        private GrowthCompareView _view;

        public GrowthCompareController()
        {
        }

        public void SetView(GrowthCompareView view)
        {
            _view = view;
        }

        public GrowthCompareView GetView()
        {
            return _view;
        }

        /// <summary>
        /// Must be called after SetView. Each call adds another binding to the view.
        /// </summary>
        public void LoadCommandBinding()
        {
            _view.CommandBindings.Add(
            new CommandBinding(
                GrowthCurveCommands.ViewGrowthCurve,
                new ExecutedRoutedEventHandler(OnViewGrowthCurveExecuted),
                new CanExecuteRoutedEventHandler(OnViewGrowthCurveCanExecuted)));
        }

        public void LoadData(int days, byte sex, VisitCardModel visitCard)
        {
            _view.GetCompareResult().LoadData(days, sex, visitCard);
        }

        /// <summary>
        /// Same as the three-argument overload, with an optional CalculateType passed through to
        /// the compare result.
        /// </summary>
        public void LoadData(int days, byte sex, VisitCardModel visitCard, CalculateType? type)
        {
            _view.GetCompareResult().LoadData(days, sex, visitCard, type);
        }

        public void ClearCompareData()
        {
            _view.GetCompareResult().ClearData();
        }

        #region 命令
        /// <summary>
        /// Decides only when the owner window is a MainForm. For any other owner, CanExecute keeps
        /// its default of false and the event is not marked handled.
        /// </summary>
        private void OnViewGrowthCurveCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_view.OwnerWindow is MainForm)
            {
                MainForm mainForm = (MainForm)_view.OwnerWindow;
                ConfigModel config = mainForm == null ? null : mainForm.GetConfigModel();

                // Needs a selected visit card plus a config with KeyPass and ActivationPass both
                // true and a non-empty PublishVersion.
                e.CanExecute = (_view.GetVisitCard() != null &&
                    (config != null && config.KeyPass && config.ActivationPass && !String.IsNullOrEmpty(config.PublishVersion)));
                e.Handled = true;
            }
        }

        private void OnViewGrowthCurveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter must be a CalculateType and the owner must be a MainForm;
            // either cast throws otherwise.
            CalculateType type = (CalculateType)e.Parameter;

            MainForm owner = (MainForm)_view.OwnerWindow;
            ConfigModel config = owner.GetConfigModel();

            // Each run builds a new model and controller and hands over the view's current child,
            // visit cards, selected card and compare result.
            GrowthCurveForm growthCurveForm = new GrowthCurveForm(new GrowthCurveModel(),
                new GrowthCurveController(), type,
                _view.GetChild(), _view.GetVisitCardsView(), _view.GetVisitCard(),
                _view.GetCompareResult(), config);

            growthCurveForm.Owner = _view.OwnerWindow;
            // ShowDialog blocks until the growth-curve window closes.
            growthCurveForm.ShowDialog();
        }
        #endregion 命令
    }
}
