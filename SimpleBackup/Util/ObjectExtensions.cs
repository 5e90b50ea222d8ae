/*
 * Reflection helpers: one lists the public instance properties of an object's runtime type, the
 * other reads each listed property from an object into a dictionary keyed by property name.
 */
using System.Reflection;

namespace SimpleBackup.Util
{
    /// <summary>
    /// Extension class to return an objects Public Properties
    /// </summary>
    internal static class ObjectExtensions
    {
        /// <summary>
        /// Extends the object class to allow easy access to the objects properties
        /// https://www.cyotek.com/blog/getting-the-values-of-an-objects-public-properties-with-csharp
        /// </summary>
        /// <param name="obj">The object to get the properties of</param>
        /// <returns>An enumerable list of the public properties</returns>
        public static IEnumerable<PropertyInfo> GetPublicProperties(this object obj) => obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);

        /// <summary>
        /// Each value comes from calling the getter on obj; a repeated property name makes
        /// ToDictionary throw ArgumentException.
        /// </summary>
        public static Dictionary<string, object?> ToDictionary(this IEnumerable<PropertyInfo> properties, object obj) => properties.ToDictionary(property => property.Name, property => property.GetValue(obj, null));
    }
}
