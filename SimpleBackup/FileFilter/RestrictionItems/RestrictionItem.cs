/*
 * Defines the base for rules that mark backup files for deletion, where each subclass supplies a
 * sort order, parses its own text value and marks files. The static factory builds a fresh
 * instance of every known rule, picks one by key and returns it only if its value parses. The
 * default set holds just the four period rules, leaving out the none and size rules.
 */
using System.Linq;
using System.Collections.Generic;


namespace SimpleBackup.FileFilter.RestrictionItems
{
    /// <summary>
    /// Represents a base class for restriction items used in file backup operations.
    /// </summary>
    public abstract class RestrictionItem
    {
        /// <summary>
        /// Fixed once by the constructor and matched by CreateFromKeyValue with case-sensitive
        /// ordinal string equality.
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Gets the order number of the restriction item.
        /// </summary>
        public abstract int OrderNo { get; }

        /// <summary>
        /// Attempts to set the value of the restriction item.
        /// </summary>
        /// <param name="value">The value to set.</param>
        /// <returns>True if the value was successfully set; otherwise, false.</returns>
        public abstract bool TrySetValue(string value);

        /// <summary>
        /// Marks the specified backup files to be deleted.
        /// </summary>
        /// <param name="backupFiles">The backup files to be marked for deletion.</param>
        public abstract void MarkFilesToBeDeleted(BackupFiles backupFiles);

        /// <summary>
        /// Subclasses must pass their key here, and it cannot change afterwards because Key has
        /// only a getter.
        /// </summary>
        protected RestrictionItem(string key) => Key = key;

        /// <summary>
        /// Creates a collection of default restriction items.
        /// </summary>
        /// <returns>A collection of default restriction items.</returns>
        public static IEnumerable<RestrictionItem> CreateDefaultItems()
            => new RestrictionItem[] { new RestrictionPeriodDaily(), new RestrictionPeriodWeekly(), new RestrictionPeriodMonthly(), new RestrictionPeriodYearly() };

        /// <summary>
        /// Creates a collection of all restriction items.
        /// </summary>
        /// <returns>A collection of all restriction items.</returns>
        private static IEnumerable<RestrictionItem> CreateAllItems()
            => new RestrictionItem[] { new RestrictionPeriodNone(), new RestrictionPeriodDaily(), new RestrictionPeriodWeekly(), new RestrictionPeriodMonthly(), new RestrictionPeriodYearly(), new RestrictionSize() };

        /// <summary>
        /// Creates a restriction item based on the specified key and value.
        /// </summary>
        /// <param name="key">The key of the restriction item.</param>
        /// <param name="value">The value to set for the restriction item.</param>
        /// <returns>The created restriction item, or null if the key is invalid.</returns>
        public static RestrictionItem? CreateFromKeyValue(string key, string value)
        {
            // New instances are built on every call, so the returned item holds its own value and
            // is not shared between calls; if two items shared a key, the earlier one in the list
            // would win.
            var item = CreateAllItems()
                .FirstOrDefault(item => item.Key == key);

            // An unknown key returns null, the same result as an unparsable value, so callers
            // cannot tell the two cases apart.
            if (item == null)
                return null;

            // A rejected value discards the item, so a caller never receives a rule whose value
            // failed to set.
            return item.TrySetValue(value) ? item : null;
        }
    }
}
