using Sofa.CliArguments;

namespace SimpleBackup.Commands
{
    /// <summary>
    /// Runs the commands beside the backup: SimpleBackup &lt;command&gt; [arguments].
    /// </summary>
    public class CommandProcessor
    {
        public IEnumerable<Command> Commands { get; } = new Command[] { new StatusCommand(), new CommitCommand(), new AutoCommitCommand() };

        public Command? Find(string commandString) => Commands.FirstOrDefault(command => command.CommandString == commandString);

        /// <summary>
        /// Runs the command named by the first argument with the other arguments.
        /// </summary>
        public void Run(string[] args)
        {
            var command = Find(args.FirstOrDefault() ?? "") ?? throw new OptionsException("Unknown command: " + args.FirstOrDefault());
            command.Run(args.Skip(1).ToArray());
        }
    }
}
