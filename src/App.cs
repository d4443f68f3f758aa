/*
 * Starts the desktop growth-curve program. Main either runs a one-shot import for one specific
 * two-argument command line, or checks administrator rights, the .NET 3.5 SP1 registry entry, the
 * local database file and its version, and only then hands control to SingleInstanceManager.
 * SingleInstanceManager uses the Visual Basic application framework to keep a single process, and
 * its startup runs the WPF SingleInstanceApplication, which opens MainForm. A later launch is
 * routed back to the first process, where OnStartupNextInstance brings the existing MainForm
 * forward. One upgrade DAL object serves both the import path and the version check.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Threading;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.Win32;

namespace Cyriza.WinApp.GrowthCurve
{
    public class App
    {
        public class EntryPoint
        {
            /// <summary>
            /// WPF windows need a single-threaded apartment, so this attribute must stay on Main.
            /// </summary>
            [STAThread]
            public static void Main(string[] args)
            {
                // Created before the argument check because both the import path and the database
                // version check use it.
                IUpgradeDAL upgradeDal = DALHelper.GetSqlCeUpgradeDAL();

                if (args.Length != 0)
                {
                    // Only two arguments with this flag first, in any letter case, run the import.
                    // That path returns without the administrator, framework or database checks
                    // below, and it sits outside the try block, so its exceptions are not caught
                    // here.
                    if ((args.Length == 2) && (args[0].Equals("/INSTALLIMPORTDATA", StringComparison.OrdinalIgnoreCase)))
                    {
                        string dataDirectory = args[1];
                        UpgradeHelper.InstallImportData(upgradeDal, dataDirectory);
                        return;
                    }
                    // Any other non-empty command line is rejected with an error box and the
                    // program exits, for example a single argument or the flag followed by two
                    // paths.
                    MessageBox.Show("命令行参数错误，无法执行！", "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                try
                {
                    if (!GrowthCurveHelper.GetUserIsInRoleAdministrator())
                    {
                        MessageBox.Show("操作系统的当前用户缺少管理员权限，软件启动失败！\r\n您可以为当前用户添加管理员权限或使用具有管理员权限的用户启动本软件。", "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    //检查NetFramework3.5SP1
                    RegistryKey netFramework35RegistryKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\NET Framework Setup\NDP\v3.5");
                    // Startup stops when the v3.5 key is missing or its SP value is below 1.
                    if ((netFramework35RegistryKey == null) || ((int)netFramework35RegistryKey.GetValue("SP") < 1))
                    {
                        MessageBox.Show("缺少 .Net Framework 3.5 SP1，软件启动失败！", "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    // The path is relative, so it resolves against the current directory.
                    // CheckFileExists receives the message to show when the file is missing.
                    if (!GrowthCurveHelper.CheckFileExists(@"Data\GrowthCurve.sdf", "缺少本地数据文件，软件启用失败！"))
                    {
                        return;
                    }

                    //检查SqlCe数据库
                    string assemblyReleaseVersion = "2.0.0.0";
                    string[] appVersion = assemblyReleaseVersion.Split('.');
                    string dbVersion = "";
                    int dbCheckResult = GrowthCurveHelper.CheckDatabaseVersion(upgradeDal, int.Parse(appVersion[0]), int.Parse(appVersion[1]), int.Parse(appVersion[2]), int.Parse(appVersion[3]), out dbVersion);
                    // Only a result of 1 lets startup continue. A result of 2 or 3 shows a message
                    // naming the file's version as older or newer, and any other value shows the
                    // older-file message.
                    if (dbCheckResult != 1)
                    {
                        if (dbCheckResult == 2)
                        {
                            MessageBox.Show(string.Format("本地数据文件是早期版本[版本号：{0}]，软件启动失败！\r\n需要提供新的本地数据文件[版本号：{1}]。", dbVersion, assemblyReleaseVersion), "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        else if (dbCheckResult == 3)
                        {
                            MessageBox.Show(string.Format("本地数据文件版本太新[版本号：{0}]，软件启动失败！\r\n需要提供旧的本地数据文件[版本号：{1}]。", dbVersion, assemblyReleaseVersion), "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        else
                        {
                            MessageBox.Show(string.Format("本地数据文件是早期版本，软件启动失败！\r\n需要提供新的本地数据文件[版本号：{1}]。", dbVersion, assemblyReleaseVersion), "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }

                    // Reached only after every check passes. args is always empty here because any
                    // argument caused an earlier return.
                    SingleInstanceManager appManager = new SingleInstanceManager();
                    appManager.Run(args);
                }
                catch (Exception ex)
                {
                    // Exceptions from the checks, or thrown out of the single-instance run, end
                    // here as a message box with their source and message, after which Main
                    // returns.
                    MessageBox.Show(string.Format("软件运行出现错误！\r\n\r\n错误源：{0}\r\n错误信息：{1}", ex.Source, ex.Message), "儿童成长曲线", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Used only for the framework's single-instance handling; the hosted WPF application does
        /// the real work.
        /// </summary>
        public class SingleInstanceManager : WindowsFormsApplicationBase
        {
            /// <summary>
            /// Assigned in OnStartup and null until then, which OnStartupNextInstance checks for.
            /// </summary>
            SingleInstanceApplication app;

            public SingleInstanceManager()
            {
                // With this set, a second launch signals the running process through
                // OnStartupNextInstance instead of starting another copy.
                this.IsSingleInstance = true;
            }

            protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
            {
                app = new SingleInstanceApplication();
                app.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
                // Run blocks until the WPF application shuts down.
                app.Run();

                // Returning false stops the base framework from running its own main form after
                // the WPF application has ended.
                return false;
            }

            void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
            {
                // Marking the exception handled keeps the dispatcher running, so the user's answer
                // decides between restarting and shutting down.
                e.Handled = true;
                if (MessageBox.Show(
                    string.Format("软件运行出现错误！\r\n\r\n错误源：{0}\r\n错误信息：{1}\r\n\r\n是否重新启动“儿童成长曲线”？\r\n\r\n点“是”将重新启动。\r\n点“否”将直接关闭。", e.Exception.Source, e.Exception.Message),
                    "儿童成长曲线",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Error) == MessageBoxResult.Yes)
                {
                    GrowthCurveHelper.RestartApplication();
                }
                else
                {
                    app.Shutdown();
                }
            }

            protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
            {
                base.OnStartupNextInstance(eventArgs);
                // app is null only if a second launch arrives before OnStartup has assigned it.
                if (app != null)
                {
                    app.Activate();
                }
            }
        }

        public class SingleInstanceApplication : System.Windows.Application
        {
            protected override void OnStartup(System.Windows.StartupEventArgs e)
            {
                base.OnStartup(e);

                // MainForm is created and shown after base.OnStartup has raised the Startup event.
                MainForm windowMain = new MainForm();
                windowMain.Show();
            }

            public void Activate()
            {
                // Windows are matched by type name: the first window whose class is named MainForm
                // is brought forward, and nothing happens if none is open.
                for (int i = 0; i < Windows.Count; i++)
                {
                    if (Windows[i].GetType().Name == "MainForm")
                    {
                        Windows[i].Activate();
                        break;
                    }
                }
            }
        }
    }
}
