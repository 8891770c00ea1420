/*
 * Holds one ready PropertyChangedEventArgs per property name that the models announce, so raising
 * a change reuses a shared instance instead of allocating new arguments on each set. All 47
 * instances are created together when the class is first used and then live for the whole process.
 * PropertyName is read-only on these objects, so one instance can be passed to every listener and
 * thread. None of the names is empty or null, so each event names a single property rather than
 * all of them at once.
 */
using System.ComponentModel;

namespace FgisLibV2.Models
{
    /// <summary>
    /// Cached event arguments for the property names that the models raise, one per name.
    /// </summary>
    internal static class PropertyChangedArgs
    {
        /// <summary>
        /// Target-typed new builds each instance from its literal name. That string is not checked
        /// against any property, so a misspelt name would only produce a notification that no
        /// binding reacts to.
        /// </summary>
        public static readonly PropertyChangedEventArgs Building = new("Building");
        public static readonly PropertyChangedEventArgs City = new("City");
        public static readonly PropertyChangedEventArgs CityType = new("CityType");
        public static readonly PropertyChangedEventArgs DisplayName = new("DisplayName");
        public static readonly PropertyChangedEventArgs Email = new("Email");
        public static readonly PropertyChangedEventArgs FirstName = new("FirstName");
        public static readonly PropertyChangedEventArgs FlInn = new("FlInn");
        public static readonly PropertyChangedEventArgs Flat = new("Flat");
        /// <summary>
        /// The Head* entries are separate instances with distinct names, so a handler that switches
        /// on PropertyName can tell HeadInn from Inn, or HeadLastName from Surname.
        /// </summary>
        public static readonly PropertyChangedEventArgs HeadFirstName = new("HeadFirstName");
        public static readonly PropertyChangedEventArgs HeadInn = new("HeadInn");
        public static readonly PropertyChangedEventArgs HeadLastName = new("HeadLastName");
        public static readonly PropertyChangedEventArgs HeadMiddleName = new("HeadMiddleName");
        public static readonly PropertyChangedEventArgs HeadPosition = new("HeadPosition");
        public static readonly PropertyChangedEventArgs House = new("House");
        public static readonly PropertyChangedEventArgs Inn = new("Inn");
        public static readonly PropertyChangedEventArgs IsActive = new("IsActive");
        public static readonly PropertyChangedEventArgs Kpp = new("Kpp");
        public static readonly PropertyChangedEventArgs LegalForm = new("LegalForm");
        public static readonly PropertyChangedEventArgs LegalFormDictName = new("LegalFormDictName");
        public static readonly PropertyChangedEventArgs LegalFormIdOkpf = new("LegalFormIdOkpf");
        /// <summary>
        /// Name, DisplayName and NameShort are announced separately. A model whose DisplayName is
        /// derived from other fields has to raise DisplayName itself, because nothing here links
        /// the entries.
        /// </summary>
        public static readonly PropertyChangedEventArgs Name = new("Name");
        public static readonly PropertyChangedEventArgs NameDistrict = new("NameDistrict");
        public static readonly PropertyChangedEventArgs NameSettlement = new("NameSettlement");
        public static readonly PropertyChangedEventArgs NameShort = new("NameShort");
        public static readonly PropertyChangedEventArgs Ogrn = new("Ogrn");
        public static readonly PropertyChangedEventArgs OgrnDate = new("OgrnDate");
        public static readonly PropertyChangedEventArgs Ogrnip = new("Ogrnip");
        public static readonly PropertyChangedEventArgs OgrnipDate = new("OgrnipDate");
        public static readonly PropertyChangedEventArgs Patronymic = new("Patronymic");
        public static readonly PropertyChangedEventArgs PostCode = new("PostCode");
        public static readonly PropertyChangedEventArgs RegistrationDate = new("RegistrationDate");
        public static readonly PropertyChangedEventArgs SecondName = new("SecondName");
        public static readonly PropertyChangedEventArgs Snils = new("Snils");
        public static readonly PropertyChangedEventArgs StartDate = new("StartDate");
        public static readonly PropertyChangedEventArgs Street = new("Street");
        public static readonly PropertyChangedEventArgs StreetType = new("StreetType");
        public static readonly PropertyChangedEventArgs Subject = new("Subject");
        public static readonly PropertyChangedEventArgs SubjectCode = new("SubjectCode");
        public static readonly PropertyChangedEventArgs SubjectType = new("SubjectType");
        public static readonly PropertyChangedEventArgs Surname = new("Surname");
        public static readonly PropertyChangedEventArgs TaxAgencyName = new("TaxAgencyName");
        public static readonly PropertyChangedEventArgs TaxAuthorityName = new("TaxAuthorityName");
        public static readonly PropertyChangedEventArgs TaxAuthorityRegDate = new("TaxAuthorityRegDate");
        public static readonly PropertyChangedEventArgs TerminationTypeName = new("TerminationTypeName");
        public static readonly PropertyChangedEventArgs TypeDistrict = new("TypeDistrict");
        public static readonly PropertyChangedEventArgs TypeSettlement = new("TypeSettlement");
        /// <summary>
        /// Fields are initialised in the order they are written, but none depends on another, so
        /// the order has no effect and new names can go anywhere.
        /// </summary>
        public static readonly PropertyChangedEventArgs Workplaces = new("Workplaces");
    }
}
