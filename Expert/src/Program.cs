/*
 * Starts the desktop application. It first prepares the process: installer hooks, startup
 * profiling, global exception handlers, Russian culture, data-access setup, and UI and font
 * scaling. It then offers a pending application update and shows the login dialog. After a
 * successful login it checks the file folder from LocalSettings and the database schema, and only
 * then builds the main form behind a splash screen and runs the message loop. Any failed step
 * returns from Main, which ends the program. The static fields hold state shared across the
 * application, such as the logger, the settings object, the signed-in user and the main form.
 */
using System;
using System.Runtime;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using Dommel;
using Expert.Forms;
using Expert.Forms.Utils;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using FgisLibV2;
using Microsoft.Data.SqlClient;
using NLog;
using Velopack;
using Velopack.Exceptions;
using Z.Dapper.Plus;

namespace Expert
{
    static class Program
    {
        public  const   string          AppName        = "Expert";
        internal static Logger          Log            = LogManager.GetCurrentClassLogger();
        internal static string          DataFolder     = AppName.GetAppDataFolder();
        internal static string          ExeFolder      = Exts.GetAppExeFolder();
        /// <summary>
        /// Reading this field loads the stored settings through the singleton; Main relies on it
        /// for Zoom and PathToFiles.
        /// </summary>
        internal static LocalSettings   LocalSettings  = LocalSettings.Instance();
        /// <summary>
        /// Stays Normal unless the zoom block in Main applies a stored scale.
        /// </summary>
        internal static UiZoom          CurrentZoom    = UiZoom.Normal;
        internal static UserModel       CurrentUser;
        internal static MainForm        MainForm;

        internal const  string          FgisUrl = "fgis.fsa.gov.ru";
        internal static FgisBiApi       FgisBiApi;
        /// <summary>
        /// Sets both the current thread and the defaults for threads created later, so work started
        /// with Task.Run, as in UpdateApp, also formats and displays text in ru-RU.
        /// </summary>
        private static void SetRussianCulture()
        {
            var culture = CultureInfo.CreateSpecificCulture("ru-RU");

            Thread.CurrentThread.CurrentUICulture    = culture;
            Thread.CurrentThread.CurrentCulture      = culture;
            CultureInfo.DefaultThreadCurrentCulture  = culture;
            CultureInfo.DefaultThreadCurrentUICulture= culture;
            CultureInfo.CurrentCulture               = culture;
            CultureInfo.CurrentUICulture             = culture;
        }

        private static void SetDapperPlusLicence()
        {
            DapperPlusManager
                .AddLicense("LICENSE_NAME", "LICENSE_KEY");

            // A failed check only shows a message; startup continues.
            if (!DapperPlusManager.ValidateLicense(DapperProviderType.SqlServer))
            {
                XtraMessageBox.Show("Dapper plus licence does not valid!");
            }
        }

