namespace SimpleBackup.IO;

/// <summary>
///     Lazily calculates length and MD5 hash code.
/// </summary>
public class FastFileInfo
{
	private long fileLength = -1;

	public FastFileInfo(FileInfo fileInfo)
		: this(fileInfo, -1, null) { }

	public FastFileInfo(FileInfo fileInfo, long fileLength, string fileHashCode)
	{
		FileInfo = fileInfo;
		this.fileLength = fileLength;
		FileHashCode = fileHashCode;
	}

	public FileInfo FileInfo { get; }

	public long FileLength
	{
		get
		{
			if (fileLength == -1)
				fileLength = FileInfo.Length;
			return fileLength;
		}
	}

	public string FileHashCode { get; private set; }

	/// <summary>
	///     Queries the file length and MD5 hash code if not done yet.
	/// </summary>
	public void CalculateMissingFileLengthAndHashCode()
	{
		if (FileInfo.Exists)
		{
			try
			{
				FileHashCode ??= FileInfo.FileHashCode();
			}
			catch (UnauthorizedAccessException) { }

			try
			{
				var _ = FileLength;
			}
			catch (UnauthorizedAccessException) { }
		}
	}

	public override string ToString()
	{
		return FileInfo.ToString();
	}
}
