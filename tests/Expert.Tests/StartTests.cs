using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Dapper;
using DevExpress.XtraBars;
using Expert.Forms;
using ExpertModels;
using Microsoft.Data.SqlClient;
using Xunit;

namespace Expert.Tests;

/// <summary>
/// The start of the program (Program.Main's steps) against the database that .ci/run sets up
/// (the tests' database fixture; the setup's administrator admin / Expert-2025). The program's
/// settings are global, so these run in the database tests' collection.
/// </summary>
[Collection("Database")]
public class StartTests : IDisposable
{
    private static readonly string Db = SchemaDatabase.Name;
    private static readonly string Admin = SchemaDatabase.Login;
    private static readonly string Password = SchemaDatabase.Password;
    private static readonly Type Program = typeof(LoginForm).Assembly.GetType("Expert.Program")!;

    // As in the program, Program's initialiser reads the settings first.
    static StartTests() => RuntimeHelpers.RunClassConstructor(Program.TypeHandle);

    private static UserModel? CurrentUser
    {
        get => (UserModel?)Program.GetField("CurrentUser", BindingFlags.Static | BindingFlags.NonPublic)!.GetValue(null);
        set => Program.GetField("CurrentUser", BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, value);
    }

    // The user and the login that the collection's other tests run with, put back after each test.
    private readonly UserModel? _user = CurrentUser;
    private readonly (string, string) _login = (LocalSettings.Instance().Login, LocalSettings.Instance().Password);

    public void Dispose()
    {
        CurrentUser = _user;
        (LocalSettings.Instance().Login, LocalSettings.Instance().Password) = _login;
    }

    /// <summary>The settings a user enters in the settings dialog and the login window.</summary>
    private static void Settings(string login, string password)
    {
        var ls = LocalSettings.Instance();
        ls.Host = "127.0.0.1";
        ls.Port = 5432;
        ls.Name = Db;
        ls.Login = login;
        ls.Password = password;
    }

    [Fact]
    public void Login_RightPassword_ClosesWithOkAndLoadsTheUser()
    {
        Settings(Admin, Password);
        using var boxes = new Boxes();
        using var form = new LoginForm();
        Login(form);

        Assert.Empty(boxes.Shown);
        Assert.Equal(DialogResult.OK, form.DialogResult);
        Assert.Equal(Admin, CurrentUser!.Login, ignoreCase: true);
        Assert.Equal([UserType.Администратор], CurrentUser.Roles);
    }

    [Fact]
    public void Login_WrongPassword_ShowsTheDatabaseError()
    {
        Settings(Admin, Password + "-wrong");
        using var boxes = new Boxes();
        using var form = new LoginForm();
        Login(form);

        Assert.NotEqual(DialogResult.OK, form.DialogResult);
        var box = Assert.Single(boxes.Shown);
        Assert.StartsWith("Ошибка БД:", box);
        Assert.Contains(Admin, box);
    }

