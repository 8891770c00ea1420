/*
 * Validates equipment rows read from a spreadsheet and then writes them to SQL Server in one
 * transaction. ValidateAsync runs first: it clears and refills each row's Error, GaugeId (a match
 * by inventory number among the address's gauges) and Tag (a new designation built from the
 * address's existing designations). WriteAsync then takes only the rows without errors and passes
 * each one through the same ordered steps: type, contract, gauge, ranges, check, ownership row,
 * state row. Every step receives the same connection and transaction, so any exception rolls back
 * the whole workbook. SuggestTagPrefixAsync can be called beforehand to propose the prefix that
 * ValidateAsync needs.
 */
using Dapper;
using ExpertModels;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Text.RegularExpressions;

namespace Expert.Services;

/// <summary>
/// Импорт оборудования из макета Excel: проверка строк, присвоение обозначений и
/// сохранение типов СИ, контрактов, оборудования, диапазонов, поверок, строк владения
/// и состояния. Один макет адреса проходит одной транзакцией.
/// </summary>
public class EquipmentImportService
{
	/// <summary>
	/// Each CRUD helper is created with the service, and every insert or update it makes is given
	/// the caller's transaction.
	/// </summary>
	private readonly GaugesService _gaugesCrud = new();
	private readonly BaseCrudService<GaugeTypeModel> _typesCrud = new();
	private readonly BaseCrudService<GaugeRangeModel> _rangesCrud = new();
	private readonly BaseCrudService<GaugesCheckModel> _checksCrud = new();
	private readonly BaseCrudService<ContractModel> _contractsCrud = new();
	private readonly BaseCrudService<GaugeOwnerModel> _ownersCrud = new();
	private readonly BaseCrudService<GaugeStateModel> _statesCrud = new();

	/// <summary>
	/// Проверяет строки: помечает битые и заодно находит уже заведённое оборудование
	/// этого адреса по инвентарному номеру с обозначением (GaugeId / Tag).
	/// </summary>
	public async Task ValidateAsync(List<EquipmentExcelModel> rows, int laboratoryAddressId, string tagPrefix)
	{
		await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);

		// 1) что уже заведено на адресе
		var existing = (await db.QueryAsync<(int Id, string InvNo, string Tag)>(
				"""
						select g.Id, g.InvNo, g.Tag
						  from dbo.gauges g
						  where g.LaboratoryAddressId = @laboratoryAddressId
						""",
				new { laboratoryAddressId }))
			.ToList();
		// Existing designations, compared case-insensitively under the current culture; AssignTags
		// later adds each new tag here, so rows in the same batch cannot collide.
		var occupied = new HashSet<string>(
			existing.Select(s => s.Tag).Where(w => !string.IsNullOrWhiteSpace(w)),
			StringComparer.CurrentCultureIgnoreCase);
		// If several existing gauges share a normalized inventory number, the Id of the first one
		// returned by the query wins.
		var gaugeByInv = existing
			.Where(w => !string.IsNullOrWhiteSpace(w.InvNo))
			.GroupBy(g => EquipmentImportParser.Normalize(g.InvNo).ToLowerInvariant())
			.ToDictionary(k => k.Key, v => v.First().Id);

