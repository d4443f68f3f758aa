/*
 * Dialog that edits one ImmunityModel in place: the constructor starts an edit and binds the
 * model, and OK validates three fields and saves through the controller. OK then commits or rolls
 * back the edit and closes the window with a true result. Closing any other way rolls the edit
 * back in Window_Closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Cyriza.WinApp.GrowthCurve
{
  /// <summary>
  /// Interaction logic for ImmunityDoneForm.xaml
  /// </summary>
  public partial class ImmunityDoneForm : Window
  {
    private ImmunityModel _immunity;
    private ChildModel _child;
    private ImmunityController _controller;

    public ImmunityDoneForm(ImmunityModel immunity, 
                            ChildModel child,
                            ImmunityController controller)
    {
      InitializeComponent();
      _immunity = immunity;
      _child = child;
      _controller = controller;
      // The edit starts before ChildID is set and before binding, so both the child link and the
      // user's changes fall inside one edit.
      _immunity.BeginEdit();
      _immunity.ChildID = child.ID;
      this.DataContext = immunity;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {

    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
      // A bound TextBox pushes its text to the model on lost focus by default, so the focused box
      // is flushed here before validation reads the model.
      UpdateFocusField();
      ImmunityModel current = this.DataContext as ImmunityModel;
      Int32 result = 0;
      // On failure the method returns with the edit still open and the dialog still showing.
      if (!current.IsValid("Done", "DoneDate", "Remark"))
      {
        return;
      }
      result = _controller.UpdateImmunityRelation(current);
      if (result > 0)
      {
        current.EndEdit();
      }
      else
      {
        current.CancelEdit();
      }
      // This is set after either EndEdit or CancelEdit, so Window_Closed sees true and does not
      // cancel a second time.
      this.DialogResult = true;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {

    }

    private void UpdateFocusField()
    {
      FrameworkElement element = Keyboard.FocusedElement as FrameworkElement;
      // The exact-type test skips controls derived from TextBox.
      if (element != null && element.GetType() == typeof(TextBox))
      {
        BindingExpression be = element.GetBindingExpression(TextBox.TextProperty);
        if (be != null)
        {
          be.UpdateSource();
        }
      }
    }

    private void Window_Closed(object sender, EventArgs e)
    {
      DataContext = null;
      // A null DialogResult counts as false, so closing by the title bar or Cancel rolls the edit
      // back.
      if (_immunity != null && !(DialogResult.HasValue ? DialogResult.Value : false))
      {
        _immunity.CancelEdit();
      }
    }

  }
}
