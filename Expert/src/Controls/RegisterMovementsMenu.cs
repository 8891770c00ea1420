/*
 * Builds a "Движения" submenu for a document form from the RegisterMovementAttribute entries on
 * the document model type, with one button per register type. Each button opens a read-only list
 * of that register filtered by the current document's header id. Attach builds the menu once, and
 * SetEnabled is called whenever the header id changes. A click goes through OpenAsync, which reads
 * the header id at that moment and uses reflection to call the generic Open with the register type
 * known only at runtime.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ExpertModels;
using ExpertModels.Attributes;
using Expert.Utils;

namespace Expert.Controls;

/// Меню «Движения»: по одному пункту на каждый регистр документа
/// из атрибутов модели документа.
internal static class RegisterMovementsMenu
{
    private const string Caption = "Движения";

    /// Добавляет подменю в подменю «Ещё» документной формы и возвращает его.
    public static BarSubItem? Attach(BarManager? barMng, BarSubItem? moreMenu,
        Type? modelType, Func<int?> currentHeaderId)
    {
        if (barMng == null || moreMenu == null || modelType == null)
            return null;

        // Attributes without a Register type are dropped. Entries with equal Order are sorted by
        // their displayed caption.
        List<RegisterMovementAttribute> registers = modelType
            .GetCustomAttributes<RegisterMovementAttribute>()
            .Where(w => w.Register != null)
            .OrderBy(o => o.Order)
            .ThenBy(o => RegisterCaption(o))
            .ToList();
        // With no usable registers no menu is created, and the caller gets null, which SetEnabled
        // accepts.
        if (registers.Count == 0)
            return null;

        BarSubItem menu = new BarSubItem(barMng, Caption)
        {
            Name = "MovementsMenu"
        };
        foreach (RegisterMovementAttribute register in registers)
        {
            BarButtonItem button = new BarButtonItem(barMng, RegisterCaption(register))
            {
                Name = "Movements" + register.Register!.Name + "Btn",
                Tag = register.Register
            };
            // The register type and caption are read back from the clicked item's Tag and Caption.
            // The header id comes through the delegate at click time, not when the menu is built.
            button.ItemClick += (_, e) => OpenAsync(e.Item.Tag as Type, e.Item.Caption,
                currentHeaderId, barMng.Form?.FindForm());
            menu.AddItem(button);
        }

        // BeginGroup places a separator above the submenu inside "Ещё".
        moreMenu.AddItem(menu).BeginGroup = true;
        return menu;
    }

    /// Движения есть только у документа, записанного в реестре: без него
    /// открылся бы ничем не ограниченный список регистра.
    public static void SetEnabled(BarSubItem? menu, int? headerId)
    {
        if (menu != null)
            menu.Enabled = headerId.HasValue && headerId.Value > 0;
    }

    private static string RegisterCaption(RegisterMovementAttribute register)
    {
        // Caption precedence is the attribute's Caption, then DisplayAttribute.Name on the
        // register type, then the bare type name.
        if (!string.IsNullOrWhiteSpace(register.Caption))
            return register.Caption;

        return register.Register!.GetCustomAttribute<DisplayAttribute>()?.Name
            ?? register.Register.Name;
    }

    private static void OpenAsync(Type? register, string caption,
        Func<int?> currentHeaderId, Form? owner)
    {
        if (register == null)
            return;

        int? headerId = currentHeaderId();
        // This check is repeated at click time, separately from SetEnabled, and treats zero or a
        // negative id as not saved.
        if (!headerId.HasValue || headerId.Value <= 0)
        {
            XtraMessageBox.Show(
                "Документ не проведён, движений по регистрам у него нет.",
                Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        try
        {
            // Open needs TRegister as a generic argument, so it is closed over the runtime type
            // here.
            typeof(RegisterMovementsMenu)
                .GetMethod(nameof(Open), BindingFlags.Static | BindingFlags.NonPublic)!
                .MakeGenericMethod(register)
                .Invoke(null, [headerId.Value, caption, owner]);
        }
        catch (TargetInvocationException ex)
        {
            // Invoke wraps exceptions thrown inside Open, so the inner exception is the one logged
            // and shown.
            Program.Log.Error(ex.InnerException ?? ex);
            XtraMessageBox.Show((ex.InnerException ?? ex).Message, Caption,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            XtraMessageBox.Show(ex.Message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private static void Open<TRegister>(int headerId, string caption, Form? owner)
        where TRegister : BaseModel
    {
        BaseListForm<TRegister> form = new BaseListForm<TRegister>(
            new BaseListFormOptions<TRegister>
            {
                CrudService = UiExts.GetCrudService<TRegister>(),
                Title = caption,
                Editable = false,
                AllowCreate = false,
                AllowCopy = false,
                ViewEnabled = true
            })
        {
            // @headerId is bound by the parameter added just below.
            QueryConditions = " HeaderId = @headerId "
        };
        form.QueryParameters.Add("headerId", headerId);

        // A modal owner gets a dialog. Otherwise the form opens through the main form under a key
        // such as Movements_X_42 for register X and header 42.
        if (owner != null && owner.Modal)
            form.ShowDialog(owner);
        else
            Program.MainForm!.OpenForm(form, $"Movements_{typeof(TRegister).Name}_{headerId}");
    }
}
