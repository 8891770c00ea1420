/*
 * Record form for ContractModel that gets its CRUD service from UiExts.GetCrudService. Before the
 * base load runs, it allows file attachments of three types and preselects the service contract
 * type.
 */
using Expert.Controls;
using Expert.Services;
using Expert.Utils;

using ExpertModels;

using System.Threading.Tasks;

namespace Expert.Forms.Refs
{
	public class ContractRecordForm : BaseRecordForm<ContractModel>
	{
		public ContractRecordForm(BaseRecordFormOptions parameters = null)
			: base(UiExts.GetCrudService<ContractModel>(), parameters)
		{ }

		public ContractRecordForm(int id, BaseRecordFormOptions parameters = null)
			: base(UiExts.GetCrudService<ContractModel>(), id, parameters)
		{ }

		public ContractRecordForm(ContractModel record, BaseRecordFormOptions parameters = null)
			: base(UiExts.GetCrudService<ContractModel>(), record, parameters)
		{ }

		protected override Task BeforeFormOnLoadAsync()
		{
			Options ??= new BaseRecordFormOptions();

			// This assignment replaces any files settings the caller passed in the options; the
			// default type is also one of the allowed types.
			Options.FilesParameters = new BaseRecordFormFilesParameters
			{
				HasFiles = true,
				DefaultFileType = FileType.ДоговорОказаниеУслуг,
				AvailableFileTypeNames =
				[
					FileType.ДоговорОказаниеУслуг,
					FileType.ДоговорАренды,
					FileType.Прочее
				]
			};

			return base.BeforeFormOnLoadAsync();
		}
	}
}