		// 2) построчная проверка
		var seenInInput = new Dictionary<string, int>();
		// seenInInput maps each normalized inventory number to the SheetRow where it first
		// appeared, so later duplicates can point back to that row.
		foreach (var row in rows)
		{
			// Results from an earlier validation pass are cleared, so running validation again
			// over the same list starts fresh.
			row.GaugeId = null;
			row.Tag = null;

			var errors = new List<string>();
			if (string.IsNullOrWhiteSpace(row.TypeName))
				errors.Add("не указано наименование");
			if (string.IsNullOrWhiteSpace(row.InvNo))
				errors.Add("не указан инвентарный номер");
			if (row.Kind != null && !IsKnownKind(row.Kind))
				errors.Add($"неизвестный вид оборудования «{row.Kind}»");

			// поверка разобрана лишь частично — это ошибка макета
			if (row.CheckDocument != null)
			{
				if (!row.CheckFrom.HasValue)
					errors.Add("в поверке не разобрана дата начала");
				if (!row.CheckTo.HasValue)
					errors.Add("в поверке не разобрана дата окончания");
			}

			// тип владения есть, а основания нет — строка владения не получится
			if (row.OwnershipTypeName != null && row.ContractNo == null)
				errors.Add("не разобраны реквизиты документа-основания");

			// повтор инвентарного номера внутри макета: вторую строку молча перезаписать нельзя
			if (!string.IsNullOrWhiteSpace(row.InvNo))
			{
				// Lookup key for duplicates and existing equipment, built the same way as the
				// gaugeByInv keys: run through EquipmentImportParser.Normalize, then lower-cased.
				var inv = EquipmentImportParser.Normalize(row.InvNo).ToLowerInvariant();
				// Only the first occurrence is recorded; the second and later rows get the error
				// and are skipped at write time.
				if (seenInInput.TryGetValue(inv, out var firstSheetRow))
					errors.Add($"инвентарный номер повторяется, уже был в строке {firstSheetRow}");
				else
					seenInInput[inv] = row.SheetRow;

				// GaugeId is set even when the row has other errors, so such a row is still
				// excluded from tag assignment.
				if (gaugeByInv.TryGetValue(inv, out var gaugeId))
					row.GaugeId = gaugeId;
			}

			// Several messages are joined into one string, for example "не указано наименование;
			// не указан инвентарный номер".
			row.Error = errors.Count == 0 ? null : string.Join("; ", errors);
		}

		// 3) обозначения новым строкам — только если задан префикс
		if (string.IsNullOrWhiteSpace(tagPrefix))
		{
			// Rows that match existing gauges keep their existing tag and need no prefix, so only
			// new, otherwise valid rows get this error.
			foreach (var row in rows.Where(w => !w.HasError && !w.GaugeId.HasValue))
				row.Error = "не задан префикс обозначений в макете";
			return;
		}

