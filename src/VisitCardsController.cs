/*
 * Handles the routed commands of the visit cards view: add, modify and delete growth data, view
 * the growth curve, and create a Word report. SetView must be called before LoadCommandBinding or
 * any data method, because every handler uses _view. CanExecute handlers enable each command based
 * on the selected child, on whether the command parameter is a VisitCardModel, or on the main
 * window's compare view and config. Executed handlers open modal dialogs owned by the view's
 * window, or delete through the view's collection.
 */
using System;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows;

namespace Cyriza.WinApp.GrowthCurve
{
    public class VisitCardsController
    {
        /// <summary>
        /// Null until SetView is called.
        /// </summary>
        private VisitCardsView _view;

        public VisitCardsController()
        {
        }

        public void SetView(VisitCardsView view)
        {
            _view = view;
        }

        public VisitCardsView GetView()
        {
            return _view;
        }

        /// <summary>
        /// The bindings are added to the view, so they handle these commands when they are routed
        /// through the view's element tree.
        /// </summary>
        public void LoadCommandBinding()
        {
            _view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.AddGrowthData,
                OnAddGrowthDataExecuted, OnAddGrowthDataCanExecuted));
            _view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.ModifyGrowthData,
                OnModifyGrowthDataExecuted, OnModifyGrowthDataCanExecuted));
            _view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.DeleteGrowthData,
                OnDeleteGrowthDataExecuted, OnDeleteGrowthDataCanExecuted));
            _view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.ViewGrowthCurve,
                OnViewGrowthCurveExecuted, OnViewGrowthCurveCanExecuted));
            _view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.CreateWordReport,
                OnCreateWordReportExecuted, OnCreateWordReportCanExecuted));
        }

        public void LoadData(Guid childId, ChildModel child)
        {
            // Loading and clearing are delegated to the view's visit card collection.
            _view.GetVisitCards().LoadVisitCards(childId, child);
        }

        public void ClearData()
        {
            _view.GetVisitCards().Clear();
        }

        private void OnAddGrowthDataCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Add is enabled only while the view has a child; Handled stops the query from routing
            // further.
            e.CanExecute = _view.GetChild() != null;
            e.Handled = true;
        }

        private void OnAddGrowthDataExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            VisitCardForm dlg = new VisitCardForm(_view.GetChild(), this);
            dlg.Owner = _view.OwnerWindow;
            dlg.ShowDialog();
        }

        private void OnModifyGrowthDataCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // The card to modify arrives as the command parameter, and anything that is not a
            // VisitCardModel disables the command.
            e.CanExecute = e.Parameter is VisitCardModel;
            e.Handled = true;
        }

        private void OnModifyGrowthDataExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            VisitCardModel vis = e.Parameter as VisitCardModel;
            if (vis != null)
            {
                VisitCardForm dlg = new VisitCardForm(vis, _view.GetChild(), this);
                dlg.Owner = _view.OwnerWindow;
                bool? retValue = dlg.ShowDialog();
                // The collection view is refreshed only after a confirmed edit, so sorting and
                // filtering are reapplied to the changed card.
                if (retValue == true)
                {
                    ICollectionView view = CollectionViewSource.GetDefaultView(_view.VisitCardList.ItemsSource);
                    view.Refresh();
                }
            }
        }

        private void OnDeleteGrowthDataCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = e.Parameter is VisitCardModel;
            e.Handled = true;
        }

        private void OnDeleteGrowthDataExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            VisitCardModel vis = e.Parameter as VisitCardModel;
            if (vis != null)
            {
                MessageBoxResult store = MessageBox.Show(
                    "您真的要删除选中的测量记录吗？删除的信息将无法恢复！", 
                    "信息提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                // Deletion goes ahead only on Yes and is done through the view's collection.
                if (store == MessageBoxResult.No) return;

                _view.GetVisitCards().DeleteVisitCard(vis);
            }
        }

        private void OnViewGrowthCurveCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // If the owner is not a MainForm, CanExecute keeps its default of false and the event
            // is left unhandled, so routing continues.
            if (_view.OwnerWindow is MainForm)
            {
                GrowthCompareView ownerView = _view.growthCompareView;
                e.CanExecute = ownerView.GetVisitCard() != null;
                e.Handled = true;
            }
        }

        private void OnViewGrowthCurveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // CanExecute allows this command only while the owner is a MainForm, so the cast
            // result is not null here.
            MainForm window = _view.OwnerWindow as MainForm;
            ConfigModel config = window.GetConfigModel();
            GrowthCompareView ownerView = _view.growthCompareView;
            // The command parameter must be a boxed CalculateType, which selects the curve
            // calculation.
            CalculateType calType = (CalculateType)e.Parameter;
            // Each dialog gets a new model and controller, along with the compare view's child,
            // cards, selected card and comparison result.
            GrowthCurveForm dlg = new GrowthCurveForm(new GrowthCurveModel(), new GrowthCurveController(), calType,
                ownerView.GetChild(), ownerView.GetVisitCardsView(), ownerView.GetVisitCard(),
                ownerView.GetCompareResult(), config);
            dlg.Owner = ownerView.OwnerWindow;
            dlg.ShowDialog();
        }

        private void OnCreateWordReportCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_view.OwnerWindow is MainForm)
            {
                GrowthCompareView ownerView = _view.growthCompareView;
                ConfigModel config = ((MainForm)_view.OwnerWindow).GetConfigModel();
                // The report needs a selected visit card and a config with KeyPass and
                // ActivationPass both true and a non-empty PublishVersion.
                e.CanExecute = ownerView.GetVisitCard() != null &&
                    (config.KeyPass && config.ActivationPass && !string.IsNullOrEmpty(config.PublishVersion));
                e.Handled = true;
            }
        }

        private void OnCreateWordReportExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            GrowthCompareView ownerView = _view.growthCompareView;
            // The assessment view's model is passed to the report dialog along with the compare
            // view's data.
            GrowthAssessmentModel model = _view.growthAssessmentView.GetModel();
            CreateWordReportForm dlg = new CreateWordReportForm(ownerView.GetChild(), ownerView.GetVisitCard(), 
                ownerView.GetVisitCardsView(), ownerView.GetCompareResult(), model);
            dlg.Owner = ownerView.OwnerWindow;
            dlg.ShowDialog();
        }
    }
}
