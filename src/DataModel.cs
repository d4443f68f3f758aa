/*
 * Base for bindable data objects that combines change notification, IDataErrorInfo error reporting
 * and a begin/cancel/end edit cycle. Subclass setters call SetPropertyValue, which assigns the
 * field, runs ValidationProperty and then raises PropertyChanged. Because validation runs before
 * the notification, a bound control reading the error indexer sees errors for the new value.
 * BeginEdit snapshots every [Bindable(true)] property into a HybridDictionary; CancelEdit writes
 * those values back through the public setters, and EndEdit discards them. Errors are kept as a
 * list per property name, and IsValid clears them all before validating again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Threading;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 表示各种数据的抽象基类
    /// </summary>
    public abstract class DataModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Captured once in the constructor and only exposed through the Dispatcher property.
        /// </summary>
        private Dispatcher _dispactcher;             //定义一个线程
        /// <summary>
        /// Backing delegate for the explicitly implemented PropertyChanged event; it is null while
        /// nobody subscribes, which OnPropertyChanged checks.
        /// </summary>
        private PropertyChangedEventHandler _propertyChangedEvent;//定义一个值改变事件
        private ModelState _modelState;
        /// <summary>
        /// Maps property names to the values snapshotted by BeginEdit; it is null outside an edit,
        /// and both CancelEdit and EndEdit reset it to null.
        /// </summary>
        private HybridDictionary _oldState;

        //用来存放验证错误
        private Dictionary<string, List<ValidationErrArgs>> _validationError;

        //当前是否编辑模式
        private bool _isEditing;

        /// <summary>
        /// 初始化DataModel实例
        /// </summary>
        public DataModel()
        {
            // Dispatcher.CurrentDispatcher returns the calling thread's dispatcher and creates one
            // if that thread has none, so the model is tied to whichever thread constructs it.
            _dispactcher = Dispatcher.CurrentDispatcher;
            // Assigned through the property, so a notification is raised only if Invalid differs
            // from the enum's default value; no handler can be attached yet at this point.
            State = ModelState.Invalid;
        }

        #region Public method
        /// <summary>
        /// 获取UI线程
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return _dispactcher; }
        }

        /// <summary>
        /// 获取或设置当前的状态
        /// </summary>
        public ModelState State
        {
            get { return _modelState; }
            set
            {
                // Equal assignments are ignored, so listeners are never notified without a change.
                if (value != _modelState)
                {
                    _modelState = value;
                    OnPropertyChanged("State");
                }
            }
        }
        #endregion

        #region Check Method
        [Conditional("DEBUG")]
        private void VerifyProperty(string propertyName)
        {
            Type type = GetType();
            PropertyInfo info = type.GetProperty(propertyName);
        }

        [Conditional("Debug")]
        protected void VerifyCalledOnUIThread()
        {
        }
        #endregion

        #region Edit Handler
        /// <summary>
        /// 从缓存中获取以前的内容
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <returns>以前保存的属性值</returns>
        public object GetValueFromOldState(string propertyName)
        {
            // Returns null both outside an edit and for names that were not snapshotted, so a
            // stored null cannot be told apart from a missing entry.
            if (OldState != null && OldState.Contains(propertyName))
            {
                return OldState[propertyName];
            }

            return null;
        }

        /// <summary>
        /// 获取一个HybridDictionary实例，用于存储编辑时的初始状态
        /// </summary>
        protected virtual HybridDictionary OldState
        {
            get { return _oldState; }
        }

        protected virtual bool IsEditing
        {
            get { return _isEditing; }
        }

        /// <summary>
        /// 开始编辑状态，把原来的状态保存到OldState中
        /// </summary>
        public virtual void BeginEdit()
        {
            // A fresh dictionary is created each time, so calling BeginEdit again discards the
            // earlier snapshot and starts from the current values.
            _oldState = new HybridDictionary();
            PropertyDescriptorCollection infoCollection =
                TypeDescriptor.GetProperties(this);
            foreach (PropertyDescriptor info in infoCollection)
            {
                // Only properties marked [Bindable(true)] are stored, so unmarked properties are
                // neither saved here nor restored by CancelEdit.
                if (info.Attributes.Contains(BindableAttribute.Yes))
                {
                    _oldState[info.Name] = info.GetValue(this);
                }
            }

            // IsEditing gates the base validation and the editing-only setter logic in subclasses,
            // so both stay inactive until this point.
            _isEditing = true;
        }

        /// <summary>
        /// 取消编辑状态，把状态恢复成OldState中保存的状态
        /// </summary>
        public virtual void CancelEdit()
        {
            // Cancelling without a prior BeginEdit only clears the editing flag.
            if (_oldState != null)
            {
                Type type = GetType();
                // Each value is written back through its public setter, so a restore raises
                // PropertyChanged and runs validation. Because _isEditing is still true during
                // this loop, editing-only setter logic also runs.
                foreach (DictionaryEntry entry in _oldState)
                {
                    string propertyName = entry.Key.ToString();
                    PropertyInfo info = type.GetProperty(propertyName);
                    // A name that GetProperty cannot find is skipped.
                    if (info != null)
                        info.SetValue(this, entry.Value, null);
                }
                _oldState = null;
            }

            _isEditing = false;
        }

        /// <summary>
        /// 结束编辑状态
        /// </summary>
        public virtual void EndEdit()
        {
            // Keeps the current values and drops the snapshot without raising any notification.
            _oldState = null;
            _isEditing = false;
        }
        #endregion

        #region Error Handler
        /// <summary>
        /// 获取一个指示验证错误的对象
        /// </summary>
        protected Dictionary<string, List<ValidationErrArgs>> ValidationError
        {
            get 
            {
                // Created on first use. Every member reaches it through this property except
                // IsValid, which clears the field directly only if it already exists.
                if (_validationError == null)
                {
                    _validationError = new Dictionary<string, List<ValidationErrArgs>>();
                }
                return _validationError; 
            }
        }

        /// <summary>
        /// 添加属性的验证错误
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="e">错误的参数</param>
        protected void AddValidationError(string propertyName, ValidationErrArgs e)
        {
            List<ValidationErrArgs> list;
            // Covers both a missing key and a key that holds a null list; in the second case the
            // null is replaced in place.
            if (!ValidationError.ContainsKey(propertyName) || ValidationError[propertyName] == null)
            {
                list = new List<ValidationErrArgs>();
                if (ValidationError.ContainsKey(propertyName))
                {
                    ValidationError[propertyName] = list;
                }
                else
                {
                    ValidationError.Add(propertyName, list);
                }
            }
            else
            {
                list = ValidationError[propertyName];
            }
            // Errors accumulate, so validating a property twice without removing its errors in
            // between keeps both entries.
            list.Add(e);
            // Raising the property's own name makes bindings with ValidatesOnDataErrors re-read
            // the indexer and show the new error.
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// 移除属性的验证错误
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected void RemoveValidationError(string propertyName)
        {
            // Removing an absent name does nothing. No notification is raised here; when this runs
            // from SetPropertyValue, the notification that follows validation refreshes the
            // binding.
            if (!ValidationError.ContainsKey(propertyName))
            {
                return;
            }
            ValidationError.Remove(propertyName);
        }

        /// <summary>
        /// 验证所有的属性
        /// </summary>
        protected void ValidationAllProperty()
        {
            // Uses the same [Bindable(true)] filter as BeginEdit, so only properties that take
            // part in editing are validated.
            PropertyDescriptorCollection infoCollection =
                TypeDescriptor.GetProperties(this);
            foreach (PropertyDescriptor info in infoCollection)
            {
                if (info.Attributes.Contains(BindableAttribute.Yes))
                {
                    ValidationProperty(info.Name);
                }
            }
        }

        protected virtual void ValidationProperty(string propertyName)
        {
            // Outside an edit the base leaves existing errors untouched. Overrides call this first
            // and then add their own errors.
            if (!IsEditing) return;
            // Clears the property's old errors so that re-validation starts from an empty list for
            // that name.
            RemoveValidationError(propertyName);
        }

        /// <summary>
        /// 判断当前数据是否成功
        /// </summary>
        /// <returns>如果数据成功，则返回true,否则返回false</returns>
        public bool IsValid()
        {
            // Passes null as the array itself, which IsValid treats as a request to validate every
            // bindable property.
            return IsValid(null);
        }

        /// <summary>
        /// 判断当前数据是否成功
        /// </summary>
        /// <param name="propertyNames">指定验证的属性</param>
        /// <returns>如果数据成功，则返回true,否则返回false</returns>
        public bool IsValid(params string[] propertyNames)
        {
            bool result = false;
            // Clears the errors of every property, not only the named ones, so after a partial
            // check only the named properties can be reported as invalid.
            if( _validationError != null)
                _validationError.Clear();

            if (propertyNames == null)
            {
                ValidationAllProperty();
            }
            else
            {
                foreach (var item in propertyNames)
                {
                    ValidationProperty(item);
                }
            }

            // A key is only added together with an error, so any key at all means the model is
            // invalid.
            if (ValidationError.Count == 0)
            {
                result = true;
            }
            else
            {
                result = false;
                // Notifies Error so that a binding to the summary string refreshes. A passing
                // check raises nothing here.
                OnPropertyChanged("Error");
            }

            return result;
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// 当值更改时触发的事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChangedEvent += value; }
            remove { _propertyChangedEvent -= value; }
        }

        /// <summary>
        /// 当值更改时调用
        /// </summary>
        /// <param name="propertyName">更改的属性名</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Handlers run synchronously on the calling thread; the stored Dispatcher is not used.
            if (_propertyChangedEvent != null)
            {
                _propertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 设置变量里的value值
        /// </summary>
        /// <param name="propertyName">属性名</param>
        /// <param name="currentValue">当前值</param>
        /// <param name="newValue">新值</param>
        protected void SetPropertyValue(string propertyName, ref string currentValue, string newValue)
        {
            // String != compares by value, so assigning an equal string is ignored.
            if (newValue != currentValue)
            {
                currentValue = newValue;
                ValidationProperty(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// 设置泛型变量里的值
        /// </summary>
        /// <typeparam name="T">泛型参数</typeparam>
        /// <param name="propertyName">属性名</param>
        /// <param name="currentValue">当前值</param>
        /// <param name="newValue">新值</param>
        protected void SetPropertyValue<T>(string propertyName, ref T currentValue, T newValue)
        {
            // Two nulls count as equal. A non-nullable value type is never null here, so it goes
            // straight to Equals.
            if (currentValue == null && newValue == null)
            {
                return;
            }

            // Example: a double? field holding 5 that is set to 5 returns here, while 5 set to
            // null falls through because newValue is null.
            if (currentValue != null && newValue != null && currentValue.Equals(newValue))
            {
                return;
            }

            // Validation runs before the notification, so the error indexer already reflects the
            // new value when bindings query it again.
            currentValue = newValue;
            ValidationProperty(propertyName);
            OnPropertyChanged(propertyName);
        }
        #endregion

        #region IDataErrorInfo Members
        /// <summary>
        /// 所有的错误信息
        /// </summary>
        public string Error
        {
            get
            {
                // Each error adds its description line followed by a blank line.
                StringBuilder exceptionBuilder = new StringBuilder(4096);

                foreach (string key in ValidationError.Keys)
                {
                    List<ValidationErrArgs> list = ValidationError[key];
                    if (list != null)
                    {
                        foreach (ValidationErrArgs arg in list)
                        {
                            if (arg != null)
                            {
                                exceptionBuilder.AppendLine(arg.ErrorDescription);
                            }
                            // The blank line is appended even when the error entry itself is null.
                            exceptionBuilder.AppendLine();
                        }
                    }
                }
                // AppendLine writes Environment.NewLine, which is \r\n on Windows, so removing
                // four characters drops the final two line breaks. Example: one error "A" builds
                // "A\r\n\r\n", which is five characters, and returns "A". An empty builder, or a
                // single null entry (two characters), is returned unchanged.
                if (exceptionBuilder.Length > 4)
                {
                    exceptionBuilder.Length -= 4;
                }
                return exceptionBuilder.ToString();
            }
        }

        /// <summary>
        /// 某一个属性的错误
        /// </summary>
        /// <param name="propertyName">指定的属性名称</param>
        public string this[string propertyName]
        {
            get
            {
                StringBuilder exceptionBuilder = new StringBuilder(1024);
                // An unknown name yields an empty string, which WPF reads as no error for that
                // property.
                if (ValidationError.ContainsKey(propertyName))
                {
                    List<ValidationErrArgs> list = ValidationError[propertyName];
                    if (list != null)
                    {
                        foreach (ValidationErrArgs arg in list)
                        {
                            if (arg != null)
                            {
                                exceptionBuilder.AppendLine(arg.ErrorDescription);
                            }
                            exceptionBuilder.AppendLine();
                        }
                    }
                }
                // Applies the same trimming as Error, but only to this property's errors.
                if (exceptionBuilder.Length > 4)
                {
                    exceptionBuilder.Length -= 4;
                }
                return exceptionBuilder.ToString();
            }
        }
        #endregion
    }
}
