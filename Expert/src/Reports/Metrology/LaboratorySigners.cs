using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;
using ReportLib;

namespace Expert.Reports.Metrology;

/// <summary>
/// Подписанты документов лаборатории из штатного расписания, общие
/// для печатных форм лаборатории.
/// </summary>
internal static class LaboratorySigners
{
    /// <summary>
    /// Действующие записи штатного расписания выбранного адреса лаборатории
    /// только по подписантам нужных ролей. Сначала записи самого адреса, затем
    /// общие записи «Все адреса».
    /// </summary>
    public static async Task<IReadOnlyList<Signer>> ReadAsync(int laboratoryId, int laboratoryAddressId, System.DateTime dated)
    {
        await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);

        // Address-specific rows sort first, so Require, which takes the first match, prefers them
        // over the general rows. Sort then decides among several holders of one role.
        var rows = await db.QueryAsync<Signer>(@"select sp.StaffType, pos.[Name] as Position, s.NameShort
                from dbo.staff_plan sp
                     inner join dbo.staff_positions pos on pos.Id = sp.PositionId
                     inner join dbo.staff s on s.Id = sp.StaffId
               where s.LaboratoryId = @laboratoryId
                 and (sp.LaboratoryAddressId is null
                      or sp.LaboratoryAddressId = @laboratoryAddressId)
                 and sp.StaffType in (@boss, @metrologist)
                 and @dated between sp.[Start]
                     and isnull(sp.Expired, convert(date, '9999-12-31', 120))
               order by case when sp.LaboratoryAddressId = @laboratoryAddressId then 0 else 1 end,
                        sp.Sort, sp.Id",
        new
        {
            laboratoryId,
            laboratoryAddressId,
            dated,
            boss = StaffPlanType.Руководитель,
            metrologist = StaffPlanType.Эксперт
        });

        return rows.ToList();
    }

    /// <summary>
    /// Подписант роли <paramref name="type"/> или ошибка с именем отсутствующей роли.
    /// </summary>
    public static Signer Require(IEnumerable<Signer> signers, StaffPlanType type, string of)
    {
        // Only the first signer of the role is used, so any later matching rows are ignored.
        var signer = signers.FirstOrDefault(s => s.StaffType == type);

        return signer ?? throw new DocxTemplateException(
            $"Для {of} в штатном расписании не указан подписант «{type:G}».");
    }

    /// <summary>
    /// Подписант лаборатории с той же должностью, что и в штатном расписании.
    /// </summary>
    public sealed class Signer
    {
        public StaffPlanType StaffType { get; set; }
        public string Position { get; set; }
        /// <summary>
        /// NameShort is the short personal name printed under the signature.
        /// </summary>
        public string NameShort { get; set; }
    }
}
