/*
 * Describes an uploaded file's metadata, including id, name without extension, extension, byte
 * size, load and expiry dates, uploader id, MIME type, part number and detached signatures, each
 * bound to a camelCase JSON key. Like EmployeeWorkplaceModel, it raises PropertyChanged directly
 * instead of inheriting BaseModel, and each setter notifies only when the new value differs.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models
{
    public class FileUploadModel : INotifyPropertyChanged
    {
        private string? _Id;
        private string? _Name;
        private string? _Extension;
        /// <summary>
        /// A long byte count allows sizes above the 2 GB limit of int.
        /// </summary>
        private long _Size;
        /// <summary>
        /// A non-nullable DateTime, so a payload without loadDate leaves DateTime.MinValue rather
        /// than null.
        /// </summary>
        private DateTime _LoadDate;
        private string? _UserId;
        /// <summary>
        /// Nullable, so a file with no expiry can be told apart from one holding a real date.
        /// </summary>
        private DateTime? _ExpirationDate;
        private string? _MimeType;
        /// <summary>
        /// Defaults to 0 when the payload has no partId, so 0 cannot by itself distinguish a first
        /// part from an unsplit file.
        /// </summary>
        private int _PartId;

        /// <summary>
        /// Starts as an empty list, so a new instance serializes "detachedSignatures" as an empty
        /// array rather than null. The element type is object, so items keep whatever shape the
        /// JSON reader gives them.
        /// </summary>
        private List<object>? _DetachedSignatures = new();

        [Display(Name = "#"), JsonProperty("id")]
        public string? Id { get => _Id; set { if (_Id == value) return; _Id = value; OnPropertyChanged(nameof(Id)); } }

        [Display(Name = "Имя файла (без расширения)"), JsonProperty("name")]
        public string? Name { get => _Name; set { if (_Name == value) return; _Name = value; OnPropertyChanged(nameof(Name)); } }

        [Display(Name = "Расширение"), JsonProperty("extension")]
        public string? Extension { get => _Extension; set { if (_Extension == value) return; _Extension = value; OnPropertyChanged(nameof(Extension)); } }

        [Display(Name = "Размер (в байтах)"), JsonProperty("size")]
        public long Size { get => _Size; set { if (_Size == value) return; _Size = value; OnPropertyChanged(nameof(Size)); } }

        [Display(Name = "Дата загрузки"), JsonProperty("loadDate")]
        public DateTime LoadDate { get => _LoadDate; set { if (_LoadDate == value) return; _LoadDate = value; OnPropertyChanged(nameof(LoadDate)); } }

        [Display(Name = "Идентификатор пользователя"), JsonProperty("userId")]
        public string? UserId { get => _UserId; set { if (_UserId == value) return; _UserId = value; OnPropertyChanged(nameof(UserId)); } }

        [Display(Name = "Дата истечения срока хранения"), JsonProperty("expirationDate")]
        public DateTime? ExpirationDate { get => _ExpirationDate; set { if (_ExpirationDate == value) return; _ExpirationDate = value; OnPropertyChanged(nameof(ExpirationDate)); } }

        [Display(Name = "MIME-тип"), JsonProperty("mimeType")]
        public string? MimeType { get => _MimeType; set { if (_MimeType == value) return; _MimeType = value; OnPropertyChanged(nameof(MimeType)); } }

        [Display(Name = "ID части (если файл разбит)"), JsonProperty("partId")]
        public int PartId { get => _PartId; set { if (_PartId == value) return; _PartId = value; OnPropertyChanged(nameof(PartId)); } }

        [Display(Name = "Открепленные подписи"), JsonProperty("detachedSignatures")]
        public List<object>? DetachedSignatures { get => _DetachedSignatures; set { if (_DetachedSignatures == value) return; _DetachedSignatures = value; OnPropertyChanged(nameof(DetachedSignatures)); } }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes raising safe when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
