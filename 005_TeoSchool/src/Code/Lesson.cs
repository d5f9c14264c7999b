/*
 * Supplies two fixed catalogs of speech lessons, each built from a string array with Number set to
 * position + 1, and chooses between them by MainSettings.Current.UseChangesForRussia. The default
 * catalog is cached once in AllLessons and filtered per speech number by GetAllLessonsDefault. The
 * alternative catalog is cached for LessonOrSkills but rebuilt as a new list by GetAllLessons(int,
 * bool). A Lesson can also find a student's history entry with the same number and wrap it in a
 * WeekLessonResult.
 */
namespace TeoSchool.Code
{
    using System.Collections.ObjectModel;
    using System.Collections;
    using System.Linq;
    using System.Collections.Generic;
    using TeoSchool.Code.Entity;
    public class Lesson
    {
        public int Number { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// For Number 5 and Subject "X" this gives "(5) - X.", and ToString returns the same text.
        /// </summary>
        public string FullName => $"({Number}) - {Subject}.";

        /// <summary>
        /// Lazy caches filled on first read of AllLessons and LessonOrSkills. They are kept apart,
        /// so switching the setting changes which cache is returned without rebuilding either.
        /// </summary>
        static ReadOnlyCollection<Lesson> lessons;
        static ReadOnlyCollection<Lesson> skills;

        public override string ToString() => FullName;

        /// <summary>
        /// Hashes only Subject, with 0 for a null Subject. This agrees with Equals, because two
        /// equal lessons always share a Subject. Lessons with the same Number from different
        /// catalogs hash and compare as different.
        /// </summary>
        public override int GetHashCode()
        {
            if (Subject == null)
                return 0;
            return Subject.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Lesson lesson))
                return false;

            // Both Number and Subject must match. A lesson from the default catalog never equals
            // the alternative lesson with the same number, because their subjects differ.
            return lesson.Number == Number && lesson.Subject == Subject;
        }

        public static ReadOnlyCollection<Lesson> AllLessons => lessons ?? (lessons = new ReadOnlyCollection<Lesson>(GetAllLessons()));

        /// <summary>
        /// The setting is read on every access, so changing it switches the returned list on the
        /// next read. A null or false value falls back to AllLessons.
        /// </summary>
        public static ReadOnlyCollection<Lesson> LessonOrSkills => MainSettings.Current.UseChangesForRussia == true ? (skills ?? (skills = new ReadOnlyCollection<Lesson>(GetAllSkills()))) : AllLessons;

        /// <summary>
        /// When the setting equals true, the speech number and sister flag are ignored and every
        /// alternative entry is returned in a new list. Otherwise the cached default catalog is
        /// filtered by GetAllLessonsDefault.
        /// </summary>
        public static IEnumerable<Lesson> GetAllLessons(int speechNumber, bool sister)
        {
            if (MainSettings.Current.UseChangesForRussia == true)
                return GetAllSkills();

            return GetAllLessonsDefault(speechNumber, sister);
        }

        /// <summary>
        /// Walks AllLessons in order. The index is raised before the checks, so it equals each
        /// lesson's Number. Speech 1 yields lessons 1 to 17. Every speech above 1 skips lesson 7.
        /// Speech 2 then stops after 51, giving 50 lessons. Speech 3 with sister false also skips
        /// 18 and 30 and runs to the end. Speech 3 with sister true stops after 51. Speech 4 or
        /// higher skips only 7, and a speech of 0 or less yields the whole catalog.
        /// </summary>
        static IEnumerable<Lesson> GetAllLessonsDefault(int speechNumber, bool sister)
        {
            int index = 0;

            foreach (var item in AllLessons)
            {
                index++;
                // Checks run in order, so lesson 7 is skipped before the 51 cutoff is tested. For
                // speech 2 that gives 1 to 6, then 8 to 51.
                if (speechNumber == 1 && index > 17)
                    yield break;
                else if (speechNumber > 1 && index == 7)
                    continue;
                else if (speechNumber == 2 && index > 51)
                    yield break;
                else if (speechNumber == 3)
                {
                    // Both the sister and non-sister branches for speech 3 apply after lesson 7
                    // has already been skipped by the earlier branch.
                    if (sister == false && (index == 18 || index == 30))
                        continue;
                    else if (sister == true && index > 51)
                        yield break;
                }
                yield return item;
            }
        }