    /// <summary>
    /// The login button's code, run as on the program's UI thread: its awaits come back to this
    /// thread, which pumps messages until the login ends.
    /// </summary>
    private static void Login(LoginForm form)
    {
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        try
        {
            var login = (Task)typeof(LoginForm).GetMethod("LoginAsync", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(form, null)!;
            while (!login.IsCompleted)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            login.GetAwaiter().GetResult();
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }
    }

    [Fact]
    public void FillMainMenu_BuildsTheEntriesAUserMaySee()
    {
        var admin = Menu(new UserModel { Login = "a", Type = UserType.Администратор, Roles = [UserType.Администратор] });
        // The menu settings show Brokers and Users to the expert; Users stays an administrator's.
        var expert = Menu(new UserModel
        {
            Login = "e", Type = UserType.Эксперт, Roles = [UserType.Эксперт],
            Menus =
            [
                new UsersMenuVisibleModel { MenuType = typeof(BrokerModel).FullName!, UserType = UserType.Эксперт, Visible = true },
                new UsersMenuVisibleModel { MenuType = typeof(UserModel).FullName!, UserType = UserType.Эксперт, Visible = true }
            ]
        });

        Assert.Contains("Справочники > Брокеры", admin);
        Assert.Contains("Настройки > Доступ > Пользователи", admin);
        Assert.Contains("Метрология > Оборудование", admin);
        Assert.Equal(["Справочники > Брокеры"], expert);
    }

    /// <summary>The menu entries FillMainMenu makes for the user, as "Root > Sub > Item".</summary>
    private static List<string> Menu(UserModel user)
    {
        CurrentUser = user;
        var entries = new List<string>();
        using var form = new MainForm();
        typeof(MainForm).GetMethod("FillMainMenu", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(form, null);
        Walk(((Bar)typeof(MainForm).GetField("MenuBar", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(form)!).ItemLinks, "", entries);
        return entries;
    }

    private static void Walk(BarItemLinkCollection links, string path, List<string> entries)
    {
        foreach (var link in links)
            if (link.Item is BarSubItem sub) Walk(sub.ItemLinks, path + sub.Caption + " > ", entries);
            else entries.Add(path + link.Item.Caption.Trim());
    }

    [Fact]
    public void DbUpgrade_OffersAPendingScriptToAnAdministratorAndStopsOthers()
    {
        Settings(Admin, Password);
        using var db = new SqlConnection(LocalSettings.Instance().ConnectionString);
        var last = db.QueryFirst<(string ScriptName, DateTime Applied)>("select top (1) ScriptName, Applied from dbo.schemaversions order by ScriptName desc");
        db.Execute("delete from dbo.schemaversions where ScriptName = @ScriptName", new { last.ScriptName });
        try
        {
            CurrentUser = new UserModel { Login = Admin, Type = UserType.Администратор, Roles = [UserType.Администратор] };
            // The administrator declines: a warning, and start carries on without the upgrade.
            var (adminResult, adminBoxes) = DbUpgrade(DialogResult.Cancel, DialogResult.OK);
            Assert.True(adminResult);
            Assert.Equal(["Обновление: Существуют обновления БД. Установить?", "Обновление: Возможны ошибки без обновления БД"], adminBoxes);

            CurrentUser = new UserModel { Login = "e", Type = UserType.Эксперт, Roles = [UserType.Эксперт] };
            var (result, boxes) = DbUpgrade(DialogResult.OK);
            Assert.False(result);
            var box = Assert.Single(boxes);
            Assert.Contains("Запустите программу с правами администратора", box);
        }
        finally
        {
            db.Execute("insert into dbo.schemaversions (ScriptName, Applied) values (@ScriptName, @Applied)", new { last.ScriptName, last.Applied });
        }
    }

    private static (bool, List<string>) DbUpgrade(params DialogResult[] answers)
    {
        using var boxes = new Boxes(answers);
        var result = (bool)Program.GetMethod("DbUpgrade", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, null)!;
        return (result, boxes.Shown);
    }
}

/// <summary>
/// Answers the message boxes that the program shows while it lives, in order (OK when no answer is
/// left), on the thread that shows each; keeps them as "caption: text".
/// </summary>
internal sealed class Boxes : IDisposable
{
    private readonly DialogResult[] _answers;
    private readonly HashSet<Form> _seen = [];
    private readonly System.Threading.Timer _timer;
    public readonly List<string> Shown = [];

    public Boxes(params DialogResult[] answers)
    {
        _answers = answers;
        _timer = new System.Threading.Timer(_ => Answer(), null, 50, 50);
    }

    private void Answer()
    {
        lock (_seen)
        {
            Form[] forms;
            try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
            catch (InvalidOperationException) { return; }
            foreach (var box in forms.Where(f => f.GetType().Name == "MessageBoxForm" && f.IsHandleCreated && _seen.Add(f)))
            {
                var text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(box);
                lock (Shown) Shown.Add($"{box.Text}: {text}");
                var answer = _seen.Count <= _answers.Length ? _answers[_seen.Count - 1] : DialogResult.OK;
                box.BeginInvoke(() => box.DialogResult = answer);
            }
        }
    }

    public void Dispose() => _timer.Dispose();
}
