namespace Expert
{
    /// <summary>
    /// Учетные данные входа; имена полей формы входа (LocalSettings хранит те же поля).
    /// </summary>
    public class AuthModel
    {
        public string Login { get; set; }

        public string Password { get; set; }
    }
}
