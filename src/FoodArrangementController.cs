/*
 * Wires food-arrangement commands to a FoodArrangementView and opens the dialogs they lead to. A
 * caller sets the view with SetView and then calls LoadCommandBinding, so each routed command gets
 * its execute and can-execute handlers on that view. Add commands are enabled only while the view
 * has a child, and modify and delete need a FoodArrangementModel as the command parameter.
 * LoadData and ClearData pass straight through to the view's food arrangement collection.
 */
using System;
using System.Windows.Input;

namespace Cyriza.WinApp.GrowthCurve
{
	public class FoodArrangementController
	{
		private FoodArrangementView _view;

		public FoodArrangementController()
		{
		}

		/// <summary>
		/// Every other member reads _view without a null check, so this must run first.
		/// </summary>
		public void SetView(FoodArrangementView view)
		{
			_view = view;
		}

		public FoodArrangementView GetView()
		{
			return _view;
		}

		public void LoadCommandBinding()
		{
			// The bindings are added to the view's own CommandBindings, so they answer commands
			// routed through that view's element tree.
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.AddFoodArrangement, OnAddFoodArrangementExecuted, OnAddFoodArrangementCanExecuted));
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.AddMotherFoodArrangement, OnAddMotherFoodArrangementExecuted, OnAddMotherFoodArrangementCanExecuted));
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.ModifyFoodArrangement, OnModifyFoodArrangementExecuted, OnModifyFoodArrangementCanExecuted));
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.DeleteFoodArrangement, OnDeleteFoodArrangementExecuted, OnDeleteFoodArrangementCanExecuted));
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.ShowFoodNutrients, OnShowFoodNutrientsExecuted, OnShowFoodNutrientsCanExecuted));
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.ViewDietaryGuidelines, OnViewDietaryGuidelinesExecuted, OnViewDietaryGuidelinesCanExecuted));
		}

		public void LoadData(Guid id)
		{
			_view.GetFoodArrangements().LoadFoodArrangements(id);
		}
	
		public void ClearData()
		{
			_view.GetFoodArrangements().Clear();
		}

		#region ICommand
		private void OnAddFoodArrangementCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			// Setting Handled stops the query from routing further, so this result is the one the
			// command source sees.
			e.CanExecute = _view.GetChild() != null;
			e.Handled = true;
		}
		
		private void OnAddFoodArrangementExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			FoodArrangementForm form = new FoodArrangementForm(_view.GetConfig(),this,_view.GetChild());
			form.Owner = _view.OwnerWindow;
			form.ShowDialog();
		}

		private void OnAddMotherFoodArrangementCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _view.GetChild() != null;
			e.Handled = true;
		}
		
		private void OnAddMotherFoodArrangementExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			FoodArrangementForm form = new FoodArrangementForm(_view.GetConfig(),this,_view.GetChild(),true);
			form.Owner = _view.OwnerWindow;
			form.ShowDialog();
		}

		private void OnModifyFoodArrangementCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			// A null or wrongly typed parameter disables the command, and the Executed handler
			// repeats the same check.
			FoodArrangementModel foodArrangement = e.Parameter as FoodArrangementModel;
			e.CanExecute = foodArrangement != null;
			e.Handled = true;
		}

		private void OnModifyFoodArrangementExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			FoodArrangementModel foodArrangement = e.Parameter as FoodArrangementModel;
			if(foodArrangement != null)
			{
				FoodArrangementForm form = new FoodArrangementForm(_view.GetConfig(),foodArrangement,this,_view.GetChild());
				form.Owner = _view.OwnerWindow;
				// Only a confirmed dialog refreshes the pyramid and nutrition views; on cancel or
				// close they keep their current display.
				bool? dialogResult = form.ShowDialog();

				if(dialogResult == true)
				{
					_view.foodPyramidView.RefreshView();
					_view.foodNutritionView.RefreshView();
				}
			}
		}

		private void OnDeleteFoodArrangementCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			FoodArrangementModel foodArrangement = e.Parameter as FoodArrangementModel;
			e.CanExecute = foodArrangement != null;
			e.Handled = true;
		}

		private void OnDeleteFoodArrangementExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			FoodArrangementModel foodArrangement = e.Parameter as FoodArrangementModel;
			if(foodArrangement != null)
			{
				// Only a No answer aborts; otherwise the model is removed through the view's
				// collection, with no further check.
				if(System.Windows.MessageBox.Show("您真的要删除选中的食物安排数据吗？删除的信息将无法恢复！", "信息提示", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question)
					== System.Windows.MessageBoxResult.No)
				{
					return;
				}

				_view.GetFoodArrangements().DeleteFoodArrangement(foodArrangement);
			}
		}

		private void OnShowFoodNutrientsCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
			e.Handled = true;
		}

		private void OnShowFoodNutrientsExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ConfigModel config = _view.GetConfig();

			// With no config the command does nothing, although its can-execute handler always
			// reports true.
			if(config != null)
			{
				FoodSearchForm form = new FoodSearchForm(config);
				form.Owner = _view.OwnerWindow;
				form.ShowDialog();
			}
		}

		private void OnViewDietaryGuidelinesCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
			e.Handled = true;
		}
		
		private void OnViewDietaryGuidelinesExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			GrowthCurveHelper.ShowHelp("ObleLorDietaryGuidelines");
		}
		#endregion

	}
}
