/*
 * Modal prompt. The constructor fills the title and message and hides Cancel for type 0. OK sets
 * DialogResult to true, which closes the window and makes ShowDialog return true.
 */
using System.Windows;

namespace WpfWord
{
    /// <summary>
    /// 提示框：type 0 只有“确定”按钮，其他类型另有“取消”
    /// </summary>
    public partial class MyMessageBox : Window
    {
        public MyMessageBox(string title, string message, int type)
        {
            InitializeComponent();
            Title = title;
            tbTitle.Text = title;
            tbMessage.Text = message;
            btnCancel.Visibility = type == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
