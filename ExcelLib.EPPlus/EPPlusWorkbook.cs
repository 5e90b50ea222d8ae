/*
 * Wraps one ExcelPackage opened on a file and exposes its sheets through EPPlusWorksheets. Save
 * writes the package and Close disposes it.
 */
using OfficeOpenXml;
using System.IO;

namespace ExcelLib.EPPlus
{
    public class EPPlusWorkbook
    {
        public FileInfo ExcelFile { get; }

        /// <summary>
        /// With no sheets, the name indexer creates 'Sheet1'; otherwise the first sheet in the
        /// wrapper's own order is returned.
        /// </summary>
        public EPPlusWorksheet DefaultWorksheet => Worksheets.Count() == 0 ? Worksheets["Sheet1"] : Worksheets[0];
        public EPPlusWorksheets Worksheets { get; set; }

        public ExcelPackage ExcelPackage { get; }


        public EPPlusWorkbook(FileInfo excelFile)
        {
            ExcelPackage = new ExcelPackage(excelFile);
            Worksheets = new EPPlusWorksheets(ExcelPackage.Workbook.Worksheets);
            ExcelFile = excelFile;
        }

        public void Save()
        {
            ExcelPackage.Save();
        }

        public void Close()
        {
            ExcelPackage.Dispose();
        }
    }
}