        /// <summary>
        /// Builds the 53-entry default catalog, numbered 1 to 53 by array position. Reordering or
        /// inserting strings renumbers every later lesson, and that shifts the filtering in
        /// GetAllLessonsDefault and the history matching in GetWeekLessonResult.
        /// </summary>
        static IList<Lesson> GetAllLessons()
        {
            return new string[]
            {
                "(стр. 83) Грамотное чтение",
                "(стр. 86) Хорошая дикция",
                "(стр. 89) Правильное произношение",
                "(стр. 93) Плавная речь",
                "(стр. 97) Паузы",
                "(стр. 101) Правильное логическое ударение",
                "(стр. 105) Подчеркивание главных мыслей",
                "(стр. 107) Громкость голоса",
                "(стр. 111) Изменение интонации",
                "(стр. 115) Воодушевление",
                "(стр. 118) Теплота и выражение чувств",
                "(стр. 121) Жесты и выражение лица",
                "(стр. 124) Зрительный контакт",
                "(стр. 128) Естественность",
                "(стр. 131) Хороший внешний вид",
                "(стр. 135) Умение владеть собой",
                "(стр. 139) Использование микрофона",
                "(стр. 143) Отвечай при помощи Библии",
                "(стр. 145) Побуждай слушателей открывать Библию",
                "(стр. 147) Вступление перед зачитыванием библейских стихов",
                "(стр. 150) Выразительное чтение библейских стихов",
                "(стр. 153) Правильно объясняй библейские стихи",
                "(стр. 157) Четко показывай практическую пользу",
                "(стр. 160) Выбор слова",
                "(стр. 166) Использование плана",
                "(стр. 170) Распределение материала в логической последовательности",
                "(стр. 174) Свободное выступление",
                "(стр. 179) Разговорный стиль",
                "(стр. 181) Голос",
                "(стр. 186) Интересуйся людьми",
                "(стр. 190) Проявляй к людям уважение",
                "(стр. 194) Говори с убежденностью",
                "(стр. 197) Будь тактичным, но твердым",
                "(стр. 202) Говори о положительном и полезном",
                "(стр. 206) Повторение с целью подчеркивания",
                "(стр. 209) Раскрытие темы",
                "(стр. 212) Выделение главных пунктов",
                "(стр. 215) Вступление, вызывающее интерес",
                "(стр. 220) Эффективное заключение",
                "(стр. 223) Предоставляй достоверную и точную информацию",
                "(стр. 226) Говори понятно",
                "(стр. 230) Речь, содержательная для данной аудитории",
                "(стр. 234) Использование назначенного материала",
                "(стр. 236) Эффективное использование вопросов",
                "(стр. 240) Учи с помощью наглядных примеров",
                "(стр. 244) Бери наглядные примеры из знакомых ситуаций",
                "(стр. 247) Правильно пользуйся наглядными пособиями",
                "(стр. 251) Благоразумный подход",
                "(стр. 255) Приводи веские доводы",
                "(стр. 258) Стремись достичь сердца",
                "(стр. 263) Время выступления; соразмерность частей выступления",
                "(стр. 265) Действенные увещания",
                "(стр. 268) Ободряй и укрепляй слушателей",
            }.Select((t, index) => new Lesson() { Number = index + 1, Subject = t }).ToList();
        }
        /// <summary>
        /// Builds the alternative catalog in the same way, numbered by array position. Its numbers
        /// line up with the default catalog entry by entry, so both map onto the same history
        /// numbers.
        /// </summary>
        static IList<Lesson> GetAllSkills()
        {
            return new string[]
            {
                                "ХОРОШЕЕ ЧТЕНИЕ",
                                "ПРАВИЛЬНАЯ ДИКЦИЯ",
                                "ХОРОШЕЕ ПРОИЗНОШЕНИЕ",
                                "ПЛАВНОСТЬ РЕЧИ",
                                "ПАУЗЫ В РЕЧИ",
                                "СМЫСЛОВОЕ УДАРЕНИЕ",
                                "ВЫДЕЛЕНИЕ КЛЮЧЕВЫХ МЫСЛЕЙ",
                                "ПОДХОДЯЩАЯ ГРОМКОСТЬ ГОЛОСА",
                                "ПРАВИЛЬНАЯ ИНТОНАЦИЯ",
                                "ВООДУШЕВЛЕНИЕ",
                                "ТЕПЛОТА И ЭМОЦИИ",
                                "ИСПОЛЬЗОВАНИЕ ЖЕСТОВ И МИМИКИ",
                                "ВИЗУАЛЬНЫЙ КОНТАК",
                                "ЕСТЕСТВЕННОСТЬ",
                                "ДОСТОЙНЫЙ ВНЕШНИЙ ВИД",
                                "СПОКОЙСТВИЕ",
                                "УМЕЛОЕ ИСПОЛЬЗОВАНИЕ МИКРОФОНА",
                                "ИСПОЛЬЗОВАНИЕ БИБЛИИ ПРИ ОТВЕТЕ",
                                "ПОБУЖДАЙ ДРУГИХ СМОТРЕТЬ В БИБЛИЮ",
                                "ВСТУПЛЕНИЕ К БИБЛЕЙСКИМ СТИХАМ",
                                "ВЫРАЗИТЕЛЬНОЕ ЧТЕНИЕ СТИХОВ ИЗ БИБЛИИ",
                                "ВЕРНОЕ ОБЪЯСНЕНИЕ МЕСТ ПИСАНИЯ",
                                "ПОКАЖИ, В ЧЕМ ПРАКТИЧЕСКАЯ ПОЛЬЗА",
                                "ПОДБОР СЛОВ",
                                "ВЫСТУПЛЕНИЕ ПО ПЛАН",
                                "РАСПРЕДЕЛЕНИЕ МЫСЛЕЙ В ЛОГИЧЕСКОМ ПОРЯДКЕ",
                                "СВОБОДНОЕ ВЫСТУПЛЕНИЕ",
                                "РАЗГОВОРНАЯ РЕЧЬ",
                                "КАЧЕСТВО ГОЛОСА",
                                "ПРОЯВЛЕНИЕ ИНТЕРЕСА К ЛЮДЯМ",
                                "УВАЖЕНИЕ К ЛЮДЯМ",
                                "УБЕЖДЕННОСТЬ",
                                "БЫТЬ ТАКТИЧНЫМ И ПРИ ЭТОМ ТВЕРДЫМ",
                                "ПОЛОЖИТЕЛЬНАЯ, СОЗИДАЮЩАЯ РЕЧЬ",
                                "ПОВТОРЕНИЕ ДЛЯ ПОДЧЕРКИВАНИЯ",
                                "РАСКРЫТИЕ ТЕМЫ",
                                "ВЫДЕЛЕНИЕ ОСНОВНЫХ ПУНКТОВ",
                                "ВСТУПЛЕНИЕ, КОТОРОЕ ВЫЗЫВАЕТ ИНТЕРЕС",
                                "ЗАКЛЮЧЕНИЕ, ПОБУЖДАЮЩЕЕ К ДЕЙСТВИЮ",
                                "ИЗЛОЖЕНИЕ ВЕРНОЙ И ТОЧНОЙ ИНФОРМАЦИИ",
                                "ЯСНАЯ РЕЧЬ",
                                "РЕЧЬ, СОДЕРЖАТЕЛЬНАЯ ДЛЯ СЛУШАТЕЛЕЙ",
                                "ИСПОЛЬЗОВАНИЕ ПРЕДОСТАВЛЕННОГО МАТЕРИАЛА",
                                "УМЕЛОЕ ИСПОЛЬЗОВАНИЕ ВОПРОСОВ",
                                "НАГЛЯДНЫЕ ПРИМЕРЫ",
                                "ИСПОЛЬЗОВАНИЕ ПОНЯТНЫХ ПРИМЕРОВ",
                                "УМЕЛОЕ ИСПОЛЬЗОВАНИЕ НАГЛЯДНЫХ ПОСОБИЙ",
                                "РАССУЖДЕНИЕ СО СЛУШАТЕЛЯМИ",
                                "УБЕДИТЕЛЬНЫЕ ДОВОДЫ",
                                "ЗАТРАГИВАЙ СЕРДЦЕ СЛУШАТЕЛЕЙ",
                                "ПРАВИЛЬНОЕ РАСПРЕДЕЛЕНИЕ ВРЕМЕНИ",
                                "ЭФФЕКТИВНЫЕ УВЕЩАНИЯ",
                                "УКРЕПЛЯЙ И ОБОДРЯЙ СЛУШАТЕЛЕЙ"
            }.Select((t, index) => new Lesson() { Number = index + 1, Subject = t }).ToList();
        }

        /// <summary>
        /// Looks up the student's record by number alone, so the same history entry matches
        /// whichever catalog this lesson came from.
        /// </summary>
        internal WeekLessonResult GetWeekLessonResult(Student student)
        {
            // FirstOrDefault passes null to the result when the student has no entry for this
            // number, and it takes only the first entry when several share the number.
            var lesson = student.LessonHistory.FirstOrDefault(l => l.LessonNumber == Number);

            // Name uses "Number.Subject" without spaces, unlike the parenthesized FullName format.
            return new WeekLessonResult(student, lesson) { Name = $"{Number}.{Subject}" };
        }
    }
}
