using ExpertModels.Laboratory;

namespace Expert.Models
{
    /// <summary>
    /// Строка запроса: роль сотрудника ФГИС и функция, сопоставленная типу подписи.
    /// </summary>
    public class FgisEmployeeRoleFunctionModel
    {
        public int StaffId { get; set; }

        public StaffPlanType? StaffType { get; set; }

        public int EmployeeFgisId { get; set; }

        public string EmployeeFgisName { get; set; }

        public int PositionFgisId { get; set; }

        public string PositionFgisName { get; set; }

        public int FunctionFgisId { get; set; }

        public string FunctionFgisName { get; set; }
    }
}
