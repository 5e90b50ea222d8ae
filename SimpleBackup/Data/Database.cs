/*
 * Stores known backup disks and backup records in two worksheets of an Excel settings workbook.
 * The constructor first makes sure both sheets have the expected columns, then reads each sheet
 * into an in-memory table. Every method that changes data edits a table row, writes the whole
 * table back to its sheet and saves the file at once. A BackupRecord keeps the Row it came from,
 * so Update and Remove depend on records that Add or BackupRecords produced.
 */
using ExcelLib.Core;
using ExcelLib.EPPlus;
using SimpleBackup.Core;
using SimpleBackup.IO;
using SimpleBackup.Util;

namespace SimpleBackup.Data;

internal class Database
{
    private readonly EPPlusWorkbook workbook;

    private const string volumeWorksheetName = "Volume";
    private const string backupWorksheetName = "Backup";

    private readonly DataTable2 volumeTable;
    private readonly DataTable2 backupTable;

    public Database(FileInfo settingsFile)
    {
        try
        {
            workbook = new EPPlusWorkbook(settingsFile);
        }
        catch (ArgumentException e)
        {
            // The workbook's ArgumentException becomes an IOException whose message names only the
            // file, not its full path.
            throw new IOException($"Cannot open settings file '{settingsFile.Name}' ({e.Message}).");
        }

        // This must come before the two reads below, so the tables pick up the columns that
        // InitWorkbook adds to the sheets.
        InitWorkbook();

        volumeTable = ExcelTableReader.TableWithHeadersFrom(workbook.Worksheets[volumeWorksheetName]);
        backupTable = ExcelTableReader.TableWithHeadersFrom(workbook.Worksheets[backupWorksheetName]);
    }

    private void Save()
    {
        // The settings file may point into a folder that does not exist yet, so the folder is
        // created before writing.
        workbook.ExcelFile.Directory.CreateIfNotExists();
        workbook.Save();
    }

    internal IEnumerable<BackupHardDisk> KnownBackupHardDisks()
    {
        // The query is lazy: each enumeration reads the rows again and runs UpdateEncryptionTool
        // on each disk, which may save the workbook while the caller iterates.
        return volumeTable.Rows.Cast<Row>()
                            .Select(row => new BackupHardDisk
                                 {
                                     SerialNo = row.By(volumeTable)["SerialNo"].Value?.ToString(), 
                                     Volume = row.By(volumeTable)["Volume"].Value?.ToString(), 
                                     EncryptionTool = row.By(volumeTable)["EncryptionTool"].Value?.ToString(), 
                                     PasswordEncrypted = row.By(volumeTable)["PasswordEncrypted"].Value?.ToString()
                                 })
                  .Select(UpdateEncryptionTool);
    }

    /// <summary>
    /// A disk with a password but no tool is assigned "VeraCrypt" and written back by serial
    /// number. For example, a row with PasswordEncrypted set and an empty EncryptionTool comes back
    /// as "VeraCrypt" and is saved. A disk whose tool is already set is returned unchanged.
    /// </summary>
    private BackupHardDisk UpdateEncryptionTool(BackupHardDisk backupHardDisk)
    {
        if (String.IsNullOrEmpty(backupHardDisk.EncryptionTool)
         && !String.IsNullOrEmpty(backupHardDisk.PasswordEncrypted))
        {
            backupHardDisk.EncryptionTool = "VeraCrypt";
            Update(backupHardDisk);
        }

        return backupHardDisk;
    }

    internal void Add(BackupRecord backupRecord)
    {
        // The new row is stored in the record so that Update, and any later Update or Remove,
        // writes to this row.
        backupRecord.Row = backupTable.Rows.Add();
        Update(backupRecord);
    }

    internal void AddIfNotExists(BackupRecord backupRecord)
    {
        // A record counts as a duplicate only when label, both directories and start time all
        // match. Each existing row needs non-empty directory cells and a DateTime in StartTime,
        // because the cell is unboxed directly. A record whose StartTime is null never matches.
        var alreadyInDatabase = backupTable.Rows.Cast<Row>()
                                           .Any(row => row.By(backupTable)["TargetVolumeLabel"].Value?.ToString()
                                                    == backupRecord.TargetVolumeLabel
                                                     && new DirectoryInfo(row.By(backupTable)["SourceDirectory"].Value?.ToString()).EqualTo(backupRecord.SourceDirectory)
                                                     && new DirectoryInfo(row.By(backupTable)["TargetDirectory"].Value?.ToString()).EqualTo(backupRecord.TargetDirectory)
                                                     && (DateTime)row.By(backupTable)["StartTime"].Value == backupRecord.StartTime);
        if (alreadyInDatabase)
            return;

        Add(backupRecord);
    }

    internal void Update(BackupRecord backupRecord)
    {
        // The record must already hold its Row. Every key it produces has a column, because
        // InitWorkbook adds all of BackupRecord's keys to the Backup sheet.
        var row = backupRecord.Row;
        var pairs = backupRecord.ToKeyValuePairs();
        foreach (var pair in pairs)
        {
            row.By(backupTable)[pair.Key].Value = pair.Value;
        }
        backupTable.TableWithHeadersTo(workbook.Worksheets[backupWorksheetName]);
        Save();
    }

