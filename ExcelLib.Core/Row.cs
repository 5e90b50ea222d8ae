namespace ExcelLib.Core
{
    /// <summary>
    /// Represents a row of a DataTable with
    /// a list of Field field values
    /// </summary>
    public class Row : Fields<Field>
    {
    }
}
