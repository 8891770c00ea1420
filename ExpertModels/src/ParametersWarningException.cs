namespace ExpertModels
{
    /// <summary>
    /// Внутренний класс ошибки при подстановке параметров в шаблоне печатных форм.
    /// </summary>
    public class ParametersWarningException : Exception
    {
        /// <summary>
        /// Значение по умолчанию
        /// </summary>
        public string DefaultValue { get; }
        /// <summary>
        /// Ошибка подстановки параметров в печатную форму
        /// </summary>
        public ParametersWarningException()
        {
        }

        /// <summary>
        /// A call with only a message binds here rather than to the optional-parameter overload, so
        /// DefaultValue stays null.
        /// </summary>
        public ParametersWarningException(string message) : base(message)
        {
        }

        /// <summary>
        /// Carries a fallback value for the caller to use in place of the failed substitution.
        /// </summary>
        public ParametersWarningException(string message, string defaultValue = null) : base(message)
        {
            DefaultValue = defaultValue;
        }
    }
}
