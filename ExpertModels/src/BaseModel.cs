/*
 * Root of the entity models: it supplies the integer primary key, the creator and creation stamp
 * marked as database-computed, a nullable lock field, and the INotifyPropertyChanged support that
 * derived setters call. Every notification helper funnels into one synchronous invocation of
 * PropertyChanged. Set<T> bundles the compare, store and notify steps that derived classes
 * otherwise write out by hand.
 */
using ExpertModels.Attributes;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace ExpertModels
{
    /// <summary>
    /// Базовая модель
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        private int id;
        /// <summary>
        /// Первичный ключ
        /// </summary>
        [Display(Name = "#")]
        [ReadOnly(true)]
        [Key]
        [ColumnVisibleIndex(0)]
        public int Id
        {
            get => id;
            set
            {
                if (id == value) return;
                id = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Declared database-computed, so the value is expected to come back from the store rather
        /// than be written by the application.
        /// </summary>
        private string createdBy;
        [Display(Name = "Ответственный #")]
        [ReadOnly(true)]
        [StringLength(128)]
        [ColumnVisibleIndex(999)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string CreatedBy
        {
            get => createdBy;
            set
            {
                if (string.Equals(createdBy, value, StringComparison.Ordinal)) return;
                createdBy = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Nullable because the store fills it; the display format is two-digit day and month, a
        /// four-digit year, then 24-hour time with seconds.
        /// </summary>
        private DateTime? created;

        [Display(Name = "Дата создания")]
        [DisplayFormat(DataFormatString="dd.MM.yyyy HH:mm:ss")]
        [ReadOnly(true)]
        [ColumnVisibleIndex(998)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTime? Created
        {
            get => created;
            set
            {
                if (Nullable.Equals(created, value)) return;
                created = value;
                OnPropertyChanged();
            }
        }


        [Browsable(false)]
        public int? OptimisticLockField
        {
            get => optimisticLockField;
            set
            {
                if (Nullable.Equals(optimisticLockField, value)) return;
                optimisticLockField = value;
                OnPropertyChanged();
            }
        }

        private int? optimisticLockField;


        #region PropertyChanged.Fody
		public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // The null-conditional invoke reads the delegate once, so a handler removed between
            // the check and the call cannot cause a null reference.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(ReadOnlySpan<char> propertyName) => OnPropertyChanged(propertyName.ToString());

        /// <summary>
        /// Raises PropertyChanged with cached event arguments.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);

        /// <summary>
        /// CallerMemberName fills the name here and it is passed on explicitly, so the caller's
        /// member name reaches the event rather than this helper's name.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string? propertyName = null) => OnPropertyChanged(propertyName);

        protected void NotifyChanged(string propertyName) => OnPropertyChanged(propertyName);

        protected void OnChanged(string propertyName) => OnPropertyChanged(propertyName);

        protected void On(string propertyName) => OnPropertyChanged(propertyName);

        /// <summary>
        /// Stores the value and raises PropertyChanged; returns false and raises nothing when the
        /// value is equal to the stored one.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            // EqualityComparer<T>.Default compares strings ordinally and treats two nulls as
            // equal, matching the hand-written setters; for example, with id already 5, Set(ref
            // id, 5) stops at this line.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
		#endregion
	}
}
