/*
 * Holds an optional start and end date for filtering list records, and raises PropertyChanged only
 * when a bound value really changes. ToString renders the period as status-bar text.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Expert.Models
{
    /// <summary>
    /// Период отбора записей списка; пустая граница (null или MinValue) не ограничивает.
    /// </summary>
    public class PeriodModel : INotifyPropertyChanged
    {
        private DateTime? _start;
        private DateTime? _end;

        public DateTime? Start
        {
            get => _start;
            set
            {
                // Nullable.Equals treats two nulls as equal and compares the dates otherwise, so
                // setting the same value again raises no PropertyChanged and bound controls are
                // not refreshed.
                if (Nullable.Equals(_start, value)) return;
                _start = value;
                OnPropertyChanged();
            }
        }

        public DateTime? End
        {
            get => _end;
            set
            {
                if (Nullable.Equals(_end, value)) return;
                _end = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills propertyName with the calling setter's name, "Start" or
            // "End".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Текст для строки состояния списка, например "с 01.01.2024 по 31.01.2024".
        /// </summary>
        public override string ToString()
        {
            // A bound is shown only when it is set and is not DateTime.MinValue. For example,
            // Start 01.01.2024 with End null gives "с 01.01.2024", and both empty give "не задан";
            // the dots in the format are literal.
            var start = Start.HasValue && Start.Value != DateTime.MinValue ? $"с {Start.Value:dd.MM.yyyy}" : null;
            var end = End.HasValue && End.Value != DateTime.MinValue ? $"по {End.Value:dd.MM.yyyy}" : null;
            return start == null && end == null ? "не задан" : string.Join(" ", new[] { start, end }.Where(w => w != null));
        }
    }
}
