/*
 * Size-based retention under key "s": parses a limit such as "100MB" and, after a backup, marks
 * previous backups once running total sizes exceed it.
 */
using System.Globalization;
using SimpleBackup.Util;

namespace SimpleBackup.FileFilter.RestrictionItems;

public class RestrictionSize : RestrictionItem
{
	public override int OrderNo { get; } = 10;

	public RestrictionSize() : base("s") { }

	
	public long MaxSize { get; private set; }


	public override bool TrySetValue(string? stringValue)
	{
		if(string.IsNullOrEmpty(stringValue))
			return false;

		// Splits the text into a number and a unit, e.g. "1.5 GB" gives "1.5" and " GB", which
		// becomes 1.5 × 1073741824 = 1610612736 bytes.
		var regexMatches = stringValue.RegexEnumerate(@"^\D*?(-?[\d\.]*)(.*)$").ToArray();

		if(regexMatches.Length != 2)
			return false;

		if(!double.TryParse(regexMatches[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double size))
			return false;

		if(!TryGetMultiplier(regexMatches[1], out long multiplier))
			return false;

		MaxSize = (long)(size * multiplier);

		// A result of zero or less, e.g. "0kb" or "-5mb", is rejected.
		return MaxSize > 0;
	}

	/// <param name="multiplierString">parsed value, b, kb, mb etc. Input will be trimmed before analyzed</param>
	private static bool TryGetMultiplier(string multiplierString, out long multiplier)
	{
		// Case-insensitive after trimming; an empty unit means bytes, and unknown units yield 0,
		// which rejects the value.
		multiplier = multiplierString.Trim().ToLower() switch
		{
			"" => 1,
			"b" => 1,
			"kb" => 1024,
			"mb" => 1024 * 1024,
			"gb" => 1024 * 1024 * 1024,
			_ => 0
		};

		return multiplier != 0;
	}

	public override void MarkFilesToBeDeleted(BackupFiles backupFiles)
	{
        // Refresh reloads the length from disk instead of cached file information.
        backupFiles.CurrentBackupFile.File.Refresh();
		var backupsSize = backupFiles.CurrentBackupFile.File.Length;
		// The total starts with the current backup and only grows, so once it exceeds MaxSize,
		// every later counted file is marked too.
		var toBeDeleted = backupFiles.PreviousBackupFiles.Where(backupFile => !backupFile.ToBeDeletedByAllRestrictionItems);
        
		foreach (var backupFile in toBeDeleted) 
        {
            backupFile.File.Refresh();
            backupsSize += backupFile.File.Length;
			
            backupFile.ToBeDeleted.Add(this, backupsSize > MaxSize);
		}
	}

}
