using System.ComponentModel;

namespace ExpertModels
{
    /// <summary>
    /// Cached event arguments for the property names that the models raise, one per name.
    /// </summary>
    internal static class PropertyArgs
    {
        public static readonly PropertyChangedEventArgs BrandId = new("BrandId");
        public static readonly PropertyChangedEventArgs BrandName = new("BrandName");
        public static readonly PropertyChangedEventArgs Comments = new("Comments");
        public static readonly PropertyChangedEventArgs ConfigId = new("ConfigId");
        public static readonly PropertyChangedEventArgs ConfigName = new("ConfigName");
        public static readonly PropertyChangedEventArgs CreatedIndex = new("CreatedIndex");
        public static readonly PropertyChangedEventArgs Dated = new("Dated");
        public static readonly PropertyChangedEventArgs Dc = new("Dc");
        public static readonly PropertyChangedEventArgs DriveType = new("DriveType");
        public static readonly PropertyChangedEventArgs FrameId = new("FrameId");
        public static readonly PropertyChangedEventArgs FrameName = new("FrameName");
        public static readonly PropertyChangedEventArgs LaboratoryAddressId = new("LaboratoryAddressId");
        public static readonly PropertyChangedEventArgs LaboratoryAddressName = new("LaboratoryAddressName");
        public static readonly PropertyChangedEventArgs ModelId = new("ModelId");
        public static readonly PropertyChangedEventArgs ModelName = new("ModelName");
        public static readonly PropertyChangedEventArgs Name = new("Name");
        public static readonly PropertyChangedEventArgs TransmissionType = new("TransmissionType");
        public static readonly PropertyChangedEventArgs Vin = new("Vin");
    }
}
