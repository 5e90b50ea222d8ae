using System;
using System.Linq;
using System.IO;
using System.Text;

namespace ExcelLib.Core
{
    /// <summary>
    /// Class to serialize table to file and deserialize from file.
    /// </summary>
    public static class TableSerializer
    {
        public static void SerializeTo(this DataTable2 table, string path)
        {
            using StreamWriter writer =
                         new(path, false, Encoding.UTF8);
            writer.WriteLine(table.Columns.Count());
            foreach (Column column in table.Columns)
            {
                writer.WriteLine(column.ColumnName);
            }
            writer.WriteLine(table.Rows.Count());

            foreach (Row row in table.Rows)
            {
                writer.WriteLine(row.Count());
                foreach (Field field in row)
                {
                    string type = field.Value?.GetType().ToString();
                    switch (field.Value)
                    {
                        case DateTime dateTime:
                            {
                                writer.WriteLine(dateTime.ToBinary());
                                break;
                            }
                        case string text:
                            {
                                writer.WriteLine(EncodeString(text));
                                break;
                            }
                        default:
                            {
                                writer.WriteLine(field.Value);
                                break;
                            }
                    }
                    writer.WriteLine(type?[7..]);
                }
            }
        }

        /// <summary>
        /// Encodes the string, therefore only one row of file needed
        /// to store one line of string (even after line feeds) 
        /// (needed if string fields contain \n, \r or \r\n)
        /// </summary>
        private static string EncodeString(string s)
        {
            return s.Replace("\r\n", "***CRLF***")
                .Replace("\n", "***LF***")
                .Replace("\r", "***CR***");
        }

        /// <summary>
        /// Decodes string, therefore only one row of file needed 
        /// to store one line of string (even after line feeds)
        /// (needed if string fields contain \n, \r or \r\n)
        /// </summary>
        private static string DecodeString(string s)
        {
            return s.Replace("***CRLF***", "\r\n")
                .Replace("***LF***", "\n")
                .Replace("***CR***", "\r");
        }


        /// <summary>
        /// Deserializes <paramref name="fileName"/>.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public static DataTable2 DeserializeFrom(string fileName)
        {
            var dataTable = new DataTable2();
            using StreamReader reader =
                new(fileName, Encoding.UTF8);

            int noOfColumns = int.Parse(reader.ReadLine());

            for (int columnNo = 0; columnNo < noOfColumns; columnNo++)
            {
                dataTable.Columns.Add(reader.ReadLine());
            }

            int noOfRows = int.Parse(reader.ReadLine());
            for (int rowNo = 0; rowNo < noOfRows; rowNo++)
            {
                var row = dataTable.Rows.Add();
                int noOfFields = int.Parse(reader.ReadLine());
                for (int fieldNo = 0; fieldNo < noOfFields; fieldNo++)
                {
                    var valueString = reader.ReadLine();
                    var valueType = reader.ReadLine();
                    row.AddField(new()
                    {
                        Value = CreateObject(valueString, valueType)
                    });
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Creates an object of the given type from its stored value.
        /// </summary>
        /// <param name="value">The stored value.</param>
        /// <param name="valueType">Type of the value.</param>
        private static object CreateObject(object value, string valueType)
        {
            if (value == null) return null;
            switch (valueType)
            {
                case "String":
                    return DecodeString((string)value);
                case "Double":
                    return double.Parse(value.ToString());
                case "Int32":
                    return int.Parse(value.ToString());
                case "Int64":
                    return long.Parse(value.ToString());
                case "Decimal":
                    return decimal.Parse(value.ToString());
                case "Boolean":
                    return bool.Parse(value.ToString());
                case "DateTime":
                    return DateTime.FromBinary(long.Parse(value.ToString()));
                case "":
                    return null;
                default:
                    return value;
            }
        }
    }
}
