/*
 * Adds a child or edits an existing one. The window always binds to a ChildModel inside a
 * BeginEdit session. OK validates, then either adds the model or updates it through the
 * controller's view. Closing without a true DialogResult rolls an existing child back with
 * CancelEdit. A picked image is copied into an Images folder beside the assembly under a GUID
 * name. _newImageFileName tracks that copy so it can be deleted if the edit is abandoned or fails.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Win32;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Interaction logic for ChildForm.xaml
    /// </summary>
    public partial class ChildForm : Window
    {
        #region Private fields 
        /// <summary>
        /// Holds the constructor argument unchanged, so null here means insert mode and non-null
        /// means update mode for the rest of the window's life.
        /// </summary>
        private ChildModel _child;
        private ChildrenController _controller;
        /// <summary>
        /// File name, not a path, of the image copied during this session, or null; the handlers
        /// delete it whenever it is replaced or discarded.
        /// </summary>
        private string _newImageFileName;
        #endregion

        #region Constructors

        public ChildForm(ChildrenController controller)
            : this(null, controller)
        { }

        public ChildForm(ChildModel chi, ChildrenController controller)
        {
            this.InitializeComponent();

            this._child = chi;
            this._controller = controller;

            if (chi == null)
            {
                // A new child starts with a fresh Guid, an empty nick name, the current time and
                // Sex.Female.
                chi = new ChildModel(Guid.NewGuid(), string.Empty, DateTime.Now, (byte)Sex.Female);
            }

            // Starts the edit session; CancelEdit later restores this state, and
            // GetValueFromOldState reads the previous image name from it.
            chi.BeginEdit();

            if (_child == null)
                this.Title = "加入儿童";
            else
                this.Title = "修改 " + chi.NickName + " 的基本信息";

            this.DataContext = chi;
        }
        #endregion

        #region Event Handlers

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ChildModel chi = (ChildModel)this.DataContext;
            // Runs validation once as the window opens; the return value is ignored.
            chi.IsValid();
            LastNameTextBox.Focus();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {

            // A TextBox's Text binding pushes to its source by default only when focus is lost, so
            // the field still being typed in is flushed first; otherwise IsValid and the save
            // would miss its last text.
            UpdateFocusField();


            ChildModel chi = (ChildModel)this.DataContext;
            int result = 0;

            #region 输入有效性验证
            // Invalid input returns without setting DialogResult, so the dialog stays open for
            // correction.
            if (!chi.IsValid())
                return;
            #endregion

            if (_child == null)//insert
            {
                // EndEdit follows whatever AddChild returns; the new child is only selected and
                // scrolled into view when the result is above zero.
                result = _controller.GetView().GetChildren().AddChild(chi);

                chi.EndEdit();

                if (result > 0)
                {
                    _controller.GetView().ChildrenList.SelectedItem = chi;
                    _controller.GetView().ChildrenList.ScrollIntoView(chi);
                }
            }
            else//update
            {
                // A result above zero counts as success and commits the edit; anything else rolls
                // it back.
                result = _controller.GetView().GetChildren().UpdateChild(chi);

                if (result > 0)
                {
                    if (!string.IsNullOrEmpty(this._newImageFileName) || chi.ImageName == null)
                    {
                        // After a successful update with a newly chosen or a deleted image, the
                        // previous image file is deleted; it is read from the pre-edit state
                        // because ImageName already holds the new name.
                        object oldImageName = chi.GetValueFromOldState("ImageName");
                        string fileName = oldImageName == null ? null : oldImageName.ToString();

                        GrowthCurveHelper.DeleteImageFile(fileName);
                    }

                    chi.EndEdit();
                }
                else
                {
                    // The model no longer refers to the image copied this session, so that copy is
                    // deleted too.
                    chi.CancelEdit();

                    GrowthCurveHelper.DeleteImageFile(this._newImageFileName);
                }
            }
            // Set after both insert and update once validation passed; it closes the dialog, and
            // Window_Closed then skips its rollback.
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {

        }

        #endregion

        #region 辅助函数

        /// <summary>
        /// 保证数据完整性
        /// </summary>
        private void UpdateFocusField()
        {
            FrameworkElement element = Keyboard.FocusedElement as FrameworkElement;

            // The exact-type test means subclasses of TextBox are not flushed.
            if (element != null && element.GetType() == typeof(TextBox))
            {
                BindingExpression expression = element.GetBindingExpression(TextBox.TextProperty);

                if (expression != null)
                {
                    expression.UpdateSource();
                }
            }
        }

        #endregion

        private void ChangeImageButton_Click(object sender, RoutedEventArgs e)
        {
            ChildModel chi = this.DataContext as ChildModel;

            // Copies the chosen file to Images with a new name made of a GUID plus the original
            // extension, e.g. "photo.png" becomes "<guid>.png", so copies never collide.
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.CheckFileExists = true;
            dlg.Filter = "图像文件(*.gif;*.jpg;*.jpg*;*.png;*.bmp;*.tif)|*.gif;*.jpg;*.jpg*;*.png;*.bmp;*.tif";

            if (dlg.ShowDialog().Value)
            {
                try
                {
                    string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    string imagePath = path + "/Images/";

                    // The Images folder is created on first use.
                    if (!System.IO.Directory.Exists(imagePath)) System.IO.Directory.CreateDirectory(imagePath);

                    string extensionName = System.IO.Path.GetExtension(dlg.FileName);
                    extensionName = Guid.NewGuid().ToString() + extensionName;

                    string sourcefile = imagePath + extensionName;

                    // Any failure while copying or deleting falls into the empty catch, leaving
                    // ImageName and _newImageFileName as they were.
                    System.IO.File.Copy(dlg.FileName, sourcefile, true);

                    // The previous copy from this session is discarded, so at most one unsaved
                    // copy exists.
                    GrowthCurveHelper.DeleteImageFile(this._newImageFileName);

                    chi.ImageName = extensionName;
                    this._newImageFileName = extensionName;
                }
                catch { }
            }
        }



        private void ChildImage_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ChildModel chi = this.DataContext as ChildModel;

            // Marking the event handled suppresses the context menu when there is no image to view
            // or delete.
            if (string.IsNullOrEmpty(chi.ImageName))
            {
                e.Handled = true;
            }
        }

        private void DeleteChildImageMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ChildModel chi = this.DataContext as  ChildModel;
            // Only an image copied in this session is deleted at once; the saved image is deleted
            // when OK saves the edit, so cancelling keeps it.
            GrowthCurveHelper.DeleteImageFile(this._newImageFileName);
            this._newImageFileName = null;

            // A null ImageName makes a later successful OK delete the previously saved image file.
            chi.ImageName = null;
        }

        private void ViewChildImageMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ChildModel chi = this.DataContext as ChildModel;

            if (!string.IsNullOrEmpty(chi.ImageName))
            {
                GrowthCurveHelper.ShowFile("Images\\" + chi.ImageName);
            }
        }

        /// <summary>
        /// 关闭后，清空DataContext，防止内存泄露
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.DataContext = null;

            // DialogResult is null when the window is closed without OK, e.g. by its title bar,
            // and counts as false.
            bool b = this.DialogResult.HasValue ? this.DialogResult.Value : false;

            // Only edits of an existing child are rolled back here; a new child's model is simply
            // discarded. An image copied in this session is deleted in both modes.
            if (b == false)
            {
                if (this._child != null)
                {
                    this._child.CancelEdit();
                }

                GrowthCurveHelper.DeleteImageFile(this._newImageFileName);
            }
        }
    }
}
