/*
 * Lets the user pick one hard disk by serial number and turns that choice into a machine code on
 * the given InputProductKeyModel. The constructor builds one radio button per disk with a
 * non-empty serial, all in one group with the first button checked. OK reads the checked button's
 * serial, combines it with the product code and version through ActivationClientHelper, stores the
 * result on the model and sets DialogResult to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Interaction logic for SelectDiskForm.xaml
    /// </summary>
    public partial class SelectDiskForm : Window
    {
        private InputProductKeyModel _model;

        public SelectDiskForm(InputProductKeyModel model)
        {
            InitializeComponent();

            _model = model;

            InitRadioGroup();
        }

        private void InitRadioGroup()
        {
            bool first = true;

            // Disks without a serial number get no button, so the first checked button is the
            // first disk that has a serial.
            foreach (HardDiskInfo disk in _model.HardDiskList)
            {
                if (!String.IsNullOrEmpty(disk.SerialNumber))
                {
                    // Capacity format #,#,,,. divides by 1000 once per trailing comma. Example:
                    // 500107862016 shows as 500.1 followed by G.
                    string content = String.Format("{0} ({1:#,#,,,.#}G) {2}", disk.ModuleNumber, disk.Capacity, disk.SerialNumber);
                    RadioButton button = CreateRadioButton("DiskGroupRadioButton", content, disk.SerialNumber, first);
                    
                    RadioStackPanel.Children.Add(button);

                    if (first)
                    {
                        first = false;
                    }
                }
            }
        }

        private RadioButton CreateRadioButton(string groupName, string content, string tag, bool isChecked)
        {
            RadioButton button = new RadioButton();

            button.GroupName = groupName;
            button.Content = content;
            // Tag keeps the raw serial so OK can read it back without parsing the label text.
            button.Tag = tag;
            button.IsChecked = isChecked;
            button.Margin = new Thickness(8, 4, 3, 0);
            // The handler is attached after IsChecked is set, so the initial check of the first
            // button does not fire it; Window_Loaded sets the starting OK state instead.
            button.Checked += new RoutedEventHandler(Radio_Checked);

            return button;
        }

        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radio = sender as RadioButton;

            if (radio != null)
            {
                OkButton.IsEnabled = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With no usable disk there are no buttons and OK stays disabled.
            OkButton.IsEnabled = (RadioStackPanel.Children.Count > 0);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            string serialNumber = "";

            // Buttons share one group, so at most one is checked; serialNumber stays empty if none
            // is.
            foreach (UIElement element in RadioStackPanel.Children)
            {
                RadioButton radio = element as RadioButton;
                
                if (radio != null)
                {
                    if (radio.IsChecked == true)
                    {
                        serialNumber = (string)radio.Tag;
                    }
                }
            }
            
            string productCode = ProductKeyClientHelper.GetProductCode();
            string productVersion = ProductKeyClientHelper.GetCurrentProductVersion();

            _model.MachineCode = ActivationClientHelper.CreateMachineCode(productCode, productVersion, serialNumber);

            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the binding context when the window closes.
            DataContext = null;
        }
    }
}
