/*
 * Parses one restriction line, such as "resource.txt/d:2/s:100MB", into items keyed by a
 * one-character key. Each "/k:value" or bare "/k" segment is passed to
 * RestrictionItem.CreateFromKeyValue. The first occurrence of a key wins, and later duplicates are
 * ignored. An empty file name, a malformed segment, or a null result from CreateFromKeyValue
 * clears StatementValid, but parsing continues. When no item results, the default items are added.
 */
using SimpleBackup.FileFilter.RestrictionItems;
using SimpleBackup.Util;

namespace SimpleBackup.FileFilter;

/// <summary>
/// A statement should look like:
/// <code>
///  FileName/Type:Parameter
///  resource.txt/d:2/s:100MB
/// </code>
/// </summary>
public class RestrictionStatement
{
    private readonly Dictionary<string, RestrictionItem> restrictionItems = new();

    public string StatementString { get; }
    public string FileName { get; }
    public bool StatementValid { get; private set; } = true;

    /// <summary>
    /// Sorted by OrderNo, e.g. a, d, w, m, y, then s and hardLinked.
    /// </summary>
    public IEnumerable<RestrictionItem> RestrictionItems => restrictionItems.Values.OrderBy(item => item.OrderNo);

   
    public RestrictionStatement(string statementString)
    {
        StatementString = statementString;
        FileName = GetFileName(statementString);

        if(string.IsNullOrWhiteSpace(FileName))
        {
            StatementValid = false;
        }

        AddPeriods(statementString);
    }

    private static string GetFileName(string statement)
    {
        // Lazy match up to the first slash followed by a character; without one, the whole
        // statement is the file name, trimmed either way.
        var match = statement.RegexMatch("(.*?)\\/.");
        return (match!=null? match : statement).Trim();
    }

    private void AddPeriods(string statement)
    {
        // Each segment runs from a slash to the next slash, e.g. "/d:2" and "/s:100MB".
        foreach (var itemString in statement.RegexEnumerate(@"(\/[^\/]*)"))
        {
            if(itemString.Contains(':'))
            {
                AddPeriodFullParameter(itemString);
            }
            else
            {
                AddPeriodHalfParameter(itemString);
            }
        }

        AddDefaultParametersIfNeeded();
    }

    private void AddPeriodFullParameter(string itemString)
    {
        // Needs exactly one character between the slash and the colon; "/dd:2" does not match and
        // invalidates the statement.
        var matches = itemString.RegexEnumerate(@"\/(.):([^\/]*)").ToArray();
        if (matches.Length < 2)
        {
            StatementValid = false;
            return;
        }
        var key = matches[0];
        var value = matches[1];

        if(restrictionItems.ContainsKey(key)) // Overwriting a restriction item is allowed in backup mode, because the backup directory contains a restriction file and a source directory does not! Use with care otherwise...
        {
            return;
        }

        var item = RestrictionItem.CreateFromKeyValue(key, value);
        
        if(item != null)
        {
            restrictionItems.Add(key, item);
        }
        else
        {
            StatementValid = false;
        }
    }

    private void AddPeriodHalfParameter(string periodString)
    {
        // e.g. /d
        var key = periodString.RegexMatch(@"\/(.)")!;

        if (restrictionItems.ContainsKey(key))
        {
            return;
        }

        var item = RestrictionItem.CreateFromKeyValue(key, null);

        if(item != null)
        {
            restrictionItems.Add(key, item);
        }
        else
        {
            StatementValid = false;
        }
    }

    private void AddDefaultParametersIfNeeded()
    {
        // Defaults are added even when every segment was invalid, so an invalid statement still
        // carries items.
        if(!restrictionItems.Any()) 
        {
            foreach(var item in RestrictionItem.CreateDefaultItems())
            {
                restrictionItems.Add(item.Key, item);
            }
        }
    }
}
