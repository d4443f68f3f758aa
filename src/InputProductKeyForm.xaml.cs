/*
 * Shows a product-key activation dialog bound to an InputProductKeyModel and turns the model's two
 * status codes into pass or fail icons. The constructor loads the two icons, subscribes to the
 * model's PropertyChanged, loads the model's initial data, and only then makes the model the
 * DataContext. Clicking OK first pushes the focused text box's pending text into the model, asks
 * the model to validate, and goes on only when both statuses are 1. It then saves to the registry,
 * marks the shared ConfigModel as passed and closes with DialogResult true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.ComponentModel;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// InputProductKeyForm.xaml 的交互逻辑
    /// </summary>
    public partial class InputProductKeyForm : Window
    {
        private InputProductKeyModel _model;
        private BitmapImage _passImage;
        private BitmapImage _nopassImage;
        private ConfigModel _config;
        public InputProductKeyForm(ConfigModel config)
        {
            // InitializeComponent must run before ProductKeyImage and ActivationCodeImage are
            // touched, because it is what assigns those named elements.
            InitializeComponent();
            InitImageSource();
            ProductKeyImage.Source = null;
            ActivationCodeImage.Source = null;
            _config = config;

            _model = new InputProductKeyModel();
            // Subscribing before LoadInitData lets any status change raised during loading update
            // the icons at once.
            _model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Model_PropertyChanged);
            _model.LoadInitData();
            this.DataContext = _model;

        }

        #region 私有方法
        private void InitImageSource()
        {
            string uriPath = "pack://application:,,,/Images/CheckPass.png";
            Uri uriSource = new Uri(uriPath, UriKind.Absolute);
            _passImage = new BitmapImage();
            _passImage.BeginInit();
            // OnLoad reads the whole image during EndInit rather than waiting until it is first
            // displayed.
            _passImage.CacheOption = BitmapCacheOption.OnLoad;
            _passImage.UriSource = uriSource;
            _passImage.EndInit();

            uriPath = "pack://application:,,,/Images/CheckNoPass.png";
            uriSource = new Uri(uriPath, UriKind.Absolute);
            _nopassImage = new BitmapImage();
            _nopassImage.BeginInit();
            _nopassImage.CacheOption = BitmapCacheOption.OnLoad;
            _nopassImage.UriSource = uriSource;
            _nopassImage.EndInit(); 
        }

        #endregion

        #region 事件

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Status 0 clears the icon, 1 shows the pass image and 2 the fail image; any other
            // value leaves the current icon as it is.
            if (e.PropertyName == "ProductKeyStatus")
            {
                switch (_model.ProductKeyStatus)
                {
                    case 0:
                        ProductKeyImage.Source = null;
                        break;
                    case 1:
                        ProductKeyImage.Source = _passImage;
                        break;
                    case 2:
                        ProductKeyImage.Source = _nopassImage;
                        break;
                }
            }

            if (e.PropertyName == "ActivationCodeStatus")
            {
                switch (_model.ActivationCodeStatus)
                {
                    case 0:
                        ActivationCodeImage.Source = null;
                        break;
                    case 1:
                        ActivationCodeImage.Source = _passImage;
                        break;
                    case 2:
                        ActivationCodeImage.Source = _nopassImage;
                        break;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // A TextBox binding normally updates its source only when the box loses focus, so
            // without this step a value typed just before clicking OK would not reach the model.
            UpdateFocusField();
            _model.IsValid();
            // The result of IsValid is ignored; the two status codes alone decide whether
            // activation proceeds.
            if (_model.ProductKeyStatus != 1 || _model.ActivationCodeStatus != 1)
            {
                return;
            }
            MessageBox.Show("恭喜您，激活成功！", "信息提示", MessageBoxButton.OK, MessageBoxImage.Information);
            _model.SaveToRegistry();
            _config.KeyPass = true;
            _config.ActivationPass = true;
            _config.PublishVersion = _model.PublishVersion;
            // Setting DialogResult closes a window that was shown with ShowDialog.
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UpdateFocusField()
        {
            FrameworkElement element = Keyboard.FocusedElement as FrameworkElement;
            // The exact type comparison means controls derived from TextBox are not flushed.
            if (element != null && element.GetType() == typeof(TextBox))
            {
                BindingExpression e = element.GetBindingExpression(TextBox.TextProperty);
                if (e != null)
                {
                    e.UpdateSource();
                }
            }
        }

        private void SelectMachineCodeTextBox_Click(object sender, RoutedEventArgs e)
        {
            // The selection form gets this same model instance, so whatever it sets is visible
            // here.
            SelectDiskForm form = new SelectDiskForm(_model);
            form.Owner = this;
            form.ShowDialog();
        }



        #endregion

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing DataContext detaches the bindings from the model once the window is closed.
            this.DataContext = null;
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            GrowthCurveHelper.ShowHelp("HowToBuyGC");
        }


    }
}
