/*
 * Declares a grid-hosted search lookup editor over DocClaimModel records. The base editor gets the
 * model's CRUD service from UiExts and a long list of property names for its Hidden option. The
 * list covers key and audit fields, foreign-key Id/Name pairs such as BrandId and BrandName,
 * vehicle and checklist details, and all eight photo Id/Name pairs.
 */
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Grid;
using Expert.Controls;
using Expert.Utils;
using ExpertModels.Documents;

namespace Expert.RepositoryLookups;

/// <summary>
/// Only the options passed to the base constructor make this editor differ from the other lookup
/// editors. The class has no members of its own.
/// </summary>
public class DocClaimsRepositoryLookUpEdit : BaseRepositorySearchLookUpEdit<DocClaimModel>
{
    /// <summary>
    /// The Hidden list is an exclusion list. Any DocClaimModel property not named here is not
    /// passed as hidden, so a property added to the model later is absent from this list until it
    /// is added explicitly. Each entry uses nameof, so a removed or renamed property is caught at
    /// compile time. To add or remove a hidden field, edit this list alone. Other lookup editors
    /// keep their own lists, and nothing is shared with them.
    /// </summary>
    public DocClaimsRepositoryLookUpEdit(GridView ownerGridView) : base(ownerGridView, new BaseSearchLookUpEditOptions<DocClaimModel>{ CrudService = UiExts.GetCrudService<DocClaimModel>(), 
                
        Hidden =[
            nameof(DocClaimModel.Id),
            nameof(DocClaimModel.CreatedBy),
            nameof(DocClaimModel.Created),
            nameof(DocClaimModel.OptimisticLockField),
            nameof(DocClaimModel.HeaderId),
            nameof(DocClaimModel.GlIcon),
            nameof(DocClaimModel.StatusId),
            nameof(DocClaimModel.StatusName),
            nameof(DocClaimModel.LaboratoryId),
            nameof(DocClaimModel.LaboratoryName),
            nameof(DocClaimModel.ClaimType),
            nameof(DocClaimModel.Checked),
            nameof(DocClaimModel.BrokerId),
            nameof(DocClaimModel.BrokerName),
            nameof(DocClaimModel.Client),
            nameof(DocClaimModel.ClientDocument),
            nameof(DocClaimModel.ClientAddress),
            nameof(DocClaimModel.Ogrn),
            nameof(DocClaimModel.BrandId),
            nameof(DocClaimModel.BrandName),
            nameof(DocClaimModel.ModelId),
            nameof(DocClaimModel.ModelName),
            nameof(DocClaimModel.FrameId),
            nameof(DocClaimModel.FrameName),
            nameof(DocClaimModel.EngineId),
            nameof(DocClaimModel.EngineName),
            nameof(DocClaimModel.CategoryId),
            nameof(DocClaimModel.CategoryCode),
            nameof(DocClaimModel.ReleaseYear),
            nameof(DocClaimModel.EngineCapacity),
            nameof(DocClaimModel.Power),
            nameof(DocClaimModel.EquipedWeight),
            nameof(DocClaimModel.MaxWeight),
            nameof(DocClaimModel.GlonassId),
            nameof(DocClaimModel.GlonassModel),
            nameof(DocClaimModel.CheckListId),
            nameof(DocClaimModel.CheckListName),
            nameof(DocClaimModel.CreatedIndex),
            nameof(DocClaimModel.Name),
            nameof(DocClaimModel.Comments),
            nameof(DocClaimModel.CheckListComments),
            nameof(DocClaimModel.Photo1Id),
            nameof(DocClaimModel.Photo1Name),
            nameof(DocClaimModel.Photo2Id),
            nameof(DocClaimModel.Photo2Name),
            nameof(DocClaimModel.Photo3Id),
            nameof(DocClaimModel.Photo3Name),
            nameof(DocClaimModel.Photo4Id),
            nameof(DocClaimModel.Photo4Name),
            nameof(DocClaimModel.Photo5Id),
            nameof(DocClaimModel.Photo5Name),
            nameof(DocClaimModel.Photo6Id),
            nameof(DocClaimModel.Photo6Name),
            nameof(DocClaimModel.Photo7Id),
            nameof(DocClaimModel.Photo7Name),
            nameof(DocClaimModel.Photo8Id),
            nameof(DocClaimModel.Photo8Name),
            nameof(DocClaimModel.ConfigName),
        ]})
    {
    }
}
