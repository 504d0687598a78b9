/*
 * Starts the Caliburn.Micro application with ShellViewModel as its root view model; the
 * constructor adds no setup of its own.
 */
using Caliburn.Micro;
using ITraveller.Utils.Logging;
using ITraveller.Windows.Messages;
using ITraveller.Windows.ViewModels;
using System.ComponentModel.Composition.Hosting;
using System.Windows.Controls;

namespace ITraveller.Windows
{    
    public class BootStrapper : Bootstrapper<ShellViewModel>
    {
        public BootStrapper()
        {
        }
    }
}
