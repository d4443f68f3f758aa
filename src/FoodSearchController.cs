/*
 * Binds the food search window's add, modify, delete and search commands to handlers that work
 * through the view. SetView must be called before LoadCommandBinding, because every handler
 * dereferences _view. Add and modify open a modal FoodForm owned by the view window. Delete asks
 * for confirmation and then calls the view model's DeleteFood. Search reads its criteria from the
 * view's combo boxes or name box, depending on the search mode, and passes them to the model's
 * LoadData.
 */
using System.Windows;
using System.Windows.Input;

namespace Cyriza.WinApp.GrowthCurve
{
	public class FoodSearchController
	{
		/// <summary>
		/// Set by SetView and null until then; LoadCommandBinding and every handler read it.
		/// </summary>
		private FoodSearchForm _view;
		/// <summary>
		/// FoodSearchController对象构造方法
		/// </summary>
		public FoodSearchController()
		{
		}
		public void SetView(FoodSearchForm view)
		{
			_view = view;
		}
		public FoodSearchForm GetView() {
			return _view;
		}
		public void LoadCommandBinding()
		{
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.AddFood, OnAddFoodExecuted, OnAddFoodCanExecuted));
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.ModifyFood, OnModifyFoodExecuted, OnModifyFoodCanExecuted));
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.DeleteFood, OnDeleteFoodExecuted, OnDeleteFoodCanExecuted));
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.SearchFood, OnSearchFoodExecuted, OnSearchFoodCanExecuted));
		}
		#region 命令处理
		/// <summary>
		/// 添加食物的命令消息处理函数
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAddFoodCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			// Enabled only when the food dictionary exists and is in state Valid, and the list
			// model exists and is not in state Fetching. Each getter is called twice.
			e.CanExecute = (_view.GetFoodDictionary() != null) && (_view.GetFoodDictionary().State == ModelState.Valid)
				&& (_view.GetModel() != null) && (_view.GetModel().State != ModelState.Fetching);
			// Marking the query handled stops the routed CanExecute from continuing up the element
			// tree.
			e.Handled = true;
		}
		private void OnAddFoodExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Owner ties the dialog to the search window; ShowDialog blocks this handler until the
			// form closes.
			FoodForm form = new FoodForm(_view.GetFoodDictionary(), this);
			form.Owner = (System.Windows.Window)_view;
			form.ShowDialog();
		}
		/// <summary>
		/// 修改食物的命令消息处理函数
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnModifyFoodCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			// Any FoodModel can be opened for editing, system foods included, unlike delete.
			e.CanExecute = e.Parameter is FoodModel;
			e.Handled = true;
		}
		private void OnModifyFoodExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			FoodModel food = e.Parameter as FoodModel;
			if (food != null) {
				FoodForm form = new FoodForm(food, _view.GetFoodDictionary(), this);
				form.Owner = (System.Windows.Window)_view;
				form.ShowDialog();
			}
		}
		/// <summary>
		/// 删除食物的命令消息处理函数
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDeleteFoodCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			FoodModel food = e.Parameter as FoodModel;
			// Only foods with FoodIsSystem == 0 can be deleted; any other value disables the
			// command.
			e.CanExecute = (food != null) && (food.FoodIsSystem == 0);
			e.Handled = true;
		}
		private void OnDeleteFoodExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			FoodModel food = e.Parameter as FoodModel;
			// The CanExecute condition is checked again here before anything is deleted.
			if (food != null && food.FoodIsSystem == 0) {
				// Choosing No returns early; Yes falls through to the delete.
				if (MessageBox.Show("您真的要删除选中的食物吗？删除的信息将无法恢复！", "信息提示", 
					MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) {
					return;
				}
				_view.GetModel().DeleteFood(food);
			}
		}
		/// <summary>
		/// 检索食物的命令消息处理函数
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSearchFoodCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (_view.GetFoodDictionary() != null) && (_view.GetFoodDictionary().State == ModelState.Valid) 
				&& (_view.GetModel() != null) && (_view.GetModel().State != ModelState.Fetching);
			e.Handled = true;
		}
		private void OnSearchFoodExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// The parameter carries the search mode and must be a boxed NutrientsSearchMode, or
			// the cast throws. A null parameter does nothing.
			if (e.Parameter != null) {
				NutrientsSearchMode mode = (NutrientsSearchMode)e.Parameter;
				// These defaults stand in for the criteria the chosen mode ignores; all five
				// values are always passed to LoadData.
				NutrientsSortName sortName = NutrientsSortName.Energy;
				NutrientsSortDirection sortDirection = NutrientsSortDirection.Ascending;
				int subcategoryId = 0;
				string name = "";
				switch(mode) {
					case NutrientsSearchMode.Nutrient:
						// If either combo box has no selection, the search stops without any
						// message.
						if (_view.NutrientsComboBox.SelectedValue == null || 
							_view.NutrientsDirectionComboBox.SelectedValue == null) {
							return;
						}
						sortName = (NutrientsSortName)_view.NutrientsComboBox.SelectedValue;
						sortDirection = (NutrientsSortDirection)_view.NutrientsDirectionComboBox.SelectedValue;
						break;
					case NutrientsSearchMode.FoodCategory:
						if(_view.SubCategoryComboBox.SelectedValue == null) {
							return;
						}
						subcategoryId = (int)_view.SubCategoryComboBox.SelectedValue;
						break;
					case NutrientsSearchMode.FoodName:
						// Empty text stops the search, but text made only of spaces is still
						// searched.
						if(_view.FoodNameTextBox.Text.Length == 0) {
							return;
						}
						name = _view.FoodNameTextBox.Text;
						break;
				}
				// A mode that none of the cases cover skips the switch and searches with every
				// default.
				_view.GetModel().LoadData(mode, sortName, sortDirection, subcategoryId, name);
			}
		}
		#endregion
	}
}
