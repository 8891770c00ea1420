/*
 * Another internal set of const property names for change notifications, each equal to its field
 * name. It has its own entries, such as MasterId, RangeFrom and Sort, and shares some, such as
 * BrandId and Name.
 */
namespace ExpertModels
{
    /// <summary>
    /// Names of the model properties that the models raise change notifications for, one per name.
    /// </summary>
    internal static class ModelProperties
    {
        /// <summary>
        /// Being const, a changed value reaches callers only when they are recompiled.
        /// </summary>
        public const string BrandId = "BrandId";
        public const string BrandName = "BrandName";
        public const string Code1C = "Code1C";
        public const string IsArchive = "IsArchive";
        public const string MasterId = "MasterId";
        public const string MasterName = "MasterName";
        public const string Name = "Name";
        public const string OutputFormat = "OutputFormat";
        public const string ParameterComboValues = "ParameterComboValues";
        public const string ParameterFraction = "ParameterFraction";
        public const string ParameterId = "ParameterId";
        public const string ParameterName = "ParameterName";
        public const string ParameterTag = "ParameterTag";
        public const string ParameterType = "ParameterType";
        public const string RangeFrom = "RangeFrom";
        public const string RangeTo = "RangeTo";
        public const string Sort = "Sort";
        public const string Value = "Value";
    }
}