        private static void SetGlobalExceptionHander()
        {
            // Handles exceptions thrown on the UI thread. If logging or showing the dialog throws,
            // a plain message box is tried and the application exits whether or not that box could
            // be shown.
            Application.ThreadException += (_, args) => 
            {
                try
                {
                    var err = args.Exception;
                    Log.Error(err);
                    XtraMessageBox.Show(err.Message, "Ошибка UI", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch
                {
                    try
                    {
                        MessageBox.Show("Критическая ошибка. Приложение будет закрыто", "Критическая ошибка UI", MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                    finally
                    {
                        Application.Exit();
                    }
                }
            };
            // CatchException sends UI-thread exceptions to the ThreadException handler above
            // instead of the default crash dialog. This mode must be set before any control is
            // created, which is why Main calls this method early.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            // Covers exceptions from other threads. The runtime still terminates the process after
            // this handler returns, so the handler only logs and informs.
            AppDomain.CurrentDomain.UnhandledException += (_, args) =>
            {
                try
                {
                    var err = (Exception) args.ExceptionObject;
                    Log.Error(err);
                    XtraMessageBox.Show("Необработанная ошибка:\n\n" + err.Message);
                }
                catch
                {
                    try
                    {
                        MessageBox.Show("Критическая ошибка. Приложение будет закрыто", "Критическая ошибка", MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                    finally
                    {
                        Application.Exit();
                    }
                }
            };

        }

        private static void UpdateApp()
        {
            try
            {
                var updateService = new UpdateService();
                // Outside an installed copy there is nothing to update, so the check is skipped.
                if (!updateService.IsInstalled)
                    return;

                // The async call runs on a pool thread and is waited on here, which keeps its
                // continuations off this thread so the synchronous wait cannot block on itself. A
                // null result means there is no newer release.
                var update = Task.Run(() => updateService.CheckForUpdatesAsync()).GetAwaiter().GetResult();
                if (update == null)
                    return;

                var version = update.TargetFullRelease.Version.ToString();
                var answer = XtraMessageBox.Show(
                    $"Доступна новая версия {version}. Текущая {AppVersion.Version}.\n\nУстановить сейчас?",
                    "Обновление программы", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (answer != DialogResult.Yes)
                    return;

                // The splash is closed in finally so a failed download does not leave it open; the
                // exception then reaches the catch below and startup continues.
                SplashScreenManager.ShowForm(typeof(SplashScreenForm));
                try
                {
                    SplashScreenManager.Default.SendCommand(SplashScreenCommand.Message, "Загрузка обновления...");
                    Task.Run(() => updateService.DownloadAsync(update, ReportDownloadProgress)).GetAwaiter()
                        .GetResult();
                }
                finally
                {
                    SplashScreenManager.CloseForm();
                }

                Log.Info("Установка обновления " + AppVersion.Version + " -> " + version);
                updateService.ApplyAndRestart(update);
            }
            catch (AcquireLockFailedException e)
            {
                Log.Debug(e);
            }
            catch (Exception e)
            {
                Log.Warn(e, "Проверка обновлений не удалась");
            }
        }

        /// <summary>
        /// Receives the download progress; for example, 42 shows "Загрузка обновления... 42%".
        /// </summary>
        private static void ReportDownloadProgress(int percent)
        {
            try
            {
                SplashScreenManager.Default.SendCommand(SplashScreenCommand.Message,
                    $"Загрузка обновления... {percent}%");
            }
            catch
            {
                // ignore UI progress failures
            }
        }

        /// <summary>
        /// Returns whether startup should continue. It returns true when no upgrade is needed,
        /// after an upgrade, or when an administrator declines it (with a warning). It returns
        /// false for a non-administrator facing pending upgrades, or on any error. CurrentUser must
        /// already be set, so Main calls this only after login.
        /// </summary>
        private static bool DbUpgrade()
        {
            try
            {
                var upgrader = new DbUpMigrator();
                if (!upgrader.IsUpgradeRequired())
                    return true;

                if (!CurrentUser.HasRight(UserType.Администратор))
                {
                    XtraMessageBox.Show("Существуют обновления БД. Запустите программу с правами администратора для обновления.",
                        "Обновление", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                var answer = XtraMessageBox.Show("Существуют обновления БД. Установить?", "Обновление",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                if (answer != DialogResult.OK)
                {
                    XtraMessageBox.Show("Возможны ошибки без обновления БД", "Обновление", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return true;
                }

                upgrader.Upgrade();
                return true;
            }
            catch (Exception err)
            {
                Log.Error(err);
                XtraMessageBox.Show(err.Message, "Обновление", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        [STAThread]
        static void Main(string[] args)
        {
            // Velopack's hook handling runs first in Main, before any window or other setup.
            VelopackApp.Build().Run();
            // JIT profile data for startup is kept in DataFolder and reused on the next run.
            ProfileOptimization.SetProfileRoot(DataFolder);
            ProfileOptimization.StartProfile(Path.Combine(DataFolder, "Startup.Profile"));
            
            // Installed before anything that shows UI, so errors from the steps below are logged
            // and reported.
            SetGlobalExceptionHander();
            
            SetRussianCulture();
            
            Log.Info("Запуск " + AppName + " " + AppVersion.Version);
            
            ResourceManagerHack.OverrideComponentModelAnnotationsResourceManager();
            SetDapperPlusLicence();

            DommelMapper.AddSqlBuilder(typeof(SqlConnection), new SqlServerSqlBuilder());
            
            ClassPropertyDisplayNameService.Init();
            
            // To customize application configuration such as set high DPI settings or default font,
            // see https://aka.ms/applicationconfiguration.
            ApplicationConfiguration.Initialize();
            WindowsFormsSettings.AllowDpiScale = true;
            WindowsFormsSettings.SetDPIAware();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(true);

            #region Zoom

            if (LocalSettings is { Zoom: not UiZoom.Normal })
            {
                // Any stored zoom other than Normal and Z125 uses 1.5.
                var delta = LocalSettings.Zoom == UiZoom.Z125 ? 1.25 : 1.5;

                var baseSize = AppearanceObject.DefaultFont.Size;
                // Rounds to the nearest half point: for example, 8.25 × 1.25 = 10.3125, doubled to
                // 20.625, rounded to 21, halved to 10.5.
                var scaledSize = (float)(Math.Round(baseSize * delta * 2) / 2);

                AppearanceObject.DefaultFont =
                    new Font(AppearanceObject.DefaultFont.Name, scaledSize);

                CurrentZoom = LocalSettings.Zoom;
            }

            #endregion

            WindowsFormsSettings.AllowAutoScale = DevExpress.Utils.DefaultBoolean.False;
            
            // Runs before the login dialog, so an accepted update is downloaded and applied before
            // any database work.
            UpdateApp();
            
            var login = new LoginForm();
            if (login.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            
            // Startup stops unless the configured file folder is set and exists.
            if (string.IsNullOrWhiteSpace(LocalSettings?.PathToFiles)
                || !Directory.Exists(LocalSettings.PathToFiles))
            {
                XtraMessageBox.Show("Путь к файлам не найден или недоступен", "Файлы", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Runs after login because it checks the signed-in user's rights.
            if (!DbUpgrade())
                return;

            // The splash covers MainForm construction and PreLoad, and is closed before
            // Application.Run takes over the message loop.
            SplashScreenManager.ShowForm(typeof(SplashScreenForm));
            MainForm = new MainForm();
            MainForm.PreLoad();
            SplashScreenManager.CloseForm();
            Application.Run(MainForm);
        }
    }
}
