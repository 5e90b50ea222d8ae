using System.IO;
using SimpleBackup.Util;

namespace SimpleBackup.IO;

public static class FileLib
{
	/// <summary>
	/// Checks whether the given files are equal. Queries file length and hash code if not done yet.
	/// </summary>
	/// <param name="fileA"></param>
	/// <param name="fileB"></param>
	/// <returns></returns>
	public static bool FilesEqual(FastFileInfo fileA, FastFileInfo fileB)
	{
		// Calculate file length if not done yet
		fileA.CalculateMissingFileLengthAndHashCode();
		fileB.CalculateMissingFileLengthAndHashCode();

		// Compare
		return fileA.FileHashCode == fileB.FileHashCode;
	}


	/// <summary>
	/// Checks whether the given files are binary equal.
	/// </summary>
	/// <param name="fileA"></param>
	/// <param name="fileB"></param>
	/// <returns></returns>
	public static bool FilesEqual(FileInfo fileA, FileInfo fileB)
	{
		if (fileA.Exists == false) return false;
		if (fileB.Exists == false) return false;

		const int bufferSize = 1024 * 1024; //1MB
		var binaryBufferA = new byte[bufferSize];
		var binaryBufferB = new byte[bufferSize];

		if (fileA.Length != fileB.Length)
			return false;

		using var reader1 = new BinaryReader(new FileStream(fileA.FullName, FileMode.Open, FileAccess.Read));
		using var reader2 = new BinaryReader(new FileStream(fileB.FullName, FileMode.Open, FileAccess.Read));
		try
		{
			int count;
			do
			{
				count = reader1.Read(binaryBufferA, 0, binaryBufferA.Length);
				reader2.Read(binaryBufferB, 0, binaryBufferB.Length);

				for (var i = 0; i < count; i++)
				{
					if (binaryBufferA[i] != binaryBufferB[i])
					{
						return false;
					}
				}
			}
			while (count > 0);
		}
		finally
		{
			reader1.Close();
			reader2.Close();
		}

		return true;
	}

	/// <summary>
	/// Checks whether a file name (without the path) matches a pattern.
	/// </summary>
	/// <param name="fileName"></param>
	/// <param name="pattern"></param>
	/// <returns></returns>
	public static bool FileNameMatches(this string fileName, string pattern)
	{
		if (string.IsNullOrWhiteSpace(fileName))
			return false;
		fileName = fileName.ToLower();
		pattern = pattern.ToLower();

		if (pattern == ".")
		{
			pattern = "*";
		}

		pattern = pattern.TrimEnd('.');

		bool matches(string wildcardPattern)
		{
			var regex = RegexLib.WildCardToRegexPattern(wildcardPattern, false);
			return fileName.RegexMatches(regex);
		}

		if (matches(pattern))
			return true;

		// Strip .* at the end and try again...

		while (pattern.EndsWith(".*"))
		{
			pattern = pattern[..^2];
			if (matches(pattern))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns a writeable temp directory.
	/// </summary>
	/// <returns></returns>
	public static string GetWriteableTempDirectory() => new[]
		{
			Path.GetTempPath(),
			Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine),
			Environment.GetEnvironmentVariable("TMP", EnvironmentVariableTarget.Machine)
		}
		.Where(directory => directory != null)
		.First(directory => IsDirectoryWritable(directory));

	/// <summary>
	/// Returns whether the given directory is writable by the current user.
	/// </summary>
	/// <param name="dirPath"></param>
	/// <param name="throwIfFails"></param>
	/// <returns></returns>
	public static bool IsDirectoryWritable(string dirPath, bool throwIfFails = false)
	{
		try
		{
			using var fs = File.Create(
				Path.Combine(
					dirPath,
					Path.GetRandomFileName()
				),
				1,
				FileOptions.DeleteOnClose
			);
			return true;
		}
		catch
		{
			if (throwIfFails)
				throw;
			return false;
		}
	}
}
