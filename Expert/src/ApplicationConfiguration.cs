using System.Windows.Forms;

namespace Expert
{
    static class ApplicationConfiguration
    {
        /// <summary>
        ///  Initializes the application configuration for Windows Forms.
        /// </summary>
        public static void Initialize()
        {
            // Включите стили, которые относятся к ОС.
            Application.EnableVisualStyles();
            // Измените способ отображения текста в элементах управления по умолчанию.
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
