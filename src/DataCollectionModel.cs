/*
 * Base for collections that UI elements bind to. It keeps the dispatcher of the constructing
 * thread and a State value. Changing State raises PropertyChanged for "State" and then the
 * StateChanged event. Derived collections, such as FoodCollectionModel, load data on worker
 * threads and use this Dispatcher to apply results and State changes on the owning thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Diagnostics;

namespace Cyriza.WinApp.GrowthCurve
{
    public abstract class DataCollectionModel<T> : ObservableCollection<T>
    {
        private Dispatcher _dispactcher;
        private ModelState _modelState;
        private EventHandler _stateChangedEvent;

        public DataCollectionModel()
        {
            // The dispatcher belongs to the thread that runs the constructor, so instances should
            // be created on the UI thread that binds to them.
            _dispactcher = Dispatcher.CurrentDispatcher;
            this.State = ModelState.Invalid;
        }

        public Dispatcher Dispatcher
        {
            get { return _dispactcher; }
        }

        public ModelState State
        {
            get
            {
                return _modelState;
            }
            set
            {
                // Events fire only on a real change; assigning the current state again raises
                // nothing.
                if (value != _modelState)
                {
                    _modelState = value;
                    
                    this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("State"));

                    OnStateChanged();
                }
            }
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only when the
        /// Debug symbol is defined.
        /// </summary>
        [Conditional("Debug")]
        protected void VerifyCalledOnUIThread()
        {
        }

        public event EventHandler StateChanged
        {
            add
            {
                this._stateChangedEvent += value;
            }

            remove
            {
                this._stateChangedEvent -= value;
            }
        }

        /// <summary>
        /// Derived classes may override this; an override must call the base to keep StateChanged
        /// subscribers notified.
        /// </summary>
        protected virtual void OnStateChanged()
        {
            if (this._stateChangedEvent != null)
            {
                this._stateChangedEvent(this, EventArgs.Empty);
            }
        }
    }
}
