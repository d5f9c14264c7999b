/*
 * Round-trips students through an in-memory .xlsx file. ExportToExcelService writes them,
 * ImportFromExcelService reads the bytes back, and NPOI opens the header row directly to check the
 * column titles. The student whose name is only a space is expected to be dropped on import. A
 * missing comment comes back as an empty string.
 */
namespace TeoSchool.Tests
{
    using System.IO;
    using System.Linq;
    using global::TeoSchool.Code.Entity;
    using global::TeoSchool.ImportExport;
    using NPOI.XSSF.UserModel;
    using Xunit;

    /// <summary>
    /// Students exported to an .xlsx file and imported back, as the main window's buttons do.
    /// </summary>
    public class ExcelTests
    {
        [Fact]
        public void ExportedStudentsAreImportedBackWithoutBlankNames()
        {
            var stream = new MemoryStream();
            new ExportToExcelService(
                new Student { FullName = "Иванов Иван", IsMale = true, Comments = "чтец" },
                new Student { FullName = " ", IsMale = true },
                new Student { FullName = "Петрова Анна" }).SaveToXls(stream);
            // MemoryStream.ToArray works even if SaveToXls closed the stream, and it gives bytes
            // that two independent readers can each open from the start.
            var file = stream.ToArray();

            var import = new ImportFromExcelService();
            import.ImportStudents(new MemoryStream(file));

            Assert.Equal(new[] { "Иванов Иван", "Петрова Анна" }, import.Students.Select(s => s.FullName));
            // The student created without IsMale comes back as false.
            Assert.Equal(new[] { true, false }, import.Students.Select(s => s.IsMale));
            Assert.Equal(new[] { "чтец", "" }, import.Students.Select(s => s.Comments));
            var header = new XSSFWorkbook(new MemoryStream(file)).GetSheetAt(0).GetRow(0);
            Assert.Equal(new[] { "ФИО", "Брат", "Комментарии" }, header.Cells.Select(c => c.StringCellValue));
        }
    }
}
