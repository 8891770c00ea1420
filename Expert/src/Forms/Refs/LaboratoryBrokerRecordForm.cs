/*
 * Edit form for a laboratory broker record that uses a generic CRUD service. Before loading, it
 * makes sure Options and its DefaultValues exist, turns on files for four file types, and then
 * runs the base load.
 */
using Expert.Controls;
using ExpertModels;
using ExpertModels.Laboratory;

namespace Expert.Forms.Refs;

public class LaboratoryBrokerRecordForm : BaseRecordForm<LaboratoryBrokerModel>
{
    public LaboratoryBrokerRecordForm(BaseRecordFormOptions? parameters = null) : base(new Services.BaseCrudService<LaboratoryBrokerModel>(), parameters)
    {
    }

    public LaboratoryBrokerRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(new Services.BaseCrudService<LaboratoryBrokerModel>(), id, parameters)
    {
    }

    public LaboratoryBrokerRecordForm(LaboratoryBrokerModel record, BaseRecordFormOptions? parameters = null) : base(new Services.BaseCrudService<LaboratoryBrokerModel>(), record, parameters)
    {
    }

    protected override Task BeforeFormOnLoadAsync()
    {
        Options ??= new BaseRecordFormOptions();
        // DefaultValues is created only when it is null, so values the caller passed in are kept.
        Options.DefaultValues ??= new Dictionary<string, object?>();
        // FilesParameters is replaced on each load, and unlike the gauge card no DefaultFileType
        // is set.
        Options.FilesParameters = new BaseRecordFormFilesParameters
        {
            HasFiles = true,
            AvailableFileTypeNames = new HashSet<FileType>([FileType.ДоговорОказаниеУслуг, FileType.Доверенность, FileType.ДокументСобственности, FileType.Прочее])
        };

        return base.BeforeFormOnLoadAsync();
    }
}
