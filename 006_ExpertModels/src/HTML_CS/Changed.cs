using System.ComponentModel;

namespace ExpertModels.HTML_CS
{
    /// <summary>
    /// Cached event arguments for the property names that the models raise, one per name.
    /// </summary>
    internal static class Changed
    {
        public static readonly PropertyChangedEventArgs BrandId = new("BrandId");
        public static readonly PropertyChangedEventArgs BrandName = new("BrandName");
        public static readonly PropertyChangedEventArgs CategoryCode = new("CategoryCode");
        public static readonly PropertyChangedEventArgs CategoryId = new("CategoryId");
        public static readonly PropertyChangedEventArgs Code = new("Code");
        public static readonly PropertyChangedEventArgs Code1C = new("Code1C");
        public static readonly PropertyChangedEventArgs Comments = new("Comments");
        public static readonly PropertyChangedEventArgs ConfigTypeId = new("ConfigTypeId");
        public static readonly PropertyChangedEventArgs ConfigTypeName = new("ConfigTypeName");
        public static readonly PropertyChangedEventArgs EngineId = new("EngineId");
        public static readonly PropertyChangedEventArgs EngineName = new("EngineName");
        public static readonly PropertyChangedEventArgs FrameId = new("FrameId");
        public static readonly PropertyChangedEventArgs FrameName = new("FrameName");
        public static readonly PropertyChangedEventArgs LaboratoryAddressId = new("LaboratoryAddressId");
        public static readonly PropertyChangedEventArgs LaboratoryAddressName = new("LaboratoryAddressName");
        public static readonly PropertyChangedEventArgs MenuType = new("MenuType");
        public static readonly PropertyChangedEventArgs MenuTypeName = new("MenuTypeName");
        public static readonly PropertyChangedEventArgs ModelId = new("ModelId");
        public static readonly PropertyChangedEventArgs ModelName = new("ModelName");
        public static readonly PropertyChangedEventArgs Name = new("Name");
        public static readonly PropertyChangedEventArgs UserId = new("UserId");
        public static readonly PropertyChangedEventArgs UserName = new("UserName");
        public static readonly PropertyChangedEventArgs UserType = new("UserType");
        public static readonly PropertyChangedEventArgs Visible = new("Visible");
    }
}
