/*
 * Shows a message in a ChildWindow with OK and Cancel buttons. Each button sets DialogResult to
 * true or false, which closes the window and lets the caller read the choice once it has closed.
 * ShowAlert hides Cancel and returns as soon as the window is shown, without waiting for OK.
 */
using System.Windows;
using System.Windows.Controls;

namespace FileUploadCenter
{
    public partial class ConfirmWin : ChildWindow
    {
        public ConfirmWin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 窗口中显示的提示信息
        /// </summary>
        public string Message
        {
            get { return txtMessage.Text; }
            set { txtMessage.Text = value; }
        }

        /// <summary>
        /// 只带"确定"按钮的提示窗口
        /// </summary>
        public static void ShowAlert(string message)
        {
            // The object initializer runs after the constructor's InitializeComponent, so
            // txtMessage already exists when Message writes to it.
            ConfirmWin win = new ConfirmWin() { Message = message };
            win.CancelButton.Visibility = Visibility.Collapsed;
            win.Show();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
