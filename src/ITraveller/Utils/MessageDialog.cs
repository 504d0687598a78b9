/*
 * Shows a modal error box with the hand icon and an OK button. It adds a request to report
 * frequent errors and attach the log file.
 */
using System.Windows;

namespace ITraveller.Utils
{
    public static class MessageDialog
    {
        public static void Show(string message)
        {
            MessageBox.Show(string.Format("{0}. If the error occurs frequently, please raise a ticket in www.itraveller.example/issues and attach the log file in the ticket. Sorry for the inconvience caused.", message),
                "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
