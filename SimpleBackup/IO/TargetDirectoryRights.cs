/*
 * Sets access rights on a backup target tree, at most once per directory path for each instance.
 */
using System.Collections.Generic;
using System.IO;

namespace SimpleBackup.IO
{
    public class TargetDirectoryRights
    {
        /// <summary>
        /// Each read returns a new, disabled instance whose SetReadWriteAccess does nothing.
        /// </summary>
        public static TargetDirectoryRights DoNotChange => new TargetDirectoryRights(false);

        private readonly DirectoryInfo targetDirectoryBaseBase;
        private readonly bool enabled;
        /// <summary>
        /// Only the keys matter. They are the full paths already handled, and the values stay null.
        /// </summary>
        private readonly SortedList<string, object> processedDirectories = new SortedList<string, object>();

        private TargetDirectoryRights(bool enabled)
        {
            this.enabled = enabled;
        }

        public TargetDirectoryRights(DirectoryInfo targetDirectoryBaseBase)
            : this(true)
        {
            this.targetDirectoryBaseBase = targetDirectoryBaseBase;
        }

        /// <summary>
        /// For a new path this ensures the base exists, gives the base current-user full control
        /// and everyone read-execute, and then enables inheritance on each existing directory from
        /// ParentsUntil, skipping the base. The path is recorded before that work starts, so a
        /// later call for the same path does nothing even if this one threw partway.
        /// </summary>
        public void SetReadWriteAccess(DirectoryInfo directory)
        {
            if (enabled && !processedDirectories.ContainsKey(directory.FullName))
            {
                processedDirectories.Add(directory.FullName, null);

                targetDirectoryBaseBase.CreateIfNotExists();

                targetDirectoryBaseBase.SetAccessControl(security => security.CurrentUserFullControl_EveryoneReadExecute(), force: false);

                foreach (var parent in directory.ParentsUntil(targetDirectoryBaseBase))
                {
                    if (parent.EqualTo(targetDirectoryBaseBase))
                    {
                        continue;
                    }

                    if (parent.Exists)
                    {
                        parent.SetAccessControl(security => security.EnableInheritance(), force: false);
                    }
                }
            }
        }
    }
}
