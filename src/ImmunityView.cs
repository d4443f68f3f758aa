/*
 * A WPF control that shows two immunity collections in two lists, each sorted ascending by Index,
 * and reloads them through a controller when the bound child changes. SetModelController must be
 * called first: it stores the collections and controller, registers this view with the controller
 * and binds the lists. A child change loads data at once if the control is visible; otherwise a
 * dirty flag defers the load to the Loaded event.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Cyriza.WinApp.GrowthCurve;

namespace Cyriza.WinApp.GrowthCurve
{
    public partial class ImmunityView : UserControl
    {
        ImmunityCollectionModel _inImmunityCollection;
        ImmunityCollectionModel _outImmunityCollection;
        ChildModel _child;
        ImmunityController _controller;
        /// <summary>
        /// Set when the child changes while the control is hidden; cleared by every LoadImmunity
        /// call.
        /// </summary>
        bool _isDirty = false;

        public ImmunityView()
        {
            InitializeComponent();
        }

        public void SetModelController(ImmunityCollectionModel inImmunityCollection, ImmunityCollectionModel outImmunityCollection, ImmunityController controller)
        {
            this._inImmunityCollection = inImmunityCollection;
            this._outImmunityCollection = outImmunityCollection;
            this._controller = controller;
            // The controller is given this view before LoadCommandBinding runs.
            this._controller.SetView(this);

            this._controller.LoadCommandBinding();

            this.InImmunityList.ItemsSource = this._inImmunityCollection;
            this.OutImmunityList.ItemsSource = this._outImmunityCollection;

            // The sort is applied to the default collection view, so the lists display in Index
            // order without the collection itself being reordered.
            ICollectionView inview = CollectionViewSource.GetDefaultView(this.InImmunityList.ItemsSource);
            inview.SortDescriptions.Add(new SortDescription("Index", ListSortDirection.Ascending));

            ICollectionView outview = CollectionViewSource.GetDefaultView(this.OutImmunityList.ItemsSource);
            outview.SortDescriptions.Add(new SortDescription("Index", ListSortDirection.Ascending));
        }

        public ImmunityCollectionModel GetInModel()
        {
            return this._inImmunityCollection;
        }

        public ImmunityCollectionModel GetOutModel()
        {
            return this._outImmunityCollection;
        }

        public ChildModel GetChild()
        {
            return this._child;
        }

        public ImmunityController GetController()
        {
            return this._controller;
        }

        public Window OwnerWindow
        {
            get { return Window.GetWindow(this); }
        }

        private void LoadImmunity()
        {
            // If SetModelController has not run, nothing loads, but the dirty flag is still
            // cleared below.
            if (this._inImmunityCollection != null && this._outImmunityCollection != null && this._controller != null)
            {
                // With no child, ClearData is called instead of loading by the child's ID.
                if (this._child != null)
                {
                    this._controller.LoadData(this._child.ID);
                }
                else
                {
                    this._controller.ClearData();
                }
            }
            this._isDirty = false;
        }

        private void ImmunityUI_Loaded(object sender, RoutedEventArgs e)
        {
            // A Loaded event with no pending child change does nothing.
            if (this.IsVisible && this._isDirty)
            {
                LoadImmunity();
            }
        }

        private void ImmunityUI_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // 'as' yields null for any DataContext that is not a ChildModel, which counts as a
            // change away from a non-null child; setting the same child again does nothing.
            ChildModel c = this.DataContext as ChildModel;
            if (c != this._child)
            {
                this._child = c as ChildModel;
                if (this.IsVisible)
                {
                    LoadImmunity();
                }
                else
                {
                    this._isDirty = true;
                }
            }
        }
    }
}
