/*
 * Dialog that exports one child's records to an XML file the user chooses. The constructor builds
 * an ExportChildModel from four data-access objects made from the config, loads the child's data
 * and binds the model as DataContext. SelectButton_Click writes the chosen path to the model, and
 * OkButton_Click checks the path text and calls StartExport. Model_PropertyChanged reacts to each
 * ExportStatus change by setting the button and progress-bar state and reporting success or
 * failure.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using System.IO;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// ExportChildForm.xaml 的交互逻辑
    /// </summary>
    public partial class ExportChildForm : Window
    {
        private ExportChildModel _model;
        private ChildModel _child;
        private ConfigModel _config;

        public ExportChildForm(ChildModel child, ConfigModel config)
        {
            InitializeComponent();

            this._child = child;
            this._config = config;
            IChildrenDAL childDal = DALHelper.GetChildrenDAL(config);
            IVisitCardsDAL visitDal = DALHelper.GetVisitCardsDAL(config);
            IMilestonesDAL milestoneDal = DALHelper.GetMilestonesDAL(config);
            IImmunityDAL immunityDal = DALHelper.GetImmunityDAL(config);

            _model = new ExportChildModel(childDal, visitDal, milestoneDal, immunityDal);
            _model.LoadInitData(child.ID);
            this.DataContext = _model;

            // The handler is attached after LoadInitData returns, so status changes raised during
            // that call itself do not reach Model_PropertyChanged.
            _model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Model_PropertyChanged);

        }

        /// <summary>
        /// Only ExportStatus changes are acted on; every other property change is ignored.
        /// </summary>
        private void Model_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == "ExportStatus")
            {
                String msg = "";
                // ExportStatus is cast to EnumExportStatus, and a value matching none of the four
                // cases leaves the controls as they are; while exporting, both buttons are
                // disabled so neither can be pressed mid-run.
                switch ((EnumExportStatus)this._model.ExportStatus) {
                    case EnumExportStatus.Ready:
                        OkButton.IsEnabled = true;
                        CancelButton.IsEnabled = true;
                        ExportProgressBar.IsIndeterminate = false;
                        break;
                    case EnumExportStatus.Exporting:
                        OkButton.IsEnabled = false;
                        CancelButton.IsEnabled = false;
                        ExportProgressBar.IsIndeterminate = true;
                        break;
                    case EnumExportStatus.ExportSuccessed:
                        OkButton.IsEnabled = false;
                        CancelButton.IsEnabled = true;
                        ExportProgressBar.IsIndeterminate = false;
                        msg = "导出成功";
                        MessageBox.Show(msg, "信息提示", MessageBoxButton.OK, MessageBoxImage.Information);
                        // Setting DialogResult closes the dialog, and ShowDialog returns true to
                        // the caller.
                        this.DialogResult = true;
                        break;
                    case EnumExportStatus.ExportError:
                        OkButton.IsEnabled = true;
                        CancelButton.IsEnabled = true;
                        ExportProgressBar.IsIndeterminate = false;
                        // The message shows ErrorCode in parentheses followed by ErrorDescription;
                        // the window stays open with OK enabled again so the export can be
                        // retried.
                        msg = String.Format("导出失败！({0}){1}", _model.ErrorCode, _model.ErrorDescription);
                        MessageBox.Show(msg, "信息提示", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                }
            }
        }

        public ExportChildModel GetModel() {
            return this._model;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A Sex value of 1 selects the boy label, and any other value selects the girl label;
            // the nickname follows it.
            ChildInfoTextBox.Text = (_child.Sex == 1 ? "男孩:" : "女孩:") + _child.NickName;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            String exportFilePath = DestinationFilePathTextBox.Text;
            String exportDir = "";
            if (exportFilePath != "") {
                exportDir = Path.GetDirectoryName(exportFilePath);
            }

            // The path must be non-empty and its directory must exist. A bare file name gives an
            // empty directory and a root gives null, and Directory.Exists is false for both, so
            // such input is rejected.
            if (String.IsNullOrEmpty(exportFilePath) || !Directory.Exists(exportDir))
            {
                MessageBox.Show("请选择导出文件的保存位置!", "信息提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            _model.StartExport();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            String exportFilePath = DestinationFilePathTextBox.Text;
            String exportDir = "";
            if (exportFilePath != "") {
                exportDir = Path.GetDirectoryName(exportFilePath);
            }

            // The suggested name is the sex prefix, the nickname, a fixed suffix, today's date as
            // yyyy-MM-dd and the .xml extension.
            String defaultFileName = (_child.Sex == 1 ? "男孩_" : "女孩_")  + _child.NickName + "的数据" + DateTime.Now.ToString("yyyy-MM-dd") + ".xml";
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // The dialog starts in the current path's directory if that directory exists, and
            // otherwise in the user's documents folder.
            if (exportFilePath != "" && Directory.Exists(exportDir)) {
                saveFileDialog.InitialDirectory = exportDir;
            }
            else{
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            saveFileDialog.CheckFileExists = false;
            saveFileDialog.FileName = defaultFileName;
            saveFileDialog.Filter = "xml文件(*.xml)|*.xml";

            // ShowDialog returns bool?, and the cast treats it as non-null; only a confirmed,
            // non-empty file name reaches DestinationFilePath, so cancelling keeps the earlier
            // path.
            if ((bool)saveFileDialog.ShowDialog())
            {
                string filename = saveFileDialog.FileName;
                if (!String.IsNullOrEmpty(filename))
                {
                    _model.DestinationFilePath = filename;
                }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing DataContext detaches the window's bindings from the model once the dialog
            // has closed.
            this.DataContext = null;
        }
    }
}
