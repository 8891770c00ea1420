/*
 * Defines three process event kinds with fixed codes: message 1, warning 2, error 9.
 */
namespace FgisLibV2
{
    public enum ProcessEventType
    {
        Сообщение = 1,
        Предупреждение = 2,
        Ошибка = 9
        
    }
}
