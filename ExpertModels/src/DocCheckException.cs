namespace ExpertModels
{
    /// <summary>
    /// Внутреннее исключение, что документ не прошел проверку
    /// </summary>
    public class DocCheckException : Exception
    {
        public DocCheckException(string message) : base(message)
        {
        }

        /// <summary>
        /// Passes a fixed default text to the message constructor.
        /// </summary>
        public DocCheckException() : this("Документ не прошел проверку")
        {
        }
    }
}
