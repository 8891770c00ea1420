/*
 * Read-only list of upcoming gauge checks, with copying and multi-select turned off. Rows are
 * sorted by Zone and then DaysLeft, both ascending, and each row is coloured by its check zone
 * through the RowStyle handler.
 */
using System.Drawing;
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Expert.Controls;
using Expert.Services;
using ExpertModels.Laboratory;

namespace Expert.Forms.Refs;

public class GaugesUpcomingListForm : BaseListForm<GaugeUpcomingModel>
{
    public GaugesUpcomingListForm() : base(new BaseListFormOptions<GaugeUpcomingModel>
    {
        CrudService = new BaseCrudService<GaugeUpcomingModel>(),
        Title = "Предстоящие поверки",
        Editable = false,
        AllowCopy = false,
        UseMultiSelect = false,
        Sort = new()
        {
            //Сначала просроченные
            { nameof(GaugeUpcomingModel.Zone), ColumnSortOrder.Ascending },
            { nameof(GaugeUpcomingModel.DaysLeft), ColumnSortOrder.Ascending }
        }
    })
    {
        GridVw.RowStyle += RowStyle;
    }

    private void RowStyle(object? sender, RowStyleEventArgs e)
    {
        // Negative handles are not data rows, so they keep the default look.
        if (e.RowHandle < 0)
            return;

        // Rows that do not map to a GaugeUpcomingModel are left unstyled.
        if (GridVw.GetRow(e.RowHandle) is not GaugeUpcomingModel row)
            return;

        // Prohibited and no-check zones change both background and text colour, the two warning
        // zones change only the background, and any zone without a case keeps the grid's default
        // colours.
        switch (row.Zone)
        {
            case CheckZone.Запрещено:
                e.Appearance.BackColor = Color.MistyRose;
                e.Appearance.ForeColor = Color.Firebrick;
                break;
            case CheckZone.Срочно:
                e.Appearance.BackColor = Color.PeachPuff;
                break;
            case CheckZone.Внимание:
                e.Appearance.BackColor = Color.LemonChiffon;
                break;
            case CheckZone.ПоверкиНет:
                e.Appearance.BackColor = Color.Gainsboro;
                e.Appearance.ForeColor = Color.DimGray;
                break;
        }
    }
}
