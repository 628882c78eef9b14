/*
 * Wraps MessageBox.Show so every box carries the application name as its caption. The error-code
 * overload prefixes the text; for example, code E104 with text "Failed" shows "E104. Failed".
 */
using System.Windows.Forms;

namespace ZenveRix.Utils
{
    class MessageBoxUtils
    {
        public static DialogResult ShowMessageBox(string text, string errorCode)
        {
            return MessageBox.Show(string.Format("{0}. {1}", errorCode, text), StringConstants.APPLICATION_NAME);
        }
        public static DialogResult ShowMessageBox(string text)
        {
            return MessageBox.Show(text, StringConstants.APPLICATION_NAME);
        }
        public static DialogResult ShowMessageBox(string text, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, StringConstants.APPLICATION_NAME, buttons);
        }
    }
}
