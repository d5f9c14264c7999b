/*
 * Reads students from the first sheet of an .xlsx stream, one per row after the header, into the
 * Students list.
 */
namespace TeoSchool.ImportExport
{
    using System.Collections.Generic;
    using System.IO;
    using TeoSchool.Code.Entity;
    using NPOI.SS.UserModel;
    using NPOI.XSSF.UserModel;

    public class ImportFromExcelService
    {
        public ImportFromExcelService()
        {
        }

        public List<Student> Students { get; set; } = new List<Student>();

        public void ImportStudents(Stream stream)
        {
            var workbook = new XSSFWorkbook(stream);
            var workSheet = workbook.GetSheetAt(0);

            // Starting at 1 skips the header. LastRowNum is the zero-based index of the last row,
            // so the bound is inclusive. Results are appended, so repeated calls accumulate
            // students.
            for (var i = 1; i <= workSheet.LastRowNum; i += 1)
            {
                var student = ParseRow(workSheet.GetRow(i));
                if (student != null)
                    this.Students.Add(student);
            }
        }

        /// <summary>
        /// Missing rows and rows with a blank name return null and are skipped. IsMale is true only
        /// for the exact text "1".
        /// </summary>
        private Student ParseRow(IRow row)
        {
            if (row == null)
                return null;

            Student student = new Student
            {
                FullName = row.GetCell(0)?.StringCellValue,
                IsMale = row.GetCell(1)?.StringCellValue == "1",
                Comments = row.GetCell(2)?.StringCellValue,
            };
            if (string.IsNullOrWhiteSpace(student.FullName))
                return null;
            return student;
        }
    }
}
