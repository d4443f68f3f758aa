/*
 * A dialog for adding or editing a child's visit card. The constructor picks the card, creating
 * one with defaults when none is passed, and calls BeginEdit on it. OK pushes the focused text
 * box's pending value into its binding, validates, then adds or updates the card through the
 * controller's view. A new card is then selected and scrolled into view in the list. Closing
 * without a true DialogResult rolls back edits to an existing card.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Interaction logic for VisitCardForm.xaml
    /// </summary>
    public partial class VisitCardForm : Window
    {
        /// <summary>
        /// Null means add mode; it stays null even after the constructor builds a new card, and
        /// later branches rely on that.
        /// </summary>
        private VisitCardModel _visitCard = null;
        private ChildModel _child = null;

        private VisitCardsController _controller = null;

        public VisitCardForm(ChildModel child, VisitCardsController controller)
            : this(null, child, controller)
        {

        }
        public VisitCardForm(VisitCardModel visitCard, ChildModel child, VisitCardsController controller)
        {
            InitializeComponent();

            _visitCard = visitCard;
            _child = child;
            _controller = controller;

            if (visitCard == null)
            {
                visitCard = new VisitCardModel(Guid.NewGuid(),
                                child.ID,
                                DateTime.Now,
                                (DateTime.Now - child.BirthDate).Days > 365 * 2 ? (byte)1 : (byte)2,
                                (byte)2);
                visitCard.Child = child;
            }

            // Edits from here can be undone by CancelEdit in the OK or Closed handlers.
            visitCard.BeginEdit();

            if (_visitCard == null)
            {
                Title = "添加 " + child.NickName + " 的成长卡片";
            }
            else
            {
                Title = "修改 " + child.NickName + " 的成长卡片";
            }

            BirthDateTextBlock.DataContext = child;

            this.DataContext = visitCard;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            VisitCardModel visitCard = (VisitCardModel)this.DataContext;
            visitCard.IsValid();
            MeasureDateTextBox.Focus();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // A button click may leave focus in a text box whose binding updates on lost focus, so
            // its value is pushed before validation.
            UpdateFocusField();

            VisitCardModel visitCard = (VisitCardModel)this.DataContext;

            int result = 0;

            // An invalid card returns without setting DialogResult, so the window stays open.
            if (!visitCard.IsValid())
                return;

            if (_visitCard == null)
            {
                result = _controller.GetView().GetVisitCards().AddVisitCard(visitCard);

                // A new card's edit is ended even when the add returns zero.
                visitCard.EndEdit();

                if (result > 0)
                {
                    _controller.GetView().VisitCardList.SelectedItem = visitCard;
                    _controller.GetView().VisitCardList.ScrollIntoView(visitCard);
                }
            }
            else
            {
                result = _controller.GetView().GetVisitCards().UpdateVisitCard(visitCard);

                if (result > 0)
                {
                    visitCard.EndEdit();
                }
                else
                {
                    // A failed update restores the card's values from before BeginEdit.
                    visitCard.CancelEdit();
                }
            }

            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void UpdateFocusField()
        {
            FrameworkElement focusedControl = Keyboard.FocusedElement as FrameworkElement;

            // The exact type check leaves out controls derived from TextBox.
            if (focusedControl != null && focusedControl.GetType() == typeof(TextBox))
            {
                BindingExpression b = focusedControl.GetBindingExpression(TextBox.TextProperty);

                if (b != null)
                {
                    b.UpdateSource();
                }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            BirthDateTextBlock.DataContext = null;
            this.DataContext = null;

            // DialogResult is null or false when the window is closed any way other than through
            // OK.
            if (_visitCard != null && !(DialogResult ?? false))
            {
                _visitCard.CancelEdit();
            }
        }
    }
}
