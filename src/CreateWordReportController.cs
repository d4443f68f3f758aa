/*
 * Binds the StartCreateWordReport routed command on a CreateWordReportForm to the form's model.
 * The command is enabled only while both the compare result and the growth assessment are Valid,
 * and on execution it passes the form's child, visit card data, both results and config to
 * CreateWordReport.
 */
using System.Windows;
using System.Windows.Input;

namespace Cyriza.WinApp.GrowthCurve
{
    public class CreateWordReportController
    {
        private CreateWordReportForm _view;

        public CreateWordReportController()
        {
        }

        public void SetView(CreateWordReportForm view)
        {
            this._view = view;
        }

        public CreateWordReportForm GetView()
        {
            return this._view;
        }

        /// <summary>
        /// SetView must run first; with no view set, _view is null and adding the binding throws.
        /// </summary>
        public void LoadCommandBinding()
        {
            //生成 Word 报表命令绑定
            _view.CommandBindings.Add(new CommandBinding(
                GrowthCurveCommands.StartCreateWordReport,
                OnStartCreateWordReportExecuted,
                OnStartCreateWordReportCanExecuted));
        }

        #region 生成 Word 报表命令方法

        private void OnStartCreateWordReportCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Handled is set so the CanExecute query stops at this binding instead of routing
            // further up the element tree.
            e.CanExecute =
                _view.GetCompareResult().State == ModelState.Valid
                && _view.GetGrowthAssessment().State == ModelState.Valid;
            e.Handled = true;
        }

        private void OnStartCreateWordReportExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _view.GetModel().CreateWordReport(_view.GetChild(), _view.GetVisitCard(),
                _view.GetVisitCardView(), _view.GetCompareResult(), _view.GetGrowthAssessment(),
                _view.GetConfig());
        }

        #endregion
    }
}
