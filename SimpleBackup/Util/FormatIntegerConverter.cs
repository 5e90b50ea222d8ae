/*
 * Newtonsoft.Json converter that writes int and long values as JSON strings with current-culture
 * group separators, and reads such a string back, separators allowed, as the requested type.
 */
using Newtonsoft.Json;

namespace SimpleBackup.Util
{
    /// <summary>
    /// Defines a format converter for 64-bit integers (especially for backup entry size)
    /// </summary>
    public class FormatIntegerConverter : JsonConverter
    {
        /// <summary>
        /// Let the JSON method know, which classes are supposed to be processed by this class
        /// </summary>
        /// <param name="objectType">Either int or long</param>
        /// <returns>True, if objectType is int or long</returns>
        public override bool CanConvert(Type objectType)
        {
            // Only the exact int and long types match; int? and long? are different Types and are
            // not claimed.
            if (objectType == typeof(int))
                return true;
            else if (objectType == typeof(long))
                return true;
            return false;
        }

        /// <summary>
        /// Reads JSON and converts it to an object. Currently not really used
        /// </summary>
        /// <param name="objectType">Must be either "int" or "long"</param>
        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            // Expects the token to be a JSON string. The value is parsed with long.Parse, which
            // uses the current culture and accepts its group separators.
            string text = (string)serializer.Deserialize(reader)!;
            return Convert.ChangeType(long.Parse(text, System.Globalization.NumberStyles.Number), objectType);
        }

        /// <summary>
        /// Transform an object (int or long) into JSON, however, in string format. This method removes the comma
        /// signs to make the resulting strings easier processable by external clients.
        /// </summary>
        /// <param name="writer">where to write the JSON Data to</param>
        /// <param name="value">Either int or long</param>
        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            long number = Convert.ToInt64(value);
            // The "n0" format adds group separators and no decimals, so 1234567 is written as
            // "1,234,567" under en-US.
            serializer.Serialize(writer, number.ToString("n0"));
        }
    }
}
