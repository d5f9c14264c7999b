/*
 * Writes students to a spreadsheet: a header row of localized column titles, then one row per
 * student with name, male flag and comments.
 */
namespace TeoSchool.ImportExport
{
    using System.IO;
    using TeoSchool.Code.Entity;
    using TeoSchool.Properties;
    using ICSharpCode.SharpZipLib.Zip;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using NPOI.XSSF.UserModel;

    public class ExportToExcelService
    {
        private readonly Student[] students;

        public ExportToExcelService(params Student[] students)
        {
            this.students = students;
        }


        public void SaveToXls(Stream stream)
        {
            // XSSFWorkbook produces the .xlsx format, which ImportFromExcelService reads back.
            XSSFWorkbook workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet();

            var titleRow = sheet.CreateRow(0);
            titleRow.CreateCell(0).SetCellValue(Resources.Student_FullName);
            titleRow.CreateCell(1).SetCellValue(Resources.Student_IsMale);
            titleRow.CreateCell(2).SetCellValue(Resources.Student_Comments);

            // Row 0 holds the headers, so student i goes to row i + 1, and an empty array gives a
            // sheet with only the header row.
            for (int i = 0; i < students.Length; i += 1)
                this.FillWorksheetRow(sheet.CreateRow(i + 1), students[i]);


            workbook.Write(stream);
        }

        private void FillWorksheetRow(IRow row, Student student)
        {
            int columnIndex = 0;
            row.CreateCell(columnIndex++).SetCellValue(student.FullName);
            // Male is written as the text "1" and female as empty, the form the importer checks
            // for.
            row.CreateCell(columnIndex++).SetCellValue(student.IsMale ? "1" : "");
            row.CreateCell(columnIndex).SetCellValue(student.Comments);
        }

    }
}
