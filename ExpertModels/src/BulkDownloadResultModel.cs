/*
 * Carries the outcome for one item of a bulk download: a display name, a file name, a result value
 * and an error message. It does not derive from BaseModel, so it has no Id or table mapping. It
 * declares its own PropertyChanged event, and its setters follow the same compare-then-notify
 * pattern as the other models.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace ExpertModels
{
    public class BulkDownloadResultModel : INotifyPropertyChanged
    {
        private string? name;
        [Display(Name ="Заявка")]
        public string? Name
        {
            get => name;
            set
            {
                // string.Equals without a comparison argument is ordinal and case-sensitive and
                // treats two nulls as equal, so this behaves like the explicit ordinal checks
                // elsewhere.
                if (string.Equals(name, value)) return;
                name = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Browsable(false) keeps the file name out of property grids, while Name, Result and
        /// ErrorMessage stay visible.
        /// </summary>
        private string? filename;
        [Display(Name ="Имя файла")]
        [Browsable(false)]
        public string? Filename
        {
            get => filename;
            set
            {
                if (string.Equals(filename, value)) return;
                filename = value;
                OnPropertyChanged();
            }
        }

        private BulkDownloadResult result;
        [Display(Name ="Результат")]
        public BulkDownloadResult Result
        {
            get => result;
            set
            {
                if (result == value) return;
                result = value;
                OnPropertyChanged();
            }
        }

        private string? errorMessage;
        [Display(Name ="Сообщение")]
        public string? ErrorMessage
        {
            get => errorMessage;
            set
            {
                if (string.Equals(errorMessage, value)) return;
                errorMessage = value;
                OnPropertyChanged();
            }
        }

        #region PropertyChanged.Fody
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
