/*
 * Keeps options in the order added, finds one by its OptionKeys instance or by a key word, and
 * builds the help text.
 */
using System.Collections;
using System.Text;

namespace Sofa.CliArguments;

public class Options : IEnumerable<Option>
{
    private readonly List<Option> options = new();

    public void Add(Option option) => options.Add(option);

    public void Add(IEnumerable<Option> options) => this.options.AddRange(options);

    /// <summary>
    /// OptionKeys defines no equality, so only the same instance, such as OptionKeys.Keyless,
    /// matches.
    /// </summary>
    public Option? Find(OptionKeys optionKeys) => options.FirstOrDefault(option => option.OptionKeys == optionKeys);

    /// <summary>
    /// If two options share a key, the one added first wins.
    /// </summary>
    public Option? Find(string key) => options.FirstOrDefault(option => option.OptionKeys.Contains(key));

    /// <summary>
    /// The help of all options with keys: the keys and parameters, then the option's help.
    /// </summary>
    public string OptionHelp
    {
        get
        {
            var help = new StringBuilder();
            // Options without keys, such as Keyless and Empty, get no help entry.
            foreach (var option in options.Where(option => option.OptionKeys.Keys.Any()))
            {
                // TrimEnd drops the trailing space when ParametersHelp is null.
                help.AppendLine($"{option.OptionKeys} {option.ParametersHelp}".TrimEnd());
                foreach (var line in (option.OptionHelp ?? "").Split('\n'))
                {
                    help.AppendLine("    " + line);
                }
            }
            return help.ToString();
        }
    }

    public IEnumerator<Option> GetEnumerator() => options.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
