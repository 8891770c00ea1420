/*
 * Declares a grid-hosted search lookup editor over DocChecklistModel records. It gives the base
 * editor a CRUD service from UiExts and a list of model properties for its Hidden option.
 */
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Grid;
using Expert.Controls;
using Expert.Utils;
using ExpertModels.Documents;

namespace Expert.RepositoryLookups;

public class DocChecklistsRepositoryLookUpEdit : BaseRepositorySearchLookUpEdit<DocChecklistModel>
{
    /// <summary>
    /// The Hidden names are written with nameof, so removing one of those properties from
    /// DocChecklistModel breaks the build instead of leaving a stale string.
    /// </summary>
    public DocChecklistsRepositoryLookUpEdit(GridView ownerGridView) : base(ownerGridView, new(){CrudService = UiExts.GetCrudService<DocChecklistModel>(),                 
        Hidden = [nameof(DocChecklistModel.Dc), 
            nameof(DocChecklistModel.FrameName),
            nameof(DocChecklistModel.ConfigName),
            nameof(DocChecklistModel.DriveType),
            nameof(DocChecklistModel.TransmissionType),
            nameof(DocChecklistModel.LaboratoryAddressName),
            nameof(DocChecklistModel.GlIcon),
            nameof(DocChecklistModel.Comments),
        ]})
    {
    }
}
