using System.Collections.Generic;
using System.Linq;

namespace TeoSchool.Code.Entity
{
    /// <summary>
    /// A lesson of the teaching brochure that the workbook names for a part ("th урок 5"). Number
    /// is its 1-based position in AllSkills.
    /// </summary>
    public class Skill : Lesson
    {
        public static IList<Skill> AllSkills { get; } = new[]
        {
            "Удачное вступление",
            "Естественная, разговорная речь",
            "Использование вопросов",
            "Вступление к библейским стихам",
            "Точное чтение",
            "Правильное применение стихов",
            "Точность и убедительность",
            "Поучительные примеры",
            "Использование наглядных пособий",
            "Модуляция голоса",
            "Воодушевление",
            "Теплота и сочувствие",
            "Практическая польза",
            "Выделение основных мыслей",
            "Убежденность",
            "Назидательная и позитивная речь",
            "Понятная речь",
            "Содержательная речь",
            "Затрагивай сердце",
            "Удачное заключение",
        }.Select((subject, index) => new Skill { Number = index + 1, Subject = subject }).ToList().AsReadOnly();
    }
}
