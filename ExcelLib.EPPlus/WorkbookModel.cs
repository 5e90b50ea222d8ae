/*
 * Collects worksheet models and applies each to a workbook, creating missing sheets, and reports
 * whether any sheet was rewritten.
 */
using System.Collections.Generic;

namespace ExcelLib.EPPlus
{
    public class WorkbookModel
    {
        private readonly List<WorksheetModel> worksheetModels = new List<WorksheetModel>();

        public WorkbookModel Add(WorksheetModel worksheetModel)
        {
            worksheetModels.Add(worksheetModel);
            return this;
        }

        public bool ApplyTo(EPPlusWorkbook workbook)
        {
            bool hasChanged = false;
            foreach (var worksheetModel in worksheetModels)
            {
                // The name indexer adds the sheet when it does not exist yet.
                var worksheet = workbook.Worksheets[worksheetModel.WorksheetName];
                // Every model is applied; a change does not stop the loop.
                if (worksheetModel.ApplyTo(worksheet)) hasChanged = true;
            }
            return hasChanged;
        }
    }
}
