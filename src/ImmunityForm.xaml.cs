/*
 * Dialog for adding or editing one immunity plan entry, in-plan or out-of-plan according to the
 * planned flag. It binds an ImmunityModel as DataContext inside a BeginEdit/EndEdit/CancelEdit
 * session and validates five fields. It saves through the ImmunityController, with AddImmunity for
 * a new entry and UpdateImmunity for an existing one. Window_Closed cancels the edit of an
 * existing entry unless the dialog ended with DialogResult true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// ImmunityForm.xaml 的交互逻辑
    /// </summary>
    public partial class ImmunityForm : System.Windows.Window
    {
        private ImmunityModel _immunity;
        private ImmunityController _controller;

        public ImmunityForm(ImmunityController controller, Int32 planned) : this(null, controller, planned) { }

        public ImmunityForm(ImmunityModel immunity, ImmunityController controller, Int32 planned)
        {
            InitializeComponent();

            _immunity = immunity;
            _controller = controller;

            // _immunity keeps the caller's object, which is null for a new entry, and later
            // decides between add and update; the local variable is the object that gets bound.
            if (immunity == null)
            {
                immunity = new ImmunityModel();
                immunity.Planned = (Byte)planned;
                immunity.Default = 1;
                // A new entry gets the next index in its list: with planned 1 and three entries in
                // the in-plan list, Index becomes 4. Any other planned value counts the
                // out-of-plan list instead.
                immunity.Index = planned == 1 ? controller.GetView().GetInModel().Count + 1 : controller.GetView().GetOutModel().Count + 1;
            }
            immunity.BeginEdit();

            String planString = planned == 1 ? "计划内" : "计划外";
            if (_immunity == null) {
                Title = string.Format("添加{0}免疫计划", planString);
            }
            else
            {
                Title = string.Format("修改{0} {1} 的免疫计划", planString, this._immunity.Name);
            }

            this.DataContext = immunity;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 计划年龄
            ImmunityModel immunity = (ImmunityModel)this.DataContext;
            immunity.IsValid("PlanAge", "Name", "Times", "Diseases", "Prompt");

            PlanAgeTextBox.Focus();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Pushes the focused text box's pending text into its binding source, so validation
            // sees the latest input.
            UpdateFocusField();

            ImmunityModel immunity = (ImmunityModel)this.DataContext;

            Int32 result = 0;
            if (!immunity.IsValid("PlanAge", "Name", "Times", "Diseases", "Prompt")) { return; }

            if (_immunity == null)
            {
                result = _controller.AddImmunity(immunity);
                immunity.EndEdit();
            }
            else {
                result = _controller.UpdateImmunity(immunity);

                // A failed update, meaning a result of 0 or less, rolls the entry back to its
                // values from BeginEdit; the dialog still closes with DialogResult true.
                if (result > 0)
                {
                    immunity.EndEdit();
                }
                else
                {
                    immunity.CancelEdit();
                }
            }
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UpdateFocusField() {
            FrameworkElement element = Keyboard.FocusedElement as FrameworkElement;
            // Only an element whose type is exactly TextBox qualifies; subclasses of TextBox are
            // skipped.
            if (element != null && element.GetType() == typeof(TextBox))
            {
                BindingExpression binding = element.GetBindingExpression(TextBox.TextProperty);
                if (binding != null)
                {
                    binding.UpdateSource();
                }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.DataContext = null;
            // DialogResult is null when the window is closed without OK; that counts as a cancel
            // and reverts the edits to an existing entry.
            Boolean isOK = this.DialogResult ?? false;
            if (_immunity != null && isOK == false)
            {
                _immunity.CancelEdit();
            }
        }
    }

}
