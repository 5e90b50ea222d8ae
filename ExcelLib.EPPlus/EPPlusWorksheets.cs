/*
 * Keeps an ordered name-to-wrapper dictionary in step with EPPlus's worksheet collection, so each
 * sheet keeps one EPPlusWorksheet instance. Names are cut to 31 characters before every lookup,
 * add or delete, so longer names that agree in their first 31 characters map to the same sheet.
 * Lookup by name creates a missing sheet. Remove and SetOrder rebuild the dictionary so that its
 * order follows the workbook's order.
 */
using OfficeOpenXml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ExcelLib.EPPlus
{
    public class EPPlusWorksheets : IEnumerable<EPPlusWorksheet>
    {
        private readonly ExcelWorksheets excelWorksheets;
        /// <summary>
        /// Its insertion order is what the int indexer, enumeration and
        /// EPPlusWorkbook.DefaultWorksheet use.
        /// </summary>
        private Dictionary<string, EPPlusWorksheet> worksheetList = new Dictionary<string, EPPlusWorksheet>();


        public EPPlusWorksheets(ExcelWorksheets excelWorksheets)
        {
            this.excelWorksheets = excelWorksheets;
            foreach (var excelWorksheet in excelWorksheets)
            {
                AddToWorksheetList(excelWorksheet);
            }
        }


        /// <summary>
        /// Position follows this dictionary's order via ElementAt, so the lookup walks the entries
        /// and throws for an index out of range.
        /// </summary>
        public EPPlusWorksheet this[int worksheetNo] => worksheetList.Values.ElementAt(worksheetNo);
        /// <summary>
        /// Never fails for an unknown name: the sheet is added to the workbook and wrapped before
        /// the lookup.
        /// </summary>
        public EPPlusWorksheet this[string worksheetName]
        {
            get
            {
                worksheetName = TrimWorksheetName(worksheetName);

                // It would be more elegant to use Worksheets.First(...)
                // but then we would get an exception if the worksheet
                // is not found. Worksheets[...] always succeeds, and it
                // also adds a new worksheet. This warrants the following hack.
                if (!excelWorksheets.Any(excelWorksheet => excelWorksheet.Name == worksheetName))
                {
                    var addedWorksheet = excelWorksheets.Add(worksheetName);
                    AddToWorksheetList(addedWorksheet);
                }
                return worksheetList[worksheetName];
            }
        }

        /// <summary>
        /// Checks only the dictionary, which mirrors the workbook's sheets.
        /// </summary>
        public bool Exists(string worksheetName)
        {
            worksheetName = TrimWorksheetName(worksheetName);
            return worksheetList.ContainsKey(worksheetName);
        }

        /// <summary>
        /// First throws InvalidOperationException when no sheet has the name.
        /// </summary>
        public void Remove(string worksheetName)
        {
            worksheetName = TrimWorksheetName(worksheetName);
            // Using YetAnotherStackOverFlow:
            // * https://stackoverflow.com/questions/17600023/epplus-what-is-the-correct-way-to-delete-a-worksheet
            excelWorksheets.Delete(excelWorksheets.First(worksheet => worksheet.Name == worksheetName));
            // Rebuilt, so that a worksheet added later does not take the freed place in the order
            worksheetList = worksheetList.Where(pair => pair.Key != worksheetName).ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        public int Count()
        {
            return worksheetList.Count();
        }

        /// <summary>
        /// Existing named sheets come first in the given order with duplicates dropped, then all
        /// other sheets in their current order. Example: sheets A, B, C with SetOrder("C", "X",
        /// "C") gives C, A, B.
        /// </summary>
        public void SetOrder(params string[] worksheetNames)
        {
            var orderedList = new List<string>(worksheetNames.Select(TrimWorksheetName).Where(worksheetName => Exists(worksheetName)).Distinct());
            foreach (var name in worksheetList.Keys)
            {
                if (!orderedList.Contains(name))
                {
                    orderedList.Add(name);
                }
            }

            // Store firstWorksheetName temporarily (worksheetList.Last() will still be the 'active' worksheet)
            var firstWorksheet = excelWorksheets.FirstOrDefault(worksheet => worksheet.View.TabSelected);

            // Rearange to the new order
            var newWorksheetList = new Dictionary<string, EPPlusWorksheet>();
            foreach (var name in orderedList)
            {
                newWorksheetList.Add(name, worksheetList[name]);
                // Moving each sheet to the end in turn leaves the workbook in orderedList order.
                excelWorksheets.MoveToEnd(name);
            }

            // Reselect the firstWorksheetName
            if (firstWorksheet != null)
            {
                firstWorksheet.View.TabSelected = true;
            }

            worksheetList = newWorksheetList;
        }


        public IEnumerator<EPPlusWorksheet> GetEnumerator()
        {
            return worksheetList.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return worksheetList.Values.GetEnumerator();
        }

        private void AddToWorksheetList(ExcelWorksheet excelWorksheet)
        {
            worksheetList.Add(excelWorksheet.Name, new EPPlusWorksheet(excelWorksheet));
        }

        private static string TrimWorksheetName(string worksheetName)
        {
            // Excel allows at most 31 characters in a sheet name; shorter names pass unchanged.
            return worksheetName.Substring(0, Math.Min(worksheetName.Length, 31));
        }
    }
}