		// Rows with errors get no tag; the prefix is trimmed so that it compares equal to the
		// prefix part of stored tags.
		AssignTags(rows.Where(w => !w.HasError).ToList(), tagPrefix.Trim(), occupied);
	}

	private static bool IsKnownKind(string kind) => ParseKind(kind) != null;

	/// <summary>
	/// A null result from Normalize maps to СИ. Text that is not one of the three codes maps to
	/// null, which IsKnownKind reports as an error and WriteAsync replaces with СИ.
	/// </summary>
	private static GaugeKind? ParseKind(string kind) =>
		EquipmentImportParser.Normalize(kind)?.ToUpperInvariant() switch
		{
			null => GaugeKind.СИ,
			"СИ" => GaugeKind.СИ,
			"ИО" => GaugeKind.ИО,
			"ВО" => GaugeKind.ВО,
			_ => null
		};

	/// <summary>
	/// Вид контроля по виду оборудования: СИ и ИО получают свой вид контроля,
	/// прочее оборудование — «Нет контроля».
	/// </summary>
	private static MetrologicalControlKind ControlByKind(GaugeKind kind) => kind switch
	{
		GaugeKind.СИ => MetrologicalControlKind.Поверка,
		GaugeKind.ИО => MetrologicalControlKind.Аттестация,
		_ => MetrologicalControlKind.НеТребуется
	};

	/// <summary>
	/// Один макет — одна транзакция: ошибка посреди документа — откат всего.
	/// </summary>
	public async Task<EquipmentImportResult> WriteAsync(List<EquipmentExcelModel> rows, int laboratoryAddressId, int ownerId)
	{
		var result = new EquipmentImportResult();

		await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
		await db.OpenAsync();
		// Every later query and insert runs inside this transaction, so lookups see rows added
		// earlier in the same import, such as a type or contract created for a previous row.
		await using var trn = await db.BeginTransactionAsync();
		try
		{
			// The lookup tables are read once per import, with keys normalized and lower-cased so
			// that spreadsheet text can be matched.
			var ownershipTypes = await LoadDictionaryAsync(db, trn, "ownership_types");
			var contractKinds = await LoadDictionaryAsync(db, trn, "contract_kinds");
			var stateKinds = await LoadDictionaryAsync(db, trn, "gauge_state_kinds");
			// Picks the first state kind flagged operational, ordered by Sort and then Id; when
			// there is none, EnsureStateRowAsync writes no state rows.
			var operationalStateId = await db.ExecuteScalarAsync<int?>(
				"select top (1) Id from dbo.gauge_state_kinds where IsOperational = 1 order by Sort, Id",
				transaction: trn);

			foreach (var row in rows)
			{
				// Rows flagged during validation are only counted and never reach the database.
				if (row.HasError)
				{
					result.Skipped++;
					continue;
				}

				var kind = ParseKind(row.Kind) ?? GaugeKind.СИ;
				// The order matters: the type Id and control kind feed the gauge insert, the
				// contract Id feeds the ownership row, and the gauge Id feeds the check, ownership
				// and state rows.
				var (typeId, control) = await EnsureTypeAsync(db, trn, row, kind, result);
				var contractId = await EnsureContractAsync(db, trn, row, contractKinds, result);
				var gaugeId = await UpsertGaugeAsync(db, trn, row, typeId, control, laboratoryAddressId, result);
				await EnsureRangesAsync(db, trn, row, typeId, result);
				await EnsureCheckAsync(db, trn, row, gaugeId, result);
				await EnsureOwnerRowAsync(db, trn, row, gaugeId, ownerId, contractId, ownershipTypes, result);
				await EnsureStateRowAsync(db, trn, row, gaugeId, laboratoryAddressId, operationalStateId, stateKinds, result);
			}

			await trn.CommitAsync();
			return result;
		}
		catch
		{
			// The rollback undoes every row written so far; the exception is rethrown, so the
			// caller gets no partial result.
			await trn.RollbackAsync();
			throw;
		}
	}

	private static async Task<Dictionary<string, int>> LoadDictionaryAsync(SqlConnection db, IDbTransaction trn, string table)
	{
		// The table name is put straight into the SQL text, so only the fixed names passed in by
		// WriteAsync are used.
		var rows = await db.QueryAsync<(int Id, string Name)>($"select Id, [Name] from dbo.{table}", transaction: trn);
		var map = new Dictionary<string, int>();
		foreach (var (id, name) in rows)
		{
			// Names that normalize to null are dropped; when two names collide after
			// normalization, the first row returned keeps its Id.
			var key = EquipmentImportParser.Normalize(name)?.ToLowerInvariant();
			if (key != null && !map.ContainsKey(key))
				map[key] = id;
		}
		return map;
	}

	private async Task<(int TypeId, MetrologicalControlKind Control)> EnsureTypeAsync(
		SqlConnection db, IDbTransaction trn, EquipmentExcelModel row, GaugeKind kind, EquipmentImportResult result)
	{
		// The lookup uses the normalized name as it is, so case and accent matching depend on the
		// column's collation.
		var name = EquipmentImportParser.Normalize(row.TypeName);
		var typeId = await db.QuerySingleOrDefaultAsync<int?>(
			"select Id from dbo.gauge_types where [Name] = @name", new { name }, trn);
		if (typeId != null)
		{
			// тип уже заведён: поля справочника дополняются, но не перетираются
			await db.ExecuteAsync(
				"""
						update dbo.gauge_types
						   set GrsiNo                 = isnull(GrsiNo, @GrsiNo),
						       Manufacturer           = isnull(Manufacturer, @Manufacturer),
						       ManufacturerCountry    = isnull(ManufacturerCountry, @Country),
						       SoftwareName           = isnull(SoftwareName, @Software),
						       ProductCharacteristics = isnull(ProductCharacteristics, @Characteristics),
						       GaugeType              = isnull(GaugeType, @Kind),
						       ControlType            = isnull(ControlType, @Control)
						 where Id = @Id
						""",
				new
				{
					Id = typeId.Value,
					row.GrsiNo,
					row.Manufacturer,
					Country = row.ManufacturerCountry,
					Software = row.SoftwareName,
					Characteristics = row.ProductCharacteristics,
					Kind = (int)kind,
					Control = (int)ControlByKind(kind)
				},
				trn);
			// после дополнения перечитываем фактический вид контроля заведённого типа
			var savedControl = await db.ExecuteScalarAsync<int?>(
				"select ControlType from dbo.gauge_types where Id = @Id", new { Id = typeId.Value }, trn);
			// The stored ControlType may differ from the row's kind. For example, an existing type
			// with Аттестация stays Аттестация even when the row says СИ, and that stored value
			// decides HasChecks for a new gauge.
			return (typeId.Value, savedControl.HasValue ? (MetrologicalControlKind)savedControl.Value : ControlByKind(kind));
		}

		// A new type takes its kind and control straight from the row; the counter counts only
		// newly created types.
		var type = new GaugeTypeModel
		{
			Name = name,
			GaugeType = kind,
			ControlType = ControlByKind(kind),
			GrsiNo = row.GrsiNo,
			Manufacturer = row.Manufacturer,
			ManufacturerCountry = row.ManufacturerCountry,
			SoftwareName = row.SoftwareName,
			ProductCharacteristics = row.ProductCharacteristics
		};
		var id = await _typesCrud.InsertAsync(type, trn);
		result.TypesCreated++;
		return (id, ControlByKind(kind));
	}

	private async Task<int?> EnsureContractAsync(
		SqlConnection db, IDbTransaction trn, EquipmentExcelModel row,
		Dictionary<string, int> contractKinds, EquipmentImportResult result)
	{
		// A contract needs both a number and a date; without either, the ownership row is written
		// without a contract.
		if (string.IsNullOrWhiteSpace(row.ContractNo) || row.ContractDate == null)
			return null;

		var kindName = EquipmentImportParser.Normalize(row.ContractKindName)?.ToLowerInvariant();
		// An unknown or empty contract kind falls back to the "иное" entry; if that entry does not
		// exist either, no contract is linked.
		if (kindName == null || !contractKinds.TryGetValue(kindName, out var kindId))
		{
			if (!contractKinds.TryGetValue("иное", out kindId))
				return null;
		}

		// Contracts are reused when kind, number and date all match, so repeated rows for the same
		// contract share one record.
		var existing = await db.QuerySingleOrDefaultAsync<int?>(
			"""
					select Id from dbo.contracts
					 where ContractKindId = @kindId and No = @no and Dated = @dated
					""",
			new { kindId, no = row.ContractNo, dated = row.ContractDate.Value }, trn);
		if (existing != null)
			return existing;

		var contract = new ContractModel
		{
			ContractKindId = kindId,
			No = row.ContractNo,
			Dated = row.ContractDate.Value
		};
		var id = await _contractsCrud.InsertAsync(contract, trn);
		result.ContractsCreated++;
		return id;
	}

	private async Task<int> UpsertGaugeAsync(
		SqlConnection db, IDbTransaction trn, EquipmentExcelModel row, int typeId,
		MetrologicalControlKind control, int laboratoryAddressId, EquipmentImportResult result)
	{
		// Matched gauges are read again inside the transaction, because the database may have
		// changed since validation.
		if (row.GaugeId != null)
		{
			var gauge = await _gaugesCrud.GetAsync(row.GaugeId.Value, trn);
			// Throwing here aborts the whole workbook, not only this row.
			if (gauge == null || gauge.LaboratoryAddressId != laboratoryAddressId)
				throw new InvalidOperationException(
					$"Строка {row.SheetRow}: найденное оборудование стоит на другом адресе. " +
					"Откройте книгу заново.");
			// The type is always replaced, but factory number, year and completeness only fill
			// empty fields; InvNo and Tag stay as they are.
			gauge.GaugeTypeId = typeId;
			gauge.FactoryNo ??= row.FactoryNo;
			gauge.ProducedYear ??= row.ProducedYear;
			gauge.Completeness ??= row.Completeness;
			await _gaugesCrud.UpdateAsync(gauge, trn);
			result.GaugesUpdated++;
			return gauge.Id;
		}

		// обозначение присвоено проверкой; если оно уже занято — подобрать свободное
		var tag = await FreeTagAsync(db, trn, laboratoryAddressId, row.Tag ?? row.InvNo);

		// When validation gave no tag, the inventory number is used as the desired tag.
		var model = new GaugeModel
		{
			LaboratoryAddressId = laboratoryAddressId,
			GaugeTypeId = typeId,
			Tag = tag,
			InvNo = row.InvNo,
			FactoryNo = row.FactoryNo,
			HasChecks = control != MetrologicalControlKind.НеТребуется,
			ProducedYear = row.ProducedYear,
			Completeness = row.Completeness
		};
		var gaugeId = await _gaugesCrud.InsertAsync(model, trn);
		result.GaugesCreated++;
		return gaugeId;
	}

	private static async Task<string> FreeTagAsync(SqlConnection db, IDbTransaction trn, int laboratoryAddressId, string desired)
	{
		// Tries the desired tag first, then adds a numbered ending starting at 2. For example,
		// with "L-SI001" taken, "L-SI001-2" is tried, then "L-SI001-3".
		var tag = desired;
		var suffix = 1;
		while (await db.ExecuteScalarAsync<int>(
				"""
						select count(*) from dbo.gauges
						  where LaboratoryAddressId = @laboratoryAddressId and Tag = @tag
						""",
				new { laboratoryAddressId, tag }, trn) > 0)
		{
			suffix++;
			tag = $"{desired}-{suffix}";
		}
		return tag;
	}

	private async Task EnsureRangesAsync(SqlConnection db, IDbTransaction trn, EquipmentExcelModel row,
		int typeId, EquipmentImportResult result)
	{
		// Ranges belong to the type, not to the gauge.
		if (row.Ranges.Count == 0)
			return;

		// у типа уже есть диапазоны — не дублируем
		var existing = await db.ExecuteScalarAsync<int>(
			"select count(*) from dbo.gauge_ranges where GaugeTypeId = @typeId", new { typeId }, trn);
		// Once one row has written ranges for a type, later rows of the same type in this import
		// find them and add nothing.
		if (existing > 0)
			return;

		var sort = 0;
		foreach (var range in row.Ranges)
		{
			// Sort values go 10, 20, 30 in spreadsheet order.
			sort += 10;
			var model = new GaugeRangeModel
			{
				GaugeTypeId = typeId,
				ParameterName = range.ParameterName ?? row.ProductCharacteristics ?? row.TypeName,
				RangeText = range.RangeText,
				ErrorLimit = range.ErrorLimit,
				Sort = sort
			};
			await _rangesCrud.InsertAsync(model, trn);
			result.RangesCreated++;
		}
	}

	private async Task EnsureCheckAsync(SqlConnection db, IDbTransaction trn, EquipmentExcelModel row,
		int gaugeId, EquipmentImportResult result)
	{
		// запись без полного набора полей не создаём
		if (row.CheckDocument == null || !row.CheckFrom.HasValue || !row.CheckTo.HasValue)
			return;

		// A check counts as a duplicate when the same gauge already has the same document,
		// whatever its dates.
		var existing = await db.ExecuteScalarAsync<int>(
			"""
					select count(*) from dbo.gauges_checks
					 where GaugeId = @gaugeId and Document = @document
					""",
			new { gaugeId, document = row.CheckDocument }, trn);
		if (existing > 0)
			return;

		var check = new GaugesCheckModel
		{
			GaugeId = gaugeId,
			Document = row.CheckDocument,
			Start = row.CheckFrom.Value,
			Expired = row.CheckTo.Value,
			ArshinId = row.ArshinId,
			Delimeter = DelimeterType.НеМенять
		};
		await _checksCrud.InsertAsync(check, trn);
		result.ChecksCreated++;
	}

	/// <summary>
	/// Исходная строка владения: создаётся, только если у оборудования ещё нет ни одной.
	/// Тип владения берётся из макета, а если он не распознан — «собственность».
	/// </summary>
	private async Task EnsureOwnerRowAsync(
		SqlConnection db, IDbTransaction trn, EquipmentExcelModel row, int gaugeId, int ownerId,
		int? contractId, Dictionary<string, int> ownershipTypes, EquipmentImportResult result)
	{
		// Only a gauge's first ownership row is written here; existing history is never changed.
		var exists = await db.ExecuteScalarAsync<int>(
			"select count(*) from dbo.gauge_owners where GaugeId = @gaugeId", new { gaugeId }, trn);
		if (exists > 0)
			return;

		// A missing or unknown ownership type falls back to "собственность"; if the lookup table
		// has no such entry, no ownership row is written.
		var typeName = EquipmentImportParser.Normalize(row.OwnershipTypeName)?.ToLowerInvariant();
		if (typeName == null || !ownershipTypes.TryGetValue(typeName, out var ownershipTypeId))
		{
			if (!ownershipTypes.TryGetValue("собственность", out ownershipTypeId))
				return;
		}
		// The temporary flag comes from the ownership kind, read inside the same transaction.
		var kind = await GaugeRegisterService.OwnershipKindAsync(ownershipTypeId, trn);

		var owner = new GaugeOwnerModel
		{
			GaugeId = gaugeId,
			Period = PeriodFor(row),
			OwnerId = ownerId,
			OwnershipTypeId = ownershipTypeId,
			ContractId = contractId,
			IsTemporary = kind.IsTemporary,
			Note = "Первичная загрузка справочника"
		};
		await _ownersCrud.InsertAsync(owner, trn);
		result.OwnerRowsCreated++;
	}

	/// <summary>
	/// Исходное состояние — первое работоспособное состояние справочника. Создаётся,
	/// только если у оборудования ещё нет строк состояния.
	/// </summary>
	private async Task EnsureStateRowAsync(
		SqlConnection db, IDbTransaction trn, EquipmentExcelModel row, int gaugeId,
		int laboratoryAddressId, int? operationalStateId,
		Dictionary<string, int> stateKinds, EquipmentImportResult result)
	{
		// Without an operational state kind in the lookup table, there is nothing to record.
		if (operationalStateId == null)
			return;
		var exists = await db.ExecuteScalarAsync<int>(
			"select count(*) from dbo.gauge_states where GaugeId = @gaugeId", new { gaugeId }, trn);
		if (exists > 0)
			return;

		var state = new GaugeStateModel
		{
			GaugeId = gaugeId,
			Period = PeriodFor(row),
			StateKindId = operationalStateId.Value,
			LaboratoryAddressId = laboratoryAddressId,
			InstallLocation = row.InstallLocation,
			Note = "Первичная загрузка справочника"
		};
		await _statesCrud.InsertAsync(state, trn);
		result.StateRowsCreated++;
	}

	/// <summary>
	/// Начало периода: 1 января года ввода в эксплуатацию, иначе дата начала поверки,
	/// иначе сегодняшний день; не раньше даты документа-основания.
	/// </summary>
	private static DateTime PeriodFor(EquipmentExcelModel row)
	{
		DateTime period;
		// Example: with CommissionedYear Y and no contract, the period starts on 1 January of Y; a
		// contract dated later that year moves the start to the contract date.
		if (row.CommissionedYear is { } year)
			period = new DateTime(year, 1, 1);
		else if (row.CheckFrom is { } checkFrom)
			period = checkFrom;
		else
			period = DateTime.Today;

		// The period never starts before the document it is based on.
		if (row.ContractDate is { } contractDate && contractDate > period)
			period = contractDate;
		return period;
	}

	// --- обозначения со схемой -----------------------------------------------

	/// <summary>Схема обозначения: префикс + код вида (по схеме) + номер с нулями.</summary>
	private sealed class TagScheme
	{
		/// <summary>
		/// Prefix as it is used when building tags; UseKindCode inserts SI, IO or VO between the
		/// prefix and the number.
		/// </summary>
		public string Prefix { get; init; }
		public bool UseKindCode { get; init; }
		public int Width { get; init; } = 3;
	}

	/// <summary>
	/// The lazy prefix takes everything before the last kind code that is directly followed by the
	/// final digits. For example, "LAB-SI007" gives "LAB-", "SI", "007". The codes are matched
	/// case-sensitively.
	/// </summary>
	private static readonly Regex TagRe = new(@"^(.*?)(SI|IO|VO)(\d+)$", RegexOptions.Compiled);
	/// <summary>
	/// The prefix must end in a non-digit. For example, "LAB-0042" gives "LAB-" and "0042".
	/// </summary>
	private static readonly Regex PlainTagRe = new(@"^(.*?[^0-9])(\d+)$", RegexOptions.Compiled);

	/// <summary>Схема (префикс, буквы вида, ширина номера) по уже заведённым обозначениям адреса.</summary>
	private static TagScheme DetectScheme(IEnumerable<string> tags, string prefix)
	{
		// The lists are used only for their counts.
		var withKind = new List<int>();
		var plain = new List<int>();
		var width = 3;
		var plainWidth = 4;
		foreach (var tag in tags)
		{
			if (string.IsNullOrWhiteSpace(tag))
				continue;
			var match = TagRe.Match(tag);
			// The kind-code pattern is tried first, so a tag that fits both patterns counts toward
			// the kind-code scheme; a null prefix accepts any prefix.
			if (match.Success && (prefix == null || match.Groups[1].Value.Equals(prefix, StringComparison.CurrentCultureIgnoreCase)))
			{
				withKind.Add(1);
				// The width comes from the last matching tag seen, not from the widest one.
				width = match.Groups[3].Value.Length;
				continue;
			}
			var plainMatch = PlainTagRe.Match(tag);
			if (plainMatch.Success && (prefix == null || plainMatch.Groups[1].Value.Equals(prefix, StringComparison.CurrentCultureIgnoreCase)))
			{
				plain.Add(1);
				plainWidth = plainMatch.Groups[2].Value.Length;
			}
		}

		// A tie, including no matching tags at all, chooses kind codes with width 3; the plain
		// scheme wins only when plain tags outnumber kind-code tags.
		var useKindCode = withKind.Count >= plain.Count;
		return new TagScheme
		{
			Prefix = prefix,
			UseKindCode = useKindCode,
			Width = useKindCode ? width : plainWidth
		};
	}

	/// <summary>
	/// Префикс адреса по уже заведённым обозначениям: префикс, которым обозначено
	/// больше всего оборудования адреса. Нет обозначений — null.
	/// </summary>
	public async Task<string> SuggestTagPrefixAsync(int laboratoryAddressId)
	{
		await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
		var existing = (await db.QueryAsync<string>(
				"select Tag from dbo.gauges where LaboratoryAddressId = @laboratoryAddressId",
				new { laboratoryAddressId }))
			.ToList();
		var counts = new Dictionary<string, int>();
		foreach (var tag in existing)
		{
			if (string.IsNullOrWhiteSpace(tag))
				continue;
			var match = TagRe.Match(tag);
			// Same split as DetectScheme. A tag such as "SI001" gives an empty prefix, and an
			// empty string can therefore be the suggestion.
			string prefix = match.Success ? match.Groups[1].Value : null;
			if (prefix == null)
			{
				var plain = PlainTagRe.Match(tag);
				if (!plain.Success)
					continue;
				prefix = plain.Groups[1].Value;
			}
			// Prefix keys are case-sensitive here, so "Lab-" and "LAB-" are counted apart.
			counts.TryGetValue(prefix, out var count);
			counts[prefix] = count + 1;
		}
		// The most frequent prefix wins; ties go to the alphabetically first key under the default
		// string comparison.
		return counts.Count == 0
			? null
			: counts.OrderByDescending(o => o.Value).ThenBy(o => o.Key).First().Key;
	}

	/// <summary>
	/// The letters are Latin, matching TagRe, while the enum values are written in Cyrillic.
	/// </summary>
	private static string TagKindCode(GaugeKind kind) => kind switch
	{
		GaugeKind.СИ => "SI",
		GaugeKind.ИО => "IO",
		GaugeKind.ВО => "VO",
		_ => "SI"
	};

	/// <summary>Новым строкам без обозначения — префикс + код вида по схеме + очередной свободный номер.</summary>
	private static void AssignTags(List<EquipmentExcelModel> rows, string prefix, ICollection<string> occupied)
	{
		// The scheme is chosen from all occupied tags with this prefix, and only tags that fit
		// that scheme feed the counters below.
		var scheme = DetectScheme(occupied, prefix);
		var next = new Dictionary<string, int>();
		// next holds the highest number in use for each kind code; with the plain scheme every tag
		// shares the empty code.
		foreach (var tag in occupied)
		{
			if (string.IsNullOrWhiteSpace(tag))
				continue;

			string kindCode;
			string digits;
			if (scheme.UseKindCode)
			{
				var match = TagRe.Match(tag);
				if (!match.Success || !match.Groups[1].Value.Equals(prefix, StringComparison.CurrentCultureIgnoreCase))
					continue;
				kindCode = match.Groups[2].Value;
				digits = match.Groups[3].Value;
			}
			else
			{
				var match = PlainTagRe.Match(tag);
				if (!match.Success || !match.Groups[1].Value.Equals(prefix, StringComparison.CurrentCultureIgnoreCase))
					continue;
				kindCode = string.Empty;
				digits = match.Groups[2].Value;
			}

			// Digit groups too long for an int are skipped and do not raise the counter.
			if (int.TryParse(digits, out var n))
			{
				next.TryGetValue(kindCode, out var current);
				if (n > current)
					next[kindCode] = n;
			}
		}

		foreach (var row in rows)
		{
			// Rows matched to existing gauges keep the tag they already have.
			if (row.GaugeId != null)
				continue;
			// With the plain scheme the kind is ignored and all kinds share one number sequence.
			var kindCode = scheme.UseKindCode ? TagKindCode(ParseKind(row.Kind) ?? GaugeKind.СИ) : string.Empty;
			string tag;
			do
			{
				next.TryGetValue(kindCode, out var n);
				n++;
				next[kindCode] = n;
				// The zero format pads to the width but never cuts: with width 3, number 7 gives
				// "007" and 1000 gives "1000". Example: occupied "LAB-SI007" and "LAB-IO002" with
				// prefix "LAB-" give a new ИО row "LAB-IO003" and a new СИ row "LAB-SI008".
				tag = prefix + kindCode + n.ToString(new string('0', scheme.Width));
			}
			while (occupied.Contains(tag));
			// The new tag is added to occupied at once, so the next row in the batch moves past
			// it; the write step checks it again against the database.
			occupied.Add(tag);
			row.Tag = tag;
		}
	}
}
