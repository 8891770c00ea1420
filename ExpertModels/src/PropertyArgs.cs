/*
 * Internal const property names for change notifications, each equal to its field name. This set
 * adds names such as Vin, Dated, DriveType and TransmissionType to the ones shared with the other
 * name classes.
 */
namespace ExpertModels
{
    /// <summary>
    /// Names of the properties that the models raise change notifications for, one per name.
    /// </summary>
    internal static class PropertyArgs
    {
        /// <summary>
        /// Listeners compare this string with the property's name, so the two must match exactly.
        /// </summary>
        public const string BrandId = "BrandId";
        public const string BrandName = "BrandName";
        public const string Comments = "Comments";
        public const string ConfigId = "ConfigId";
        public const string ConfigName = "ConfigName";
        public const string CreatedIndex = "CreatedIndex";
        public const string Dated = "Dated";
        public const string Dc = "Dc";
        public const string DriveType = "DriveType";
        public const string FrameId = "FrameId";
        public const string FrameName = "FrameName";
        public const string LaboratoryAddressId = "LaboratoryAddressId";
        public const string LaboratoryAddressName = "LaboratoryAddressName";
        public const string ModelId = "ModelId";
        public const string ModelName = "ModelName";
        public const string Name = "Name";
        public const string TransmissionType = "TransmissionType";
        public const string Vin = "Vin";
    }
}
