/*
 * Before any window opens, posts an empty form to the agreement server. It compares the privacy
 * and user version strings returned with those held in LoginInfo, and shows the Agreement dialog
 * only if either differs. A refusal, or any failure reading the versions, ends the app. Otherwise
 * MainWindow is created, and closing it shuts the app down.
 */
using System;
using System.Windows;
using LitJson;

namespace WpfWord
{
    /// <summary>
    /// 启动：协议版本有更新时先请用户同意，再打开主窗口
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                //服务器返回 {"privacyVersions":"..","userVersions":".."}
                JsonData v = JsonMapper.ToObject(Common.UrlPost("", LoginInfo.AgreementServer));
                string privacy = v["privacyVersions"].ToString();
                string user = v["userVersions"].ToString();
                if ((privacy != LoginInfo.PrivacyVersions || user != LoginInfo.UserVersions) && new Agreement(privacy, user).ShowDialog() != true)
                {
                    Shutdown();
                    return;
                }
            }
            catch (Exception ex)
            {
                new MyMessageBox("提示", "读取用户协议版本失败：" + ex.Message, 0).ShowDialog();
                Shutdown();
                return;
            }
            MainWindow = new MainWindow();
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow.Show();
        }
    }
}
