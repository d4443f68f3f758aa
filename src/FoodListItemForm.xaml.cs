/*
 * A modal dialog that edits one FoodListItemModel in place. The constructor starts an edit, OK
 * validates and commits it, and closing without a true DialogResult rolls it back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cyriza.WinApp.GrowthCurve
{
    public partial class FoodListItemForm : System.Windows.Window
    {
        /// <summary>
        /// Kept apart from DataContext because Window_Closed clears DataContext before it cancels
        /// the edit.
        /// </summary>
        private FoodListItemModel _item;

        public FoodListItemForm(FoodListItemModel item)
        {
            InitializeComponent();
            _item = item;
            item.BeginEdit();
            DataContext = item;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FoodListItemModel item = (FoodListItemModel)DataContext;
            // Validation runs on load as well as on OK; its return value is not used here.
            item.IsValid();

            FoodGramTextBox.Focus();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // A TextBox pushes Text to its source when it loses focus, and OK may be triggered
            // without moving focus, so the focused box is flushed first so that IsValid sees what
            // was typed.
            UpdateFocusField();

            FoodListItemModel item = (FoodListItemModel)DataContext;
            // When validation fails the dialog stays open and the item stays in edit mode.
            if (!item.IsValid())
                return;

            item.EndEdit();
            // Setting DialogResult closes the window, and Window_Closed then sees true and keeps
            // the edit.
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UpdateFocusField()
        {
            FrameworkElement fe = Keyboard.FocusedElement as FrameworkElement;
            // The check is for the exact TextBox type, so subclasses of TextBox are not flushed.
            if (fe != null && fe.GetType() == typeof(TextBox))
            {
                System.Windows.Data.BindingExpression be = fe.GetBindingExpression(TextBox.TextProperty);
                if (be != null)
                {
                    be.UpdateSource();
                }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.DataContext = null;

            // A null DialogResult counts as false, so any close other than a successful OK cancels
            // the edit.
            bool result = this.DialogResult.HasValue ? this.DialogResult.Value : false;
            if (_item != null && !result)
            {
                _item.CancelEdit();
            }
        }
    }
}
