/*
 * Gives the models one compile-time string per property name, for use when they raise change
 * notifications. Each value equals its field name. Because they are const, the strings are copied
 * into every call site when it is compiled, and the class is internal, so only this assembly can
 * use them.
 */
namespace ExpertModels.HTML_CS
{
    /// <summary>
    /// Names of the properties that the models raise change notifications for, one per name.
    /// </summary>
    internal static class Changed
    {
        /// <summary>
        /// Listeners match on this exact string, so it has to equal the property's name. Names such
        /// as BrandId or FrameId also appear in the other name classes, and each is a separate
        /// constant, so changing one leaves the others as they are.
        /// </summary>
        public const string BrandId = "BrandId";
        public const string BrandName = "BrandName";
        public const string CategoryCode = "CategoryCode";
        public const string CategoryId = "CategoryId";
        public const string Code = "Code";
        public const string Code1C = "Code1C";
        public const string Comments = "Comments";
        public const string ConfigTypeId = "ConfigTypeId";
        public const string ConfigTypeName = "ConfigTypeName";
        public const string EngineId = "EngineId";
        public const string EngineName = "EngineName";
        public const string FrameId = "FrameId";
        public const string FrameName = "FrameName";
        public const string LaboratoryAddressId = "LaboratoryAddressId";
        public const string LaboratoryAddressName = "LaboratoryAddressName";
        public const string MenuType = "MenuType";
        public const string MenuTypeName = "MenuTypeName";
        public const string ModelId = "ModelId";
        public const string ModelName = "ModelName";
        public const string Name = "Name";
        public const string UserId = "UserId";
        public const string UserName = "UserName";
        public const string UserType = "UserType";
        public const string Visible = "Visible";
    }
}
