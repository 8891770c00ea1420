/*
 * Enumerates eight actions, with values following declaration order from zero.
 */
namespace Expert.Models;
public enum ToDoActionEnum
{
    Сформировать,
    Подписать,
    СформироватьИПодписать,
    Переподписать,
    ВыгрузитьВоФгис,
    ВыгрузитьИОтправитьВоФгис,
    Перезаполнить,
    ОтправитьВоФгис,
}
