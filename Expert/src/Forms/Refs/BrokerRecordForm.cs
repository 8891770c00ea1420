/*
 * Configures the record form for BrokerModel. It builds its own BrokersCrudService, and before
 * load it seeds a default for Start and allows attached files of four types. It also turns on a
 * parameters panel that uses BrokerParametersControl for the broker reference source type. All
 * settings are written into Options before the base load runs, so the base method sees them.
 */
using Expert.Controls;
using Expert.ParametersControls;
using Expert.Services;
using Expert.Utils;

using ExpertModels;
using ExpertModels.Parameters;

using System;
using System.Threading.Tasks;

namespace Expert.Forms.Refs
{
	public class BrokerRecordForm : BaseRecordForm<BrokerModel>
	{
		public BrokerRecordForm(BaseRecordFormOptions parameters = null)
			: base(new BrokersCrudService(), parameters)
		{ }

		public BrokerRecordForm(int id, BaseRecordFormOptions parameters = null)
			: base(new BrokersCrudService(), id, parameters)
		{ }

		public BrokerRecordForm(BrokerModel record, BaseRecordFormOptions parameters = null)
			: base(new BrokersCrudService(), record, parameters)
		{ }

		protected override Task BeforeFormOnLoadAsync()
		{
			Options ??= new BaseRecordFormOptions();

			Options.DefaultValues ??= [];

			// AddOrUpdate keeps the caller's other default values but replaces any Start value
			// they passed, using the current time after Trunc().
			Options.DefaultValues.AddOrUpdate(nameof(BrokerModel.Start), DateTime.Now.Trunc());

			// Plain assignment replaces any files or parameters settings the caller supplied in
			// the options.
			Options.FilesParameters = new BaseRecordFormFilesParameters
			{
				HasFiles = true,
				AvailableFileTypeNames =
				[
					FileType.Доверенность,
					FileType.ДоговорОказаниеУслуг,
					FileType.ДокументСобственности,
					FileType.Прочее
				]
			};

			Options.ParametersOptions = new BaseRecordFormParametersOptions
			{
				HasParameters = true,
				ParametersListControlType = typeof(BrokerParametersControl),
				HeightAdd = UiExts.ZoomToHeight(0, 10, 20),
				SourceTypes =
				[
					SourceType.СправочникБрокеры
				]
			};

			return base.BeforeFormOnLoadAsync();
		}
	}
}
