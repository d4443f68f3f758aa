/*
 * Wires the add, modify and delete child commands to handlers, and forwards search arguments to
 * the children model behind the view. The handlers either open a ChildForm dialog or delete
 * through that model. SetView must run before any other public method, because each of them
 * reaches the view through _view. Adding is capped by CheckChildrenCount according to the
 * configured PublishVersion. Modify and delete are enabled only when the command parameter is a
 * ChildModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    public class ChildrenController
    {
        /// <summary>
        /// Set only by SetView; every other method dereferences it without a null check.
        /// </summary>
        private ChildrenView _view;

        public ChildrenController()
        {

        }

        public void SetView(ChildrenView view)
        {
            _view = view;
        }

        public ChildrenView GetView()
        {
            return _view;
        }

        public void LoadCommandBinding()
        {
            _view.CommandBindings.Add(new CommandBinding(
                GrowthCurveCommands.AddChild, OnAddChildExecuted));
            _view.CommandBindings.Add(new CommandBinding(
                GrowthCurveCommands.ModifyChild, OnModifyChildExecuted, OnModifyChildCanExecuted));
            _view.CommandBindings.Add(new CommandBinding(
                GrowthCurveCommands.DeleteChild, OnDeleteChildExecuted, OnDeleteChildCanExecuted));
        }

        /// <summary>
        /// Binds only AddChild on the main window, so the command can also be handled when it is
        /// raised from main-window elements outside this view, using the same handler and count
        /// cap.
        /// </summary>
        public void LoadParentCommandBinding(MainForm parent)
        {
            parent.CommandBindings.Add(new CommandBinding(
                GrowthCurveCommands.AddChild, OnAddChildExecuted));
        }

        public void LoadData()
        {
            // Passes null for all three search arguments, unlike the overload below that forwards
            // caller values.
            _view.GetChildren().LoadChildren(null, null, null);
        }

        private bool CheckChildrenCount(int allowCount)
        {
            int currentCount = _view.GetChildren().GetChildrenCount();

            // The cap compares with >=, so with a cap of 2 and 2 children already stored, the
            // message is shown and the add is blocked.
            if (currentCount >= allowCount)
            {
                MessageBox.Show(string.Format("当前版本最多可加入 {0} 名儿童，无法继续加入。", allowCount),
                    "信息提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
            }

            return true;
        }

        public void LoadData(string searchKey, string searchValue, string preciseSearch)
        {
            _view.GetChildren().LoadChildren(searchKey, searchValue, preciseSearch);
        }

        public void OnAddChildExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // "1" caps the list at 20 children and "2" has no cap. Any other value, including
            // null, falls to default and caps it at 2.
            switch (_view.GetConfig().PublishVersion)
            {
                case "1":
                    if (!CheckChildrenCount(20))
                    {
                        return;
                    }
                    break;
                case "2":
                    break;
                default:
                    if (!CheckChildrenCount(2))
                    {
                        return;
                    }
                    break;
            }

            // The dialog gets this controller and is owned by the view's window, so ShowDialog
            // blocks until it closes.
            ChildForm win = new ChildForm(this);
            win.Owner = _view.OwnerWindow;
            win.ShowDialog();
        }

        private void OnModifyChildCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Handled stops the query from routing further, so the command is enabled exactly when
            // the parameter is a ChildModel.
            e.CanExecute = (e.Parameter is ChildModel);
            e.Handled = true;
        }

        public void OnModifyChildExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ChildModel child = e.Parameter as ChildModel;
            if (child != null)
            {
                ChildForm win = new ChildForm(child, this);
                win.Owner = _view.OwnerWindow;
                // Only a true dialog result refreshes the default collection view over the list's
                // ItemsSource, so edits show in the list; Cancel leaves it untouched.
                if (win.ShowDialog() == true)
                {
                    ICollectionView view = CollectionViewSource.GetDefaultView(_view.ChildrenList.ItemsSource);
                    view.Refresh();
                }
            }
        }

        private void OnDeleteChildCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (e.Parameter is ChildModel);
            e.Handled = true;
        }

        public void OnDeleteChildExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ChildModel child = e.Parameter as ChildModel;
            if (child != null)
            {
                // The prompt names the child's NickName, and only OK leads to deletion.
                if (MessageBox.Show("将要删除“" + child.NickName + "”的所有相关数据，确认要删除吗？", "信息提示",
                    MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    _view.GetChildren().DeleteChild(child);
                }
            }
        }
    }
}