    internal void Remove(BackupRecord backupRecord)
    {
        var row = backupRecord.Row;

        // After the row is removed, the table is one row shorter than the sheet. The former last
        // sheet row is no longer overwritten, so it is deleted before saving.
        backupTable.Rows.Remove(row);
        backupTable.TableWithHeadersTo(workbook.Worksheets[backupWorksheetName]);

        var lastRow = workbook.Worksheets[backupWorksheetName].LastRow;
        workbook.Worksheets[backupWorksheetName].Worksheet.DeleteRow(lastRow);

        Save();
    }

    public IEnumerable<BackupRecord> BackupRecords
    {
        get
        {
            // Records are built lazily, one per row, from every table column by name. Each record
            // keeps its Row so later changes go back to the same line.
            foreach (var row in backupTable.Rows)
            {
                var keyValuePairs = ToKeyValuePairs(row, backupTable);
                var backupRecord = BackupRecord.CreateFrom(keyValuePairs);
                backupRecord.Row = row;
                yield return backupRecord;
            }
        }
    }

    /// <summary>
    /// Yields one pair per table column, in column order, including columns that BackupRecord may
    /// not use.
    /// </summary>
    private static IEnumerable<KeyValuePair<string, object>> ToKeyValuePairs(Row row, DataTable2 table)
    {
        foreach (Column column in table.Columns)
        {
            var key = column.ColumnName;
            var value = row.By(table)[key].Value;
            yield return new(key, value);
        }
    }

    internal void AddIfNotExists(BackupHardDisk backupHardDisk)
    {
        // Disks are matched by serial number only, so a known disk with a changed volume is left
        // as it is. A null serial number matches rows whose SerialNo cell is empty.
        var alreadyInDatabase = BackupHardDiskRowsBySerialNo(backupHardDisk.SerialNo).Any();
        if (alreadyInDatabase)
            return;

        var row = volumeTable.Rows.Add();
        row.By(volumeTable)["SerialNo"].Value = backupHardDisk.SerialNo;
        row.By(volumeTable)["Volume"].Value = backupHardDisk.Volume;
        row.By(volumeTable)["EncryptionTool"].Value = backupHardDisk.EncryptionTool;
        row.By(volumeTable)["PasswordEncrypted"].Value = backupHardDisk.PasswordEncrypted;
        volumeTable.TableWithHeadersTo(workbook.Worksheets[volumeWorksheetName]);

        Save();
    }

    internal void Update(BackupHardDisk backupHardDisk)
    {
        // Only the first matching row is changed. A disk that is not in the table is skipped
        // rather than added.
        var row = BackupHardDiskRowsBySerialNo(backupHardDisk.SerialNo).FirstOrDefault();
        if (row is null)
            return;

        row.By(volumeTable)["SerialNo"].Value = backupHardDisk.SerialNo;
        row.By(volumeTable)["Volume"].Value = backupHardDisk.Volume;
        row.By(volumeTable)["EncryptionTool"].Value = backupHardDisk.EncryptionTool;
        row.By(volumeTable)["PasswordEncrypted"].Value = backupHardDisk.PasswordEncrypted;
        volumeTable.TableWithHeadersTo(workbook.Worksheets[volumeWorksheetName]);

        Save();
    }

    private IEnumerable<Row> BackupHardDiskRowsBySerialNo(string serialNo)
    {
        return volumeTable.Rows.Cast<Row>()
                          .Where(row => row.By(volumeTable)["SerialNo"].Value?.ToString() == serialNo);
    }

    private void InitWorkbook()
    {
        // Each sheet is declared with its column names and widths; StartTime and Duration also get
        // display formats.
        var volumeModel = new WorksheetModel(volumeWorksheetName)
                         .AddColumn("SerialNo", 20)
                         .AddColumn("Volume", 20)
                         .AddColumn("EncryptionTool", 20)
                         .AddColumn("PasswordEncrypted", 20);

        var backupModel = new WorksheetModel(backupWorksheetName)
                         .AddColumn("TargetVolumeLabel", 18)
                         .AddColumn("SourceDirectory", 20)
                         .AddColumn("TargetDirectory", 20)
                         .AddColumn("StartTime", 22, "ddd, dd.MM.yyyy, HH:mm:ss")
                         .AddColumn("Duration", 12, "[h]:mm:ss.00")
                         .AddColumn("BackupOperation", 18);

        // Every key that an empty BackupRecord produces gets a column with width 15 and format
        // "#,##0", unless a column of that name is already declared above. This keeps the explicit
        // formats for StartTime and Duration.
        BackupRecord.CreateEmpty()
                    .ToKeyValuePairs()
                    .Select(pair => pair.Key)
                    .ToList()
                    .ForEach(columnName => backupModel.Columns.AddIfNotExists(ColumnFrom(columnName, 15, "#,##0")));

        var isWorkbookIncomplete = new WorkbookModel()
                                  .Add(volumeModel)
                                  .Add(backupModel)
                                  .ApplyTo(workbook);

        // The workbook is saved only when applying the models returns true.
        if (isWorkbookIncomplete)
            workbook.Save();
    }

    private static Column ColumnFrom(string columnName, double columnWidth, string format) =>
        new()
        {
            ColumnName = columnName,
            ColumnFormat = new()
                           {
                               ColumnWidth = columnWidth,
                               ValueFormat = format
                           }
        };
}
