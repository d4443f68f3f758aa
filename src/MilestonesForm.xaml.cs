/*
 * Dialog that confirms one motor-development milestone on a shared milestones model. The
 * constructor puts the model into edit mode, fills a checklist and a description for the chosen
 * type, and binds the date picker two-way to that type's observed-date property. OK is enabled
 * only while every checklist box is ticked, and clicking it validates just that date before
 * closing with a true DialogResult. On close, the edit is ended or rolled back according to
 * DialogResult, and the type's observed flag is then written as 1 or 2.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 身体发育里程碑窗口
    /// </summary>
    public partial class MilestonesForm : Window
    {
        //私有类型
        private MilestoneType _type;

        /// <summary>
        /// Shared with the caller; the form edits this instance in place.
        /// </summary>
        private MilestonesModel _milestones;

        /// <summary>
        /// 初始化 MilestonesForm 类的新实例
        /// </summary>
        public MilestonesForm(MilestoneType type, MilestonesModel milestones)
        {
            //初始化窗口
            InitializeComponent();

            //对成员赋值
            this._type = type;
            _milestones = milestones;

            //根据类型显示标题
            this.Title = GetMilestonesCaption(type);

            //将单元处于编辑状态
            milestones.BeginEdit();


            // Rebuilds the checklist for the type. The OK button's state is recomputed from these
            // boxes whenever one is toggled.
            CreateCheckList(type);
            //显示说明
            this.DescriptionTextBlock.Text = GetDescriptionHelper(type);

            //实例化 值对象
            Binding binding = new Binding(GetDateBindingPath(type));
            // Binds to the model through an explicit Source rather than DataContext, so clearing
            // DataContext on close leaves this binding attached.
            binding.Source = milestones;
            binding.Mode = BindingMode.TwoWay;
            binding.Converter = new DateToStringConverter();
            // With ValidatesOnDataErrors the picker shows the model's indexer text for this
            // property; ValidatesOnExceptions also reports exceptions thrown by the converter or
            // the setter.
            binding.ValidatesOnDataErrors = true;
            binding.ValidatesOnExceptions = true;
            // BeginEdit has already run, so the snapshot was taken before any change made through
            // this binding.
            this.DateTextBox.SetBinding(DatePicker.SelectedDateProperty, binding);
        }

        #region Helper methods

        /// <summary>
        /// 根据里程碑类型，返回对应的描述信息
        /// </summary>
        /// <param name="type">里程碑类型</param>
        /// <returns>里程碑描述信息</returns>
        private string GetDescriptionHelper(MilestoneType type)
        {
            // An unlisted type leaves the description empty.
            string description = string.Empty;

            switch (type)
            {
                case MilestoneType.SittingWithoutSupport:
                    description = "儿童开始学会平衡身体和头部。将儿童放在合适坐着的位置，最好给他/她一个用双手拿着的玩具，防止他/她使用胳膊支撑身体。";
                    break;
                case MilestoneType.StandingWithAssistance:
                    description = "这是迈向直立行走的第一步。儿童双手扶着支撑物，身体的重量主要放在双腿上，身体不要挨着支撑物。支撑物的高度最好达到儿童的胃的位置。";
                    break;
                case MilestoneType.CrawlingWithHandAndKnees:
                    description = "这是更有效率的使用手和膝盖匍匐移动的阶段。站在儿童前面1.2到1.5米处，可以手里拿着玩具吸引儿童的注意力，让他/她爬行到自己的位置。";
                    break;
                case MilestoneType.WalkingWithAssistance:
                    description = "让儿童双手扶着支撑物站立，在儿童的前面，最好拿着玩具吸引儿童的注意力，让他/她扶着支撑物行走。支撑物的高度最好达到儿童的胃的位置。";
                    break;
                case MilestoneType.StandingAlone:
                    description = "儿童向您展示平衡身体并使用脚持续站立的能力。您可以先扶着儿童站立在一个平坦的地方，松开双手，让儿童保持站立姿势。";
                    break;
                case MilestoneType.WalkingAlone:
                    description = "儿童向您展示平衡身体并向前移动的能力。让儿童站立在没有支撑物的平坦位置，站在儿童前面1.2到1.5米处，鼓励他/她走到您的位置。";
                    break;
                default:
                    break;
            }
            return description;
        }

        /// <summary>
        /// 根据里程碑类型，返回对应的对期属性
        /// </summary>
        /// <param name="type">里程碑类型</param>
        /// <returns>里程碑日期属性</returns>
        private string GetDateBindingPath(MilestoneType type)
        {
            // The returned name serves both as the binding path and as the only name passed to
            // IsValid, so the two always refer to the same property. An unlisted type yields an
            // empty string.
            string date = string.Empty;

            switch (type)
            {
                case MilestoneType.SittingWithoutSupport:
                    date = "SittingwsObservedDate";
                    break;
                case MilestoneType.StandingWithAssistance:
                    date = "StandingwaObservedDate";
                    break;
                case MilestoneType.CrawlingWithHandAndKnees:
                    date = "CrawlinghkObservedDate";
                    break;
                case MilestoneType.WalkingWithAssistance:
                    date = "WalkingwaObservedDate";
                    break;
                case MilestoneType.StandingAlone:
                    date = "StandingObservedDate";
                    break;
                case MilestoneType.WalkingAlone:
                    date = "WalkingObservedDate"; ;
                    break;
                default:
                    break;
            }
            return date;
        }
        /// <summary>
        /// 根据里程碑类型，返回对应的标题
        /// </summary>
        /// <param name="type">里程碑类型</param>
        /// <returns>里程碑的标题</returns>
        private string GetMilestonesCaption(MilestoneType type)
        {
            // An unlisted type leaves the window title empty.
            string captor = string.Empty;
            switch (type)
            {
                case MilestoneType.SittingWithoutSupport:
                    captor = "坐直";
                    break;
                case MilestoneType.StandingWithAssistance:
                    captor = "站立(有支撑)";
                    break;
                case MilestoneType.CrawlingWithHandAndKnees:
                    captor = "爬行(用手和膝盖)";
                    break;
                case MilestoneType.WalkingWithAssistance:
                    captor = "行走(有支撑)";
                    break;
                case MilestoneType.StandingAlone:
                    captor = "站立";
                    break;
                case MilestoneType.WalkingAlone:
                    captor = "行走";
                    break;
                default:
                    break;
            }
            return captor;
        }

        /// <summary>
        /// 初始化观察日期，为空时设为当前日期。
        /// </summary>
        /// <param name="type">里程碑类型</param>
        private void InitMeasureData(MilestoneType type)
        {
            // Fills only a date that is still null, so a date recorded earlier is kept.
            // DateTime.Now includes the time of day. This runs from Window_Loaded, after
            // BeginEdit, so the default date is written during the edit.
            switch (type)
            {
                case MilestoneType.SittingWithoutSupport:
                    if (_milestones.SittingwsObservedDate == null)
                    {
                        _milestones.SittingwsObservedDate = DateTime.Now;
                    }
                    break;
                case MilestoneType.StandingWithAssistance:
                    if (_milestones.StandingwaObservedDate == null)
                    {
                        _milestones.StandingwaObservedDate = DateTime.Now;
                    }
                    break;
                case MilestoneType.CrawlingWithHandAndKnees:
                    if (_milestones.CrawlinghkObservedDate == null)
                    {
                        _milestones.CrawlinghkObservedDate = DateTime.Now;
                    }
                    break;
                case MilestoneType.WalkingWithAssistance:
                    if (_milestones.WalkingwaObservedDate == null)
                    {
                        _milestones.WalkingwaObservedDate = DateTime.Now;
                    }
                    break;
                case MilestoneType.StandingAlone:
                    if (_milestones.StandingObservedDate == null)
                    {
                        _milestones.StandingObservedDate = DateTime.Now;
                    }
                    break;
                case MilestoneType.WalkingAlone:
                    if (_milestones.WalkingObservedDate == null)
                    {
                        _milestones.WalkingObservedDate = DateTime.Now;
                    }
                    break;
                default:
                    break;
            }
        }

        private void CreateCheckList(MilestoneType type)
        {
            // Cleared first, so calling this again does not add a second set of boxes.
            CheckListStackPanel.Children.Clear();

            switch (type)
            {
                case MilestoneType.SittingWithoutSupport:
                    CheckListStackPanel.Children.Add(CreateCheckBox("儿童的头部是笔直的。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("没有使用手或胳膊平衡或支撑身体。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("笔直坐着至少保持 10 秒钟。"));
                    break;
                case MilestoneType.StandingWithAssistance:
                    CheckListStackPanel.Children.Add(CreateCheckBox("儿童保持直立的姿势。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("使用双手扶着支撑物，身体没有依靠着支撑物。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("他/她的腿支撑着身体大部分重量。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("保持直立的姿势至少 10 秒钟。"));
                    break;
                case MilestoneType.CrawlingWithHandAndKnees:
                    CheckListStackPanel.Children.Add(CreateCheckBox("手和脚交替有规律的向前或向后移动。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("儿童的肚子没有挨着平面。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("连续移动至少三次。"));
                    break;
                case MilestoneType.WalkingWithAssistance:
                    CheckListStackPanel.Children.Add(CreateCheckBox("儿儿童保持身体直立。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("儿童斜着移动时，使用双手或单手扶着支撑物。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("一只脚向前移动时，另一只脚支撑身体的部分重量。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("保持这种姿势移动至少五步。"));
                    break;
                case MilestoneType.StandingAlone:
                    CheckListStackPanel.Children.Add(CreateCheckBox("儿童保持身体直立。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("儿童的双腿支撑着身体 100% 的重量。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("保持直立至少 10 秒钟。"));
                    break;
                case MilestoneType.WalkingAlone:
                    CheckListStackPanel.Children.Add(CreateCheckBox("儿童保持身体直立。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("一只脚向前移动时，另一只脚支撑身体的大部分重量。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("行走时没有与任何支撑物接触。"));
                    CheckListStackPanel.Children.Add(CreateCheckBox("独立行走至少五步。"));
                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Each box starts unchecked, so OK stays disabled until the user ticks every box.
        /// </summary>
        private CheckBox CreateCheckBox(string description)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.Content = description;
            checkBox.Margin = new Thickness(8, 4, 3, 0);

            // Both events share one handler that re-checks the whole panel, so unticking a box
            // disables OK again.
            checkBox.Checked += CheckBox_Checked;
            checkBox.Unchecked += CheckBox_Checked;
            return checkBox;
        }
        #endregion

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            bool isAllCheck = true;
            // Children that are not CheckBoxes are ignored, and an empty panel leaves isAllCheck
            // true.
            foreach (var item in CheckListStackPanel.Children)
            {
                CheckBox checkBox = item as CheckBox;
                // A null IsChecked (indeterminate) counts as not ticked.
                if (checkBox != null
                    && (checkBox.IsChecked == null || checkBox.IsChecked.Value == false))
                {
                    isAllCheck = false;
                }
            }

            // Example: three boxes with two ticked give false; ticking the third raises Checked
            // and gives true.
            this.OkButton.IsEnabled = isAllCheck;
        }
        /// <summary>
        /// 设置对象里的状态
        /// </summary>
        /// <param name="state">状态</param>
        private void SetMilestoneState(bool state)
        {
            // Without a model there is no flag to write.
            if (_milestones == null) return;
            switch (_type)
            {
                case MilestoneType.SittingWithoutSupport:
                    // 1 is written for a confirmed milestone and 2 otherwise; this method writes
                    // no other value to any flag.
                    _milestones.SittingwsObserved = state ? (byte)1 : (byte)2;
                    break;
                case MilestoneType.StandingWithAssistance:
                    _milestones.StandingwaObserved = state ? (byte)1 : (byte)2;
                    break;
                case MilestoneType.CrawlingWithHandAndKnees:
                    _milestones.CrawlinghkObserved = state ? (byte)1 : (byte)2;
                    break;
                case MilestoneType.WalkingWithAssistance:
                    _milestones.WalkingwaObserved = state ? (byte)1 : (byte)2;
                    break;
                case MilestoneType.StandingAlone:
                    _milestones.StandingObserved = state ? (byte)1 : (byte)2;
                    break;
                case MilestoneType.WalkingAlone:
                    _milestones.WalkingObserved = state ? (byte)1 : (byte)2;
                    break;
                default:
                    break;
            }
        }

        #region Event Handler
        /// <summary>
        /// 加载成功时执行此事件
        /// </summary>
        /// <param name="sender">引发事件的 Window 实例</param>
        /// <param name="e">事件的参数</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts disabled because no box is ticked yet, and CheckBox_Checked only runs on
            // later toggles.
            this.OkButton.IsEnabled = false;
            InitMeasureData(_type);
        }

        /// <summary>
        /// 点击OK时执行此事件
        /// </summary>
        /// <param name="sender">引发事件的 Button 实例</param>
        /// <param name="e">事件的参数</param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Pushes the focused text box's value into the model first, so validation sees text
            // that its binding has not yet written back.
            UpdateFocusField();

            // Only this milestone's date is checked, and IsValid clears the errors of every other
            // property first.
            string[] list = new string[]{GetDateBindingPath(_type)};

            if (!_milestones.IsValid(list))
            {
                // On failure the window stays open and DialogResult remains unset.
                return;
            }
            // Setting DialogResult on a window shown with ShowDialog closes it, which leads to
            // Window_Closed.
            DialogResult = true;
        }

        /// <summary>
        /// 点击取消时执行此事件
        /// </summary>
        /// <param name="sender">引发事件的 Button 实例</param>
        /// <param name="e">事件的参数</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// 更新当前焦点元素
        /// </summary>
        private void UpdateFocusField()
        {
            FrameworkElement element = Keyboard.FocusedElement as FrameworkElement;
            // The exact type match means controls derived from TextBox are not handled.
            if (element != null && element.GetType() == typeof(TextBox))
            {
                // Only the Text binding is flushed; other properties bound on the same box are
                // not.
                BindingExpression exp = element.GetBindingExpression(TextBox.TextProperty);
                if (exp != null)
                {
                    exp.UpdateSource();
                }
            }
        }

        /// <summary>
        /// 关闭时执行此处理方法
        /// </summary>
        /// <param name="sender">引发事件的 Window 实例</param>
        /// <param name="e">事件的参数</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears DataContext before the model is updated; the date binding keeps its explicit
            // Source.
            this.DataContext = null;
            // Any DialogResult other than true, including null when the window closes without one,
            // counts as not confirmed.
            bool state = DialogResult == true ? true : false;
            if(state)
            {
                _milestones.EndEdit();
            }
            else
            {
                // Rolls the snapshotted properties back to their values at the constructor's
                // BeginEdit.
                _milestones.CancelEdit();
            }
            // Written after EndEdit or CancelEdit, so the rollback does not undo it; a dialog that
            // is not confirmed leaves 2 on the model.
            SetMilestoneState(state);
        }
        #endregion
    }
}
