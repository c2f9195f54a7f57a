/*
 * Shows a draggable consent window for the privacy and user agreements, opens the linked agreement
 * texts, and reports agree or cancel through DialogResult. On agreement with version strings
 * supplied, both versions are written into the executable's appSettings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Configuration;

namespace WpfWord
{
    /// <summary>
    /// Agreement.xaml 的交互逻辑
    /// </summary>
    public partial class Agreement : Window
    {
        /// <summary>
        /// These are the version strings to save on agreement. The parameterless constructor leaves
        /// them empty, and then agreeing writes nothing.
        /// </summary>
        private string strPrivacyVersions = "";
        private string strUserVersions = "";

        public Agreement()
        {
            InitializeComponent();
        }

        public Agreement(string privacyVersions, string userVersions)
        {
            InitializeComponent();
            this.strPrivacyVersions = privacyVersions;
            this.strUserVersions = userVersions;
        }



        /// <summary>
        /// DragMove only works while the left button is held down, so the check guards the call.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void HypeLink1_OnClick(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            // Hands the link's absolute URI to the shell, so it opens in the default handler and
            // not in this window.
            System.Diagnostics.Process.Start(link.NavigateUri.AbsoluteUri);
        }

        private void HypeLink2_OnClick(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            System.Diagnostics.Process.Start(link.NavigateUri.AbsoluteUri);
        }
        private void Button_Click_Agree(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is set before saving, so the caller still sees an agreement if the config
                // write throws, because the catch below discards the error.
                this.DialogResult = true;
                if (strPrivacyVersions != "" || strUserVersions != "")
                {
                    UpdateAppAgreement(strPrivacyVersions, strUserVersions);
                }
            }
            catch
            {
            }
            Close();
        }

        private void UpdateAppAgreement(string strPrivacyVersions, string strUserVersions)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // A null LoginInfo value is read as the key being absent, so the key is added;
            // otherwise the existing entry's value is replaced.
            if (LoginInfo.PrivacyVersions == null)
            {
                config.AppSettings.Settings.Add("privacyVersions", strPrivacyVersions);
            }
            else
            {
                config.AppSettings.Settings["privacyVersions"].Value = strPrivacyVersions;
            }
            if (LoginInfo.UserVersions == null)
            {
                config.AppSettings.Settings.Add("userVersions", strUserVersions);
            }
            else
            {
                config.AppSettings.Settings["userVersions"].Value = strUserVersions;
            }
            // Saves only the changed sections, then RefreshSection makes ConfigurationManager
            // re-read appSettings instead of its cached copy.
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }


        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }
    }
}
