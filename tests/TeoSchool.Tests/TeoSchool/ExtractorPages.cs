namespace TeoSchool.Tests.Worksheets
{
    using System.IO;
    using System.Text;
    using ICSharpCode.SharpZipLib.Zip;

    /// <summary>Workbook pages in the jw.org EPUB layouts the extractors read (2024+, 2021–2023, up to 2020), and the EPUB that holds them.</summary>
    internal static class ExtractorPages
    {
        /// <summary>Words of a workbook language: song, minutes, reading, the three ministry parts and the talk.</summary>
        internal static readonly string[] Russian = { "Песня", "мин", "Чтение Библии", "Начинаем разговор", "Развиваем интерес", "Речь", "Изучение Библии в собрании", "урок", "и молитва" };

        internal static readonly string[] Ukrainian = { "Пісня", "хв", "Читання Біблії", "Починаємо розмову", "Підтримуємо інтерес", "Промова", "Вивчення Біблії в зборі", "урок", "і молитва" };

        /// <summary>2024 layout: h2 sections, numbered h3 items each followed by a div; three ministry parts.</summary>
        internal static string Page2024(string title, string[] w, string closing = null) =>
            $@"<html><head><title>{title}</title></head><body>
<h2>ИСАЙЯ 1, 2</h2>
<h3><strong>{w[0]} 11</strong> {w[8]}</h3>
<h2>СОКРОВИЩА</h2>
<h3>1. Тема сокровищ</h3><div><p>(10 {w[1]}.)</p></div>
<h3>2. Жемчужины</h3><div><p>(10 {w[1]}.)</p></div>
<h3>3. {w[2]}</h3><div><p>(4 {w[1]}.) <a>Иса 1:1-9</a> (<a><em>th</em> {w[7]} 10</a>)</p></div>
<h2>СЛУЖЕНИЕ</h2>
<h3>4. {w[3]}</h3><div><p>(3 {w[1]}.) По домам (<a>{w[7]} 1</a>)</p></div>
<h3>5. {w[4]}</h3><div><p>(4 {w[1]}.) Неформально (<a>{w[7]} 3</a>)</p></div>
<h3>6. {w[5]}</h3><div><p>(5 {w[1]}.) Тема речи (<a>{w[7]} 7</a>)</p></div>
<h2>ХРИСТИАНСКАЯ ЖИЗНЬ</h2>
<h3><strong>{w[0]} 22</strong></h3>
<h3>7. Нужды собрания</h3><div><p>(15 {w[1]}.) Обсуждение</p></div>
<h3>8. {w[6]}</h3><div><p>(30 {w[1]}.) Книга</p></div>
<h3>Заключительные слова (3 {w[1]}.) | <strong>{closing ?? w[0] + " 33"}</strong> {w[8]}</h3>
</body></html>";

        /// <summary>2021–2023 layout (ministry--rev2021 / christianLiving--rev2021 lists); up to 2020 the classes end without the suffix.</summary>
        internal static string Page2021(string title, string suffix = "--rev2021", int talkMinutes = 10) =>
            $@"<html><head><title>{title}</title></head><body>
<h2 class=""citationsource1""><a href=""#"">БЫТИЕ 1, 2</a></h2>
<p>Песня 1 и молитва</p>
<div class=""treasures""><a href=""#""><strong>Тема сокровищ</strong></a></div>
<p>Чтение Библии (4 мин.): <a href=""#"">Быт 1:1-19</a> (<a href=""#""><em>th</em> урок 5</a>)</p>
<div class=""ministry{suffix}""><ul>
<li><p><strong>Первый разговор</strong> (3 мин.): Материал 1 (<a href=""#""><em>th</em> урок 2</a>)</p></li>
<li><p><strong>Повторное посещение</strong> (4 мин.): Материал 2 (<a href=""#""><em>th</em> урок 6</a>)</p></li>
<li><p><strong>Изучение Библии</strong> (5 мин.): Материал 3 (<a href=""#""><em>th</em> урок 8</a>)</p></li>
</ul></div>
<div class=""christianLiving{suffix}""><ul>
<li><p>Песня 2</p></li>
<li><p><strong>Речь</strong> ({talkMinutes} мин.) Текст речи</p></li>
<li><p><strong>Нужды собрания</strong> (5 мин.) Обсуждение</p></li>
<li><p><strong>Изучение Библии в собрании</strong> (30 мин.) Книга</p></li>
</ul></div>
<p>Песня 3 и молитва</p>
</body></html>";

        /// <summary>An EPUB (a zip) with the given entries, written to path.</summary>
        internal static void WriteEpub(string path, params (string Name, string Text)[] entries)
        {
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                foreach (var (name, text) in entries)
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    var bytes = Encoding.UTF8.GetBytes(text);
                    zip.Write(bytes, 0, bytes.Length);
                    zip.CloseEntry();
                }
            }
        }
    }
}
