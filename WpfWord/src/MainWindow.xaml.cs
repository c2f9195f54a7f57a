/*
 * Runs the client's steps. Login fills LoginInfo, the alias list and the grade box, and choosing a
 * grade fills the subject box. Split asks for a .docx and runs the engine on a worker thread into
 * WordTst, then the month folder, then a new GUID folder, all under the working directory.
 * ShowResult rebuilds the result panels from the engine's output. Upload opens UploadForm with the
 * selected grade and subject codes.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using LitJson;
using Microsoft.Win32;
using QuaviZa;
using QuaviZa.Common;

namespace WpfWord
{
    /// <summary>
    /// 主窗口：登录、选择试卷切题、查看结果（单题可重新切分）、上传
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // PartEvent fires during splitting on the worker thread, so the text update is queued
            // to the UI thread; a message M with count 40 shows as "M 40".
            Config.PartEvent += (s, e) => Dispatcher.BeginInvoke(new Action(() => tbProgress.Text = e.txtMessage + " " + e.currCount));
            //编辑单题：在Word中打开这一题，用户修改保存并点击“确定”后重新切分这一题、刷新结果
            Config.PartEventEdit += (s, e) =>
            {
                try
                {
                    // Process.Start on a file path opens it in the program associated with its
                    // file type.
                    Process.Start(e.docUrl);
                }
                catch (Exception ex)
                {
                    new MyMessageBox("编辑单题", "无法打开这道题：" + ex.Message, 0).ShowDialog();
                    return;
                }
                // Only OK re-splits. The re-split goes through Split, so it also runs on a worker
                // and ends with ShowResult.
                if (new MyMessageBox("编辑单题", "请在Word中修改并保存这道题，然后点击“确定”重新切分", 1).ShowDialog() == true)
                    Split(() => new RulesMain().SplitMainSingle(e.docUrl, e.spName, e.docType, e.wordXmlPath, e.aliasCode));
            };
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //返回 {"code":"200","msg":"..","data":{"userId","realName","unitId","nodeCode","grade":[{"gradeCode","gradeName","subjects":[{"subjectCode","subjectName"}]}]}}
                JsonData jd = JsonMapper.ToObject(Common.UrlPost("userName=" + Uri.EscapeDataString(tbUser.Text) + "&password=" + Uri.EscapeDataString(pbPassword.Password), LoginInfo.URL_padLogin));
                // Any code but "200" shows the server's msg and leaves the previous login state
                // untouched.
                if (jd["code"].ToString() != "200")
                {
                    new MyMessageBox("登录失败", jd["msg"].ToString(), 0).ShowDialog();
                    return;
                }
                JsonData data = jd["data"];
                // LoginInfo is filled before the alias request. If that request fails, the user
                // stays recorded, but the grade box and the buttons are not updated.
                LoginInfo.padLogin = jd;
                LoginInfo.userId = data["userId"].ToString();
                LoginInfo.realName = data["realName"].ToString();
                LoginInfo.unitId = data["unitId"].ToString();
                LoginInfo.nodeCode = data["nodeCode"].ToString();
                LoginInfo.grade = data["grade"];
                //题型别称
                AliasHelper.aliasList = JsonMapper.ToObject<AliasList>(Common.UrlPost("userId=" + LoginInfo.userId, LoginInfo.URL_questionTypeAlias));
            }
            catch (Exception ex)
            {
                new MyMessageBox("登录失败", ex.Message, 0).ShowDialog();
                return;
            }
            cbGrade.Items.Clear();
            // Each item keeps its grade JsonData in Tag, which the subject box and SelectedCode
            // read later.
            for (int i = 0; i < LoginInfo.grade.Count; i++)
                cbGrade.Items.Add(new ComboBoxItem { Content = LoginInfo.grade[i]["gradeName"].ToString(), Tag = LoginInfo.grade[i] });
            Title = "试卷切题 - " + LoginInfo.realName;
            btnSplit.IsEnabled = btnUpload.IsEnabled = true;
        }

        private void CbGrade_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Subjects are cleared first, so a grade with no selection leaves the subject box
            // empty.
            cbSubject.Items.Clear();
            ComboBoxItem grade = cbGrade.SelectedItem as ComboBoxItem;
            if (grade == null)
                return;
            JsonData subjects = ((JsonData)grade.Tag)["subjects"];
            for (int i = 0; i < subjects.Count; i++)
                cbSubject.Items.Add(new ComboBoxItem { Content = subjects[i]["subjectName"].ToString(), Tag = subjects[i] });
        }

        /// <summary>
        /// Gives "" when nothing is selected, so splitting or uploading without a grade or subject
        /// passes empty codes on.
        /// </summary>
        private static string SelectedCode(ComboBox cb, string key)
        {
            ComboBoxItem item = cb.SelectedItem as ComboBoxItem;
            return item == null ? "" : ((JsonData)item.Tag)[key].ToString();
        }

        private void BtnSplit_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Word 文档|*.docx";
            if (dlg.ShowDialog() != true)
                return;
            string docx = dlg.FileName;
            string grade = SelectedCode(cbGrade, "gradeCode");
            string subject = SelectedCode(cbSubject, "subjectCode");
            // One new GUID names this run's folder and serves as the paper id. The month folder
            // name is formatted with the invariant culture: six digits, year then month.
            LoginInfo.GUID = Guid.NewGuid().ToString();
            LoginInfo.wordFileName = Path.GetFileNameWithoutExtension(docx);
            LoginInfo.ymd = DateTime.Now.ToString("yyyyMM", DateTimeFormatInfo.InvariantInfo);
            //UrlReplace.UrlConvertForClient 以 工作目录/WordTst/yyyyMM/ 为结果的根
            string folder = Path.Combine(Directory.GetCurrentDirectory(), "WordTst", LoginInfo.ymd, LoginInfo.GUID);
            // Copied into locals so the worker uses this run's values even if LoginInfo changes
            // while it runs.
            string paperId = LoginInfo.GUID, paperName = LoginInfo.wordFileName;
            Config.TokenSource = new CancellationTokenSource();
            Split(() =>
            {
                new RulesMain().SplitMain(docx, folder, paperId, paperName, "", subject, grade, "");
                // Set only after SplitMain returns normally, so a failed split keeps the previous
                // folder as the upload target.
                LoginInfo.fileToUpload = folder;
            });
        }

        //切题在后台线程进行，完成后重新显示结果
        private void Split(Action split)
        {
            // The button stays disabled until the continuation runs, which blocks a second split
            // meanwhile. ContinueWith runs after success and after failure alike.
            btnSplit.IsEnabled = false;
            Task.Run(split).ContinueWith(t => Dispatcher.BeginInvoke(new Action(() =>
            {
                btnSplit.IsEnabled = true;
                // t.Exception is an AggregateException whose InnerException is what the split
                // threw. ShowResult still runs after a failure and shows whatever word.xml holds.
                if (t.Exception != null)
                    new MyMessageBox("切题失败", t.Exception.InnerException.Message, 0).ShowDialog();
                ShowResult();
            })));
        }

        private void ShowResult()
        {
            // Both panels are emptied first so a new result replaces the old cards instead of
            // adding to them.
            bgStackPanel.Children.Clear();
            spRight.Children.Clear();
            //题卡以 sp1、sp2… 注册名称：每次显示用新的名称范围
            NameScope.SetNameScope(bgStackPanel, new NameScope());
            try
            {
                // Errors from reading word.xml or building cards are shown here instead of
                // escaping from the UI thread.
                new MakeControl(bgStackPanel, spRight, tbSum, tbSum1, tbSum2, tbSum3).ReadWordXml();
            }
            catch (Exception ex)
            {
                new MyMessageBox("提示", "显示切题结果失败：" + ex.Message, 0).ShowDialog();
            }
        }

        private void BtnUpload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                new UploadForm(SelectedCode(cbGrade, "gradeCode"), SelectedCode(cbSubject, "subjectCode")).ShowDialog();
            }
            catch (Exception ex)
            {
                new MyMessageBox("上传失败", ex.Message, 0).ShowDialog();
            }
        }
    }
}
