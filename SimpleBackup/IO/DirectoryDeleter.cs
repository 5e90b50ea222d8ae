namespace SimpleBackup.IO;

/// <summary>
/// Deletes a directory with all its files and sub-directories, as far as it can, and counts what
/// it removed and what it could not.
/// </summary>
public class DirectoryDeleter
{
	public bool Success => FilesFailed == 0 && DirectoriesFailed == 0;
	public long FilesPassed { get; private set; }
	public long DirectoriesPassed { get; private set; }
	public long FilesFailed { get; private set; }
	public long DirectoriesFailed { get; private set; }

	public DirectoryDeleter(DirectoryInfo directory)
	{
		Delete(directory);
	}

	private void Delete(DirectoryInfo directory)
	{
		foreach (var subDirectory in directory.GetDirectories())
			Delete(subDirectory);

		foreach (var file in directory.GetFiles())
		{
			try
			{
				if (file.IsReadOnly) file.IsReadOnly = false;
				file.Delete();
				FilesPassed++;
			}
			catch (Exception e) when (e is IOException or UnauthorizedAccessException)
			{
				FilesFailed++;
			}
		}

		try
		{
			directory.Delete();
			DirectoriesPassed++;
		}
		catch (Exception e) when (e is IOException or UnauthorizedAccessException)
		{
			DirectoriesFailed++;
		}
	}
}
