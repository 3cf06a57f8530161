using System.Windows;
using log4net.Config;
using DraveVo.Core.Logging;

namespace DraveVo.UI.Wpf;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Puts a CallbackAppender on the root logger before MainWindow opens; MainWindow hands its
    /// events to the log panel.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        BasicConfigurator.Configure(new CallbackAppender());
        base.OnStartup(e);
    }
}
