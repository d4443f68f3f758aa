/*
 * Routes immunity record operations to one of two list models on the view according to the
 * record's Planned value. A value of 1 goes to the "in" model, and any other value goes to the
 * "out" model. SetView must come before LoadCommandBinding or LoadData, since everything reads
 * _view. Command handlers open modal forms owned by the view's OwnerWindow and confirm deletes. Up
 * and down reorder a record by moving the current position of the list's default collection view
 * and swapping the record with its neighbour. Marking a record done is enabled only when the
 * owning MainForm's configuration passes its checks.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Cyriza.WinApp.GrowthCurve
{
	/// <summary>
	/// 免疫事件的Controller对象
	/// </summary>
	public class ImmunityController
	{
		/// <summary>
		/// Set by SetView; null until then.
		/// </summary>
		private ImmunityView _view;
		/// <summary>
		/// 免疫事件的Controller对象构造函数
		/// </summary>
		public ImmunityController()
		{
		}
		public void SetView(ImmunityView view)
		{
			_view = view;
		}
		public ImmunityView GetView()
		{
			return _view;
		}
		public void LoadCommandBinding()
		{
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.AddImmunity,
				OnAddImmunityExecuted, OnAddImmunityCanExecuted));
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.ModifyImmunity,
				OnModifyImmunityExecuted, OnModifyImmunityCanExecuted));
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.DeleteImmunity,
				OnDeleteImmunityExecuted, OnDeleteImmunityCanExecuted));
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.UpImmunity,
				OnUpImmunityExecuted, OnUpImmunityCanExecuted));
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.DownImmunity,
				OnDownImmunityExecuted, OnDownImmunityCanExecuted));
			_view.CommandBindings.Add(new CommandBinding(GrowthCurveCommands.SetImmunityDone,
				OnSetImmunityDoneExecuted, OnSetImmunityDoneCanExecuted));
		}
		public void LoadData(Guid childId)
		{
			// The in list is loaded with type 1 and the out list with type 2, the same codes the
			// Planned routing below tests.
			_view.GetInModel().LoadImmunity(childId, 1);
			_view.GetOutModel().LoadImmunity(childId, 2);
		}
		public void ClearData()
		{
			_view.GetInModel().Clear();
			_view.GetOutModel().Clear();
		}
		/// <summary>
		/// 保存添加的免疫事件记录。根据Planned值的不同，分别保存到加强免疫或
		/// 程序免疫列表中
		/// </summary>
		/// <param name="immunity"></param>
		/// <returns></returns>
		public int AddImmunity(ImmunityModel immunity)
		{
			int recordCount = 0;
			// Example: Planned 1 goes to the in model; Planned 2, or any other value such as 0,
			// goes to the out model. The model's record count is returned unchanged.
			if (immunity.Planned == 1) {
				recordCount = _view.GetInModel().AddImmunity(immunity);
			}
			else {
				recordCount = _view.GetOutModel().AddImmunity(immunity);
			}
			return recordCount;
		}
		/// <summary>
		/// 更新修改后的免疫事件记录。根据Planned值的不同，分别更新加强免疫或
		/// 程序免疫列表
		/// </summary>
		/// <param name="immunity"></param>
		/// <returns></returns>
		public int UpdateImmunity(ImmunityModel immunity)
		{
			int recordCount = 0;
			// Same routing rule as AddImmunity.
			if (immunity.Planned == 1) {
				recordCount = _view.GetInModel().UpdateImmunity(immunity);
			}
			else {
				recordCount = _view.GetOutModel().UpdateImmunity(immunity);
			}
			return recordCount;
		}
		/// <summary>
		/// 删除指定的免疫事件记录。根据planned值的不同，分别更新加强免疫或程序免疫
		/// 数据表
		/// </summary>
		/// <param name="immunity"></param>
		/// <returns></returns>
		public int DeleteImmunity(ImmunityModel immunity)
		{
			int recordCount = 0;
			// Same routing rule as AddImmunity.
			if (immunity.Planned == 1) {
				recordCount = _view.GetInModel().DeleteImmunity(immunity);
			}
			else {
				recordCount = _view.GetOutModel().DeleteImmunity(immunity);
			}
			return recordCount;
		}
		/// <summary>
		/// 更新免疫事件顺序
		/// </summary>
		/// <param name="immunity"></param>
		/// <returns></returns>
		public int UpdateImmunityRelation(ImmunityModel immunity)
		{
			int recordCount = 0;
			// Same routing rule as AddImmunity, here for the stored order of records.
			if (immunity.Planned == 1) {
				recordCount = _view.GetInModel().UpdateImmunityRelation(immunity);
			}
			else {
				recordCount = _view.GetOutModel().UpdateImmunityRelation(immunity);
			}
			return recordCount;
		}
		#region 命令处理事件
		/// <summary>
		/// 添加免疫事件时的消息处理事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAddImmunityCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			// Adding needs a child loaded in the view, while modify and delete only need a
			// non-null parameter.
			e.CanExecute = _view.GetChild() != null;
			e.Handled = true;
		}
		private void OnAddImmunityExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// The parameter is parsed from its string form, so "2" gives 2. No parameter defaults
			// to 1, and non-numeric text makes int.Parse throw.
			int planned = e.Parameter != null ? int.Parse(e.Parameter.ToString()) : 1;
			ImmunityForm form = new ImmunityForm(this, planned);
			form.Owner = _view.OwnerWindow;
			form.ShowDialog();
		}
		/// <summary>
		/// 修改免疫事件时的消息处理事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnModifyImmunityCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = e.Parameter != null;
			e.Handled = true;
		}
		private void OnModifyImmunityExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ImmunityModel immunity = e.Parameter as ImmunityModel;
			if (immunity != null) {
				// The form receives the record's own Planned value so it works on the matching
				// list.
				ImmunityForm form = new ImmunityForm(immunity, this, immunity.Planned);
				form.Owner = _view.OwnerWindow;
				form.ShowDialog();
			}
		}
		/// <summary>
		/// 删除免疫事件时的消息处理事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDeleteImmunityCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = e.Parameter != null;
			e.Handled = true;
		}
		private void OnDeleteImmunityExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ImmunityModel immunity = e.Parameter as ImmunityModel;
			if (immunity != null) {
				// The record's Name is placed in the confirmation text; answering No leaves it
				// untouched.
				string caption = "您真的要删除选中的“" + immunity.Name + "”相关信息吗？删除的信息将无法恢复！";
				if (MessageBox.Show(caption, "信息提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) {
					return;
				}
				this.DeleteImmunity(immunity);
			}
		}
		/// <summary>
		/// 免疫事件上移消息处理事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnUpImmunityCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = e.Parameter != null;
			e.Handled = true;
		}
		private void OnUpImmunityExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ImmunityModel immunity = e.Parameter as ImmunityModel;
			if (immunity != null) {
				ICollectionView dataView = null;
				if (immunity.Planned == 1) {
					// The default view is the one shared by bindings to that ItemsSource, so its
					// current position follows what the list shows.
					dataView = CollectionViewSource.GetDefaultView(_view.InImmunityList.ItemsSource);
				}
				else {
					dataView = CollectionViewSource.GetDefaultView(_view.OutImmunityList.ItemsSource);
				}
				// The move starts from the view's current item, so this relies on that item being
				// the record passed as the parameter. When it is already first,
				// MoveCurrentToPrevious returns false and nothing changes. Otherwise the neighbour
				// becomes current and the two are passed to ChangeImmunityIndex.
				if (dataView.MoveCurrentToPrevious()) {
					ImmunityModel data = dataView.CurrentItem as ImmunityModel;
					_view.GetInModel().ChangeImmunityIndex(immunity, data);
					// Refresh makes the view re-read its source after the swap; the next move then
					// steps the current position once more.
					dataView.Refresh();
					dataView.MoveCurrentToPrevious();
				}
			}
		}
		/// <summary>
		/// 免疫事件下移消息处理事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDownImmunityCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = e.Parameter != null;
			e.Handled = true;
		}
		private void OnDownImmunityExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ImmunityModel immunity = e.Parameter as ImmunityModel;
			if (immunity != null) {
				ICollectionView dataView = null;
				if (immunity.Planned == 1) {
					dataView = CollectionViewSource.GetDefaultView(_view.InImmunityList.ItemsSource);
				}
				else {
					dataView = CollectionViewSource.GetDefaultView(_view.OutImmunityList.ItemsSource);
				}
				// Mirror of the up case. At the last item, MoveCurrentToNext returns false and
				// nothing changes.
				if (dataView.MoveCurrentToNext()) {
					ImmunityModel data = dataView.CurrentItem as ImmunityModel;
					_view.GetInModel().ChangeImmunityIndex(immunity, data);
					dataView.Refresh();
					dataView.MoveCurrentToNext();
				}
			}
		}
		/// <summary>
		/// 免疫事件设为完成时的消息处理事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSetImmunityDoneCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			// When the owner is not a MainForm, the event is left unhandled, so the query keeps
			// routing and this handler does not enable the command.
			if (_view.OwnerWindow is MainForm) {
				ConfigModel config = ((MainForm)_view.OwnerWindow).GetConfigModel();
				// Requires a parameter, both KeyPass and ActivationPass, and a non-empty
				// PublishVersion.
				e.CanExecute = e.Parameter != null && (config.KeyPass && config.ActivationPass && (!String.IsNullOrEmpty(config.PublishVersion)));
				e.Handled = true;
			}
		}
		private void OnSetImmunityDoneExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ImmunityModel immunity = e.Parameter as ImmunityModel;
			// This also requires a loaded child, which the CanExecute handler does not check.
			if (immunity != null && _view.GetChild() != null) {
				ImmunityDoneForm form = new ImmunityDoneForm(immunity, _view.GetChild(), this);
				form.Owner = _view.OwnerWindow;
				form.ShowDialog();
			}
		}
		#endregion
	}
}
