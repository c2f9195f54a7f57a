/*
 * Sends the current split-question result, a folder holding word.xml, either to a course folder or
 * to a material library folder. The constructor fills a material tree and a numbered course list,
 * and choosing a course loads that course's tag tree. Each upload button checks the selection and
 * LoginInfo state, reads every questionUrl node from word.xml, and runs the matching uploader on a
 * thread-pool thread through a delegate's BeginInvoke. The completion callback passes the outcome
 * back through the Dispatcher, stops the waiting animation and shows a success or failure panel.
 * On success the window closes itself after three seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace WpfWord
{
    /// <summary>
    /// UploadForm.xaml 的交互逻辑
    /// </summary>
    public partial class UploadForm : Window
    {
        /// <summary>
        /// Holds the grade and subject choice for the material tree and performs material uploads.
        /// It is built from the grade and subject ids passed to this window.
        /// </summary>
        private UploadSuCaiKu usck;
        private UploadYouKe uyk;

        //声明一个委托。
        public delegate string UploadKCBEventHandler(XmlNodeList xnList, tagList_obj folder, courseList_obj item, string fileToUpload);
        /// <summary>
        /// Kept in a field because the completion callback must call EndInvoke on the same delegate
        /// instance that began the call.
        /// </summary>
        UploadKCBEventHandler myKCBDelegate;
        //声明一个委托。
        public delegate string UploadSCKEventHandler(XmlNodeList xnList, string gradeID, string subjectID, string fileToUpload, string nodeCode, string userId, string GUID, string folderID);
        UploadSCKEventHandler mySCKDelegate;

        public UploadForm(string gid, string sjid)
        {
            InitializeComponent();
            usck = new UploadSuCaiKu(gid, sjid);
            uyk = new UploadYouKe();

            //素材库目录
            treeMaterial.ItemsSource = usck.Initsck();
            //课程目录//课程名称
            List<courseList_obj> courseList = uyk.Inityk();
            // With no courses, only the message is shown and the list stays unbound, so no
            // selection event fires and the tag tree stays empty.
            if (courseList == null || courseList.Count < 1)
            {
                ListGridMsg.Visibility = Visibility.Visible;
                return;
            }
            int courseNo = 1;
            foreach (courseList_obj item in courseList)
            {
                // Pads the number to two digits for display: course 3 gets "03", course 12 gets
                // "12". Numbering starts at 1 and follows list order.
                if (courseNo < 10)
                {
                    item.num = "0" + courseNo.ToString();
                }
                else
                {
                    item.num = courseNo.ToString();
                }
                courseNo++;
            }
            listCourseName.ItemsSource = courseList;
            // Selecting the first entry raises kc_SelectionChanged, which loads the first course's
            // tag tree without a click.
            listCourseName.SelectedIndex = 0;
        }

        /**
         * 选中课程名称
         */
        private void kc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //courseId树状目录名称
            courseList_obj item = (courseList_obj)listCourseName.SelectedItem;
            // Fetches the tag tree of the selected course by its uuid. A null or empty result
            // clears the tree and shows the placeholder message instead.
            List<tagList_obj> kcmlList = uyk.GetTreeTagName(item.uuid);
            if (kcmlList == null || kcmlList.Count < 1)
            {
                treeGridMsg.Visibility = Visibility.Visible;
                treeTagName.ItemsSource = null;
                return;
            }

            // Hidden rather than Collapsed, so the message keeps its space in the layout.
            treeGridMsg.Visibility = Visibility.Hidden;
            treeTagName.ItemsSource = kcmlList;
        }

        /*
         * 选中课程内容
         */
        private void kcml_Selected(object sender, RoutedEventArgs e)
        {
        }

        /**
         * 上传课程包点击按钮
         */
        private void Button_Click_Upload(object sender, RoutedEventArgs e)
        {
            //课程目录
            tagList_obj folder = treeTagName.SelectedItem as tagList_obj;
            // A course folder must be chosen in the tree. The course itself is whatever the list
            // has selected.
            if (folder == null)
            {
                MyMessageBox dlog = new MyMessageBox("提示",
                    "请选择课程目录后上传", 0);
                dlog.Title = "提示";
                dlog.ShowDialog();
                return;
            }
            //课程包
            courseList_obj item = (courseList_obj)listCourseName.SelectedItem;

            if (LoginInfo.fileToUpload == null)
            {
                MyMessageBox dlog = new MyMessageBox("提示",
                    "未检测到切题结果，请先切题再上传", 0);
                dlog.Title = "提示";
                dlog.ShowDialog();
                return;
            }

            XmlDocument doc = new XmlDocument();
            // fileToUpload is a directory, and the word.xml inside it lists the split questions.
            // The XPath collects questionUrl elements at any depth, and zero matches means there
            // is nothing to upload.
            doc.Load(LoginInfo.fileToUpload + "/word.xml");
            XmlNodeList xnList = doc.SelectNodes("//questionUrl");
            if (xnList.Count > 0)
            {
                // The overlay and animation start before the background call so progress is
                // visible. Only the completion callback stops them.
                Loading.Visibility = Visibility.Visible;
                AnimationStart();

                myKCBDelegate = new UploadKCBEventHandler(uyk.UploadFilesKCB);
                //定义一个AsyncCallback代理,当异步操作完成时,调用此代理  
                AsyncCallback myCallBack = new AsyncCallback(AsyncCallbackImplKCB);
                //开始异步调用  
                myKCBDelegate.BeginInvoke(xnList, folder, item, LoginInfo.fileToUpload, myCallBack, null);
            }
            else
            {
                MyMessageBox dlog = new MyMessageBox("提示",
                    "未检测到切题结果，请重新切题后上传", 0);
                dlog.Title = "提示";
                dlog.ShowDialog();
            }
        }

        /// <summary>
        /// This runs off the UI thread, so every control change goes through the Dispatcher.
        /// An exception raised by the uploader counts as a failure. Only the exact string "success"
        /// counts as success. Any other value shows the failure panel and leaves the window open.
        /// </summary>
        public void AsyncCallbackImplKCB(IAsyncResult ar)
        {
            string result;
            try
            {
                result = myKCBDelegate.EndInvoke(ar);
            }
            catch (Exception ex)
            {
                //上传抛出的异常在此线程上重新抛出，按失败显示
                result = ex.Message;
            }
            if (result == "success")
            {
                // This flag is written on the worker thread before dispatching. Only the control
                // changes are marshaled to the UI thread.
                LoginInfo.success = 1;
                this.Dispatcher.BeginInvoke(
                (new Action(() =>
                {
                    AnimationStop();
                    Loading.Visibility = Visibility.Collapsed;
                    UpdateSuccess.Visibility = Visibility.Visible;//完成
                    // Runs inside the Dispatcher action, so the DispatcherTimer is created on the
                    // UI thread and its Tick also fires there.
                    StartCloseTimer();
                })));
            }
            else
            {
                this.Dispatcher.BeginInvoke(
                    (new Action(() =>
                    {
                        AnimationStop();
                        Loading.Visibility = Visibility.Collapsed;
                        UpdateFailed.Visibility = Visibility.Visible;//失败
                    })));
            }
        }

        /**
         * 上传素材库点击按钮
         */
        private void Button_Click_SCK(object sender, RoutedEventArgs e)
        {
            // A material upload needs grade data in LoginInfo and a real grade and subject. An
            // empty string or "-1" counts as not chosen.
            if (LoginInfo.grade.Count == 0)
            {
                MyMessageBox dlog = new MyMessageBox("提示",
                    "没有找到素材库信息", 0);
                dlog.Title = "提示";
                dlog.ShowDialog();
                return;
            }
            if (usck.subjectId == "" || usck.gradeId == "" || usck.subjectId == "-1" || usck.gradeId == "-1")
            {
                MyMessageBox dlog = new MyMessageBox("提示",
                    "请选择年级和学科后再上传", 0);
                dlog.Title = "提示";
                dlog.ShowDialog();
                return;
            }
            if (LoginInfo.fileToUpload == null)
            {
                MyMessageBox dlog = new MyMessageBox("提示",
                    "未检测到切题结果，请先切题再上传", 0);
                dlog.Title = "提示";
                dlog.ShowDialog();
                return;
            }
            materialList_obj folder = treeMaterial.SelectedItem as materialList_obj;
            if (folder == null)
            {
                MyMessageBox dlog = new MyMessageBox("提示",
                    "请选择素材库目录后上传", 0);
                dlog.Title = "提示";
                dlog.ShowDialog();
                return;
            }
            string folderID = "";
            // A null folderId is sent to the uploader as an empty string.
            if (folder.folderId != null)
            {
                folderID = folder.folderId;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(LoginInfo.fileToUpload + "/word.xml");
            XmlNodeList xnList = doc.SelectNodes("//questionUrl");
            if (xnList.Count > 0)
            {
                Loading.Visibility = Visibility.Visible;
                AnimationStart();

                mySCKDelegate = new UploadSCKEventHandler(usck.UploadFilesSCK);
                //定义一个AsyncCallback代理,当异步操作完成时,调用此代理  
                AsyncCallback myCallBack = new AsyncCallback(AsyncCallbackImplSCK);
                //开始异步调用  
                mySCKDelegate.BeginInvoke(xnList, usck.gradeId, usck.subjectId, LoginInfo.fileToUpload,
                    LoginInfo.nodeCode, LoginInfo.userId, LoginInfo.GUID, folderID, myCallBack, null);
            }
            else
            {
                MyMessageBox dlog = new MyMessageBox("提示",
                    "未检测到切题结果，请重新切题后上传", 0);
                dlog.Title = "提示";
                dlog.ShowDialog();
            }
        }

        /// <summary>
        /// Follows the same flow as AsyncCallbackImplKCB but ends the material-library delegate. An
        /// exception shows the failure panel, and only "success" sets LoginInfo.success and
        /// schedules closing.
        /// </summary>
        public void AsyncCallbackImplSCK(IAsyncResult ar)
        {
            string result;
            try
            {
                result = mySCKDelegate.EndInvoke(ar);
            }
            catch (Exception ex)
            {
                //上传抛出的异常在此线程上重新抛出，按失败显示
                result = ex.Message;
            }
            if (result == "success")
            {
                LoginInfo.success = 1;
                this.Dispatcher.BeginInvoke(
                (new Action(() =>
                {
                    AnimationStop();
                    Loading.Visibility = Visibility.Collapsed;
                    UpdateSuccess.Visibility = Visibility.Visible;//完成
                    StartCloseTimer();
                })));
            }
            else
            {
                this.Dispatcher.BeginInvoke(
                    (new Action(() =>
                    {
                        AnimationStop();
                        Loading.Visibility = Visibility.Collapsed;
                        UpdateFailed.Visibility = Visibility.Visible;//失败
                    })));
            }
        }

        /**
         * 取消按钮
         */
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The cancel button and the close button both just close the window.
            Close();
        }

        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        #region 3秒钟自动关闭
        private void StartCloseTimer()
        {
            // Each success creates a new local timer, and TimerTick gets it back through sender.
            DispatcherTimer closeTimer = new System.Windows.Threading.DispatcherTimer();
            closeTimer.Interval = TimeSpan.FromSeconds(3.0);
            closeTimer.Tick += new EventHandler(TimerTick);
            closeTimer.Start();
        }
        private void TimerTick(object sender, EventArgs e)
        {
            DispatcherTimer closeTimer = (DispatcherTimer)sender;
            // Stopping the timer and removing the handler makes the tick run once, so Close is
            // called only once.
            closeTimer.Stop();
            closeTimer.Tick -= new EventHandler(TimerTick);
            Close();
        }
        #endregion

        #region 等待动画
        private void AnimationStart()
        {
            // Both methods look up the same "sBoard" resource, so Stop acts on the storyboard that
            // Begin started.
            Storyboard sBoard = (Storyboard)this.Resources["sBoard"];
            sBoard.Begin();
        }

        private void AnimationStop()
        {
            Storyboard sBoard = (Storyboard)this.Resources["sBoard"];
            sBoard.Stop();
        }
        #endregion

    }
}
