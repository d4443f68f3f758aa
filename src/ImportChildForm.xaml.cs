/*
 * Window that imports one child's records from an XML file. The constructor builds an
 * ImportChildModel from the children, visit card, milestone and immunity data access objects taken
 * from the config, loads its initial data and binds to it. Selecting a file parses it to check the
 * root element and read the child's id, sex and nickname, then stores the path on the model and
 * the id in the form. The OK button requires a file and a child id, asks before overwriting an
 * existing child, and starts the import. Changes to the model's ImportStatus then drive the
 * buttons, the progress bar and the result messages.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.Xml;
using System.IO;
using System.ComponentModel;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// ImportChildForm.xaml 的交互逻辑
    /// </summary>
    public partial class ImportChildForm : Window
    {
        private ImportChildModel _model;
        /// <summary>
        /// Only SelectButton_Click sets this field, and Guid.Empty means no valid file has been
        /// selected.
        /// </summary>
        private Guid _importChildId;
        private ConfigModel _config;

        public ImportChildForm(ConfigModel config)
        {
            InitializeComponent();

            _config = config;
            IChildrenDAL childrenDAL = DALHelper.GetChildrenDAL(config);
            IVisitCardsDAL visitCardsDAL = DALHelper.GetVisitCardsDAL(config);
            IMilestonesDAL milestonesDAL = DALHelper.GetMilestonesDAL(config);
            IImmunityDAL immunityDAL = DALHelper.GetImmunityDAL(config);
            _model = new ImportChildModel(childrenDAL, visitCardsDAL, milestonesDAL, immunityDAL);
            _model.LoadInitData();
            this.DataContext = _model;

            _model.PropertyChanged += new PropertyChangedEventHandler(Model_PropertyChanged);
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ImportStatus")
            {
                string message = "";
                // Any status outside the four cases leaves the controls as they are.
                switch ((ModelImportStatus)_model.ImportStatus)
                {
                    case ModelImportStatus.Ready:
                        OkButton.IsEnabled = true;
                        CancelButton.IsEnabled = true;
                        ImportProgressBar.IsIndeterminate = false;
                        break;
                    // While importing, both buttons are disabled and the progress bar runs
                    // indeterminate.
                    case ModelImportStatus.Importing:    // 导入中
                        OkButton.IsEnabled = false;
                        CancelButton.IsEnabled = false;
                        ImportProgressBar.IsIndeterminate = true;
                        break;
                    case ModelImportStatus.Finished:    // 导入完成
                        OkButton.IsEnabled = false;
                        CancelButton.IsEnabled = true;
                        ImportProgressBar.IsIndeterminate = false;
                        message = "导入成功";
                        MessageBox.Show(message, "信息提示", MessageBoxButton.OK, MessageBoxImage.Information);
                        // Setting DialogResult to true closes a window opened with ShowDialog and
                        // hands true back to its caller.
                        DialogResult = true;
                        break;
                    case ModelImportStatus.Error:    // 导入出错
                        OkButton.IsEnabled = true;
                        CancelButton.IsEnabled = true;
                        ImportProgressBar.IsIndeterminate = false;
                        // The message puts the model's error code in parentheses before its
                        // description. Both buttons are enabled again so the user can retry.
                        message = string.Format("导入失败！({0}){1}", _model.ErrorCode, _model.ErrorDescription);
                        MessageBox.Show(message, "信息提示", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                }
            }
        }

        public ImportChildModel GetModel()
        {
            return _model;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            string sourceFilePath = SourceFilePathTextBox.Text;

            // 测试文件路径设置是否正确
            string directoryPath =  "";
            // An empty path leaves directoryPath empty, which Directory.Exists reports as missing,
            // so the check below rejects it.
            if(sourceFilePath != "")
            {
                directoryPath = System.IO.Path.GetDirectoryName(sourceFilePath);
            }

            // The path must be non-empty, its folder must exist, and a child id must come from a
            // successful selection. The file itself is not checked again here.
            if(string.IsNullOrEmpty(sourceFilePath) || 
                !System.IO.Directory.Exists(directoryPath) || 
                _importChildId == Guid.Empty)
            {
                MessageBox.Show("请选择导入文件!", "信息提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // An existing child with the same id is overwritten only after the user confirms, and
            // Cancel returns before StartImport.
            if (_model.ChildExists(_importChildId))
            {
                if(MessageBox.Show("该儿童已存在!继续导入将覆盖该儿童信息!\r\n按[确认]按钮继续导入，按[取消]按钮取消导入操作?",
                    "信息提示", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                    return;
            }

            _model.StartImport();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            Guid childId = Guid.Empty;
            string childText = "";
            string sourceFilePath = SourceFilePathTextBox.Text;
            string directoryPath = "";
            if (sourceFilePath != "")
            {
                directoryPath = System.IO.Path.GetDirectoryName(sourceFilePath);
            }
            string fileName = "";
            if (sourceFilePath != "")
            {
                fileName = System.IO.Path.GetFileName(sourceFilePath);
            }

            // The dialog opens in the current file's folder when that folder exists, otherwise in
            // the user's documents folder, and it preselects the current file name.
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            if (sourceFilePath != "" && System.IO.Directory.Exists(directoryPath))
            {
                dialog.InitialDirectory = directoryPath;
            }
            else
            {
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            
            dialog.CheckFileExists = true;
            dialog.FileName = fileName;
            dialog.Filter = "xml文件(*.xml)|*.xml";

            // ShowDialog returns bool?, and the cast treats true as a chosen file.
            if((bool)dialog.ShowDialog())
            {
                string selectFilePath = dialog.FileName;
                string message = "";
                bool result = true;
                if(!string.IsNullOrEmpty(selectFilePath))
                {
                    try
                    {
                        if(System.IO.File.Exists(selectFilePath))
                        {
                            XmlDocument document = new XmlDocument();
                            // With no resolver, loading does not fetch external resources the file
                            // refers to.
                            document.XmlResolver = null;
                            document.Load(selectFilePath);
                            // 根节点
                            result = document.DocumentElement.Name == "growthcurve" ? true : false;
                            // The root element must be named growthcurve, and then the first
                            // element named child anywhere in the document is read.
                            if(result)
                            {
                                // child节点
                                XmlNode childNode = document.SelectSingleNode("//child");
                                result = childNode != null && (childNode is XmlElement) ? true : false;
                                if(result)
                                {
                                    XmlElement childElement = childNode as XmlElement;
                                    // A missing id attribute yields an empty string, on which new
                                    // Guid throws a FormatException, and the catch below turns
                                    // that into a failed selection.
                                    childId = new Guid(childElement.GetAttribute("id"));
                                    string sex = childElement.GetAttribute("sex");
                                    string nickname = childElement.GetAttribute("nickname");
                                    // Sex "1" shows as a boy and any other non-empty value as a
                                    // girl. For example, sex "2" with nickname Lele shows 女孩:Lele.
                                    // An empty id, sex or nickname fails the selection.
                                    if (childId != Guid.Empty && sex.Length > 0 && nickname.Length > 0)
                                        childText = (sex == "1" ? "男孩:" : "女孩:") + nickname;
                                    else
                                        result = false;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception text is appended to the failure message shown below.
                        message = ex.Message;
                        result = false;
                    }

                    

                    // On any failure the path, id and text are all reset, so nothing from the
                    // invalid file is kept.
                    if (!result)
                    {
                        MessageBox.Show("选中的文件不存在或不正确!"+message, "", MessageBoxButton.OK, MessageBoxImage.Information);
                        selectFilePath = "";
                        childId = Guid.Empty;
                        childText = "";
                    }
                    
                    // These assignments run after every non-empty selection and replace the
                    // earlier one, even when the new selection failed.
                    _model.SourceFilePath = selectFilePath;
                    _importChildId = childId;
                    ImportChildInfoTextBox.Text = childText;
                }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing DataContext on close detaches the window's bindings from the model.
            DataContext = null;
        }

    }
}
