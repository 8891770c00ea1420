/*
 * Runs the startup login dialog. The constructor binds a generated editor panel to
 * Program.LocalSettings, hiding the connection and display settings. The Enter key in the login or
 * password editor and the login button both run LoginAsync. LoginAsync reads the user by login and
 * fills Program.CurrentUser with roles, menus, laboratories and per-type rights, then closes the
 * form with DialogResult.OK. Any failure is logged and shown, and the form stays open.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using ExpertModels;
using System.ComponentModel.DataAnnotations.Schema;
using Dapper;
using DevExpress.XtraLayout;
using Expert.Services;
using Expert.Utils;
using Microsoft.Data.SqlClient;

namespace Expert.Forms
{
  public partial class LoginForm : XtraForm
  {
    public LoginForm()
    {
      InitializeComponent();
      // Batches the data-source swap and field generation so the layout is rebuilt once, at
      // EndUpdate.
      dataLayoutCtrl.BeginUpdate();

      dataLayoutCtrl.DataSource = Program.LocalSettings;

      // Each listed LocalSettings property gets no editor, so the panel shows only the remaining
      // fields in one column. OnPropertyChanged writes every edit into Program.LocalSettings at
      // once, where the login query reads it.
      dataLayoutCtrl.RetrieveFields(new DevExpress.XtraDataLayout.RetrieveFieldsParameters()
      {
	ColumnCount = 1,
	DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged,
	CustomListParameters =
	[
	  new() { FieldName = nameof(LocalSettings.Host), GenerateField = false },
	  new() { FieldName = nameof(LocalSettings.Port), GenerateField = false },
	  new() { FieldName = nameof(LocalSettings.Name), GenerateField = false },
	  new() { FieldName = nameof(LocalSettings.PathToFiles), GenerateField = false },
	  new() { FieldName = nameof(LocalSettings.ShowCreated), GenerateField = false },
	  new() { FieldName = nameof(LocalSettings.ShowCreatedBy), GenerateField = false },
	  new() { FieldName = nameof(LocalSettings.ShowSmallIcons), GenerateField = false },
	  new() { FieldName = nameof(LocalSettings.Zoom), GenerateField = false }
	]
      });
      dataLayoutCtrl.AutoValidate = AutoValidate.Inherit;
      dataLayoutCtrl.EndUpdate();

      (dataLayoutCtrl.GetControlByFieldName(nameof(AuthModel.Login)) as TextEdit)?.KeyDown += PasswordCtrlOnKeyDown;
      (dataLayoutCtrl.GetControlByFieldName(nameof(AuthModel.Password)) as TextEdit)?.KeyDown += PasswordCtrlOnKeyDown;
    }

    /// <summary>
    /// Wired in the constructor only if the editors found by the AuthModel field names are
    /// TextEdits; if not, only the button triggers login.
    /// </summary>
    private async void PasswordCtrlOnKeyDown(object? sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Enter)
      {
	await LoginAsync();         
      }
    }

    private async void loginBtn_Click(object sender, EventArgs e)
    {
      await LoginAsync();
    }

    /// <summary>
    /// Disabling both panels stops a second click or Enter from starting another run while this one
    /// awaits.
    /// </summary>
    private async Task LoginAsync()
    {
      try
      {
	dataLayoutCtrl.Enabled = false;
	layoutCtrl.Enabled = false;

	if (string.IsNullOrWhiteSpace(Program.LocalSettings.Host))
	  throw new Exception("Пропишите в настройках адрес базы данных");

	if (Program.LocalSettings.Port <= 0)
	  throw new Exception("Пропишите в настройках порт базы данных");


	await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
	// Program.LocalSettings is the parameter object, so @Login is bound from its Login property. A
	// missing row gives null, handled just below.
	Program.CurrentUser = await db.QueryFirstOrDefaultAsync<UserModel>("select * from users where Login = @Login", Program.LocalSettings);

	if (Program.CurrentUser == null)
	  throw new Exception("Пользователь с таким именем пользователя не зарегистрирован в программе");

	// Only non-administrators get roles from their user-right rows; duplicates collapse to one
	// entry.
	if (Program.CurrentUser.Type != UserType.Администратор)
	{
	  var urCs = UiExts.GetCrudService<UserRightModel>();
	  Program.CurrentUser.Roles = (await urCs.GetListAsync(" UserId = @Id ", Program.CurrentUser))
				      .Select(s => s.UserType).Distinct().ToHashSet();
	}

	// If no rows were found, the user's own type becomes the only role. Together with the next
	// check, this means Roles is never empty.
	if (Program.CurrentUser.Type == UserType.Администратор || Program.CurrentUser.Roles.Count == 0)
	  Program.CurrentUser.Roles = [Program.CurrentUser.Type];

	if (!Program.CurrentUser.Roles.Contains(Program.CurrentUser.Type))
	  Program.CurrentUser.Roles.Add(Program.CurrentUser.Type);

	var menuVisibleS = new UsersMenuVisibleService();
	// Keeps only visible menu entries whose UserType the user holds a right for.
	Program.CurrentUser.Menus = (await menuVisibleS.GetListAsync()).Where(w =>
	    w.Visible && Program.CurrentUser.HasRight(w.UserType)).ToList();

	// Administrators and Руководитель users get every laboratory Id. Other users get only their
	// linked ones.
	if (Program.CurrentUser.HasRight([UserType.Администратор, UserType.Руководитель]))
	  Program.CurrentUser.Laboratories = (await db.QueryAsync<int>("select Id from laboratories")).ToHashSet();
	else
	  Program.CurrentUser.Laboratories = (await db.QueryAsync<int>("select distinct LaboratoryId from users_laboratories " +
	    " where UserId = @Id", Program.CurrentUser)).ToHashSet();

	Program.CurrentUser.Rights = [];

	if (!Program.CurrentUser.HasRight([UserType.Администратор, UserType.Руководитель]))
	{
	  var urS = new UserRoleRightsService();
	  var roles = Program.CurrentUser.Roles.Select(s => (int)s);
	  // Roles is never empty here, so the IN list always has at least one value, for example
	  // "2,5".
	  var roleS = string.Join(',', roles);

	  var rights = await urS.GetListAsync($" {nameof(UserRoleRightModel.UserType)} in ({roleS}) ");

	  var tables = AppDomain.CurrentDomain
			    .GetAssemblies().Where(a =>
			      a.FullName.StartsWith("Expert") || a.FullName.StartsWith("ExpertModels"))
			    .SelectMany(assembly => assembly.GetTypes()).Where(type => type.IsClass && !type.IsAbstract && type.IsSubclassOf(typeof(BaseModel)))
			    .Where(type => type.GetCustomAttribute<TableAttribute>() is not null).ToList();

	  // Merges rights across roles per object type, taking the maximum of each flag, so one
	  // granting role wins. For example, HasRead false in one role and true in another gives true.
	  // Grouping leaves one entry per type.
	  foreach (var userRoleRight in rights
		     .GroupBy(x => x.ObjectType)
		     .Select(g => new UserRoleRightModel
		     {
		       ObjectType = g.Key,
		       ObjectTypeName = g.Max(x => x.ObjectTypeName)!,
		       HasRead = g.Max(x => x.HasRead),
		       HasWrite = g.Max(x => x.HasWrite),
		       HasDelete = g.Max(x => x.HasDelete),
		       HasDoc = g.Max(x => x.HasDoc)
		     }).ToList())
	  {

	    // ObjectType is matched by full name against concrete BaseModel subclasses with a Table
	    // attribute. An unmatched name aborts the whole login.
	    var type = tables.FirstOrDefault(f => f.FullName == userRoleRight.ObjectType);
	    if (type is null)
	      throw new Exception("При загрузке ролей на найден тип " + userRoleRight.ObjectType + " по имени. Обратитесь к администратору");

	    Program.CurrentUser.Rights.Add(type, userRoleRight);

	  }
	}

	// Reached only when every step succeeded. The caller sees OK only on success.
	DialogResult = DialogResult.OK;
	Close();
      }
      catch (SqlException ex)
      {
	Program.Log.Error(ex);
	XtraMessageBox.Show(ex.Message, @"Ошибка БД", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      catch (Exception ex)
      {
	Program.Log.Error(ex);
	XtraMessageBox.Show(ex.Message, @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
	// Runs on every path, so a failed attempt leaves the form usable for another try.
	dataLayoutCtrl.Enabled = true;
	layoutCtrl.Enabled = true;
      }
    }

    private void settingsBtn_Click(object sender, EventArgs e)
    {
      var form = new LocalSettingsForm();
      form.ShowDialog();
    }
  }
}
