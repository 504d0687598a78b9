/*
 * Catches exceptions that escape UI-thread code, keeps the application running and shows the
 * exception's message in an error dialog.
 */
using System.Windows;
using System.Windows.Threading;
using System;
using ITraveller.Persistance;
using ITraveller.Domain;

namespace ITraveller.Windows
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // Hooked in the constructor so it covers the whole run of the application.
            this.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
        }

        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF from ending the process; the operation that
            // failed is not retried.
            e.Handled = true;
            MessageBox.Show(string.Format("{0}. If the error occur frequently, please raise a ticket in www.itraveller.example/issues and attach the log file in the ticket. Sorry for the inconvience caused.", e.Exception.Message), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
