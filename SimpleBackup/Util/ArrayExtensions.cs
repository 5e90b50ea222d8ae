/*
 * Small array helpers: lazy enumeration from an index, copying a slice, wrapping one item, joining
 * byte arrays with spaces, and prefixing bytes with a "{length}\r\n" header. Each method stands
 * alone and none keeps state.
 */
using System.Text;

namespace SimpleBackup.Util
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// The iterator is lazy, so startIndex is only used once enumeration begins; a start at or
        /// past Length yields nothing.
        /// </summary>
        public static IEnumerable<T> EnumerateFrom<T>(this T[] array, int startIndex)
        {
            for (int i = startIndex; i < array.Length; i++)
                yield return array[i];
        }

        public static byte[] SpaceDelimitedArray(this IEnumerable<byte[]> arrays)
        {
            if (arrays.Any() == false)
                return Array.Empty<byte>();
            var memoryStream = new MemoryStream();
            var isFirst = true;

            foreach (var array in arrays)
            {
                // Byte 32 is an ASCII space written before every array but the first, so {1,2} and
                // {3} become 1,2,32,3.
                if (isFirst == false)
                    memoryStream.WriteByte(32); // Write space 
                isFirst = false;
                memoryStream.Write(array, 0, array.Length);
            }

            return memoryStream.ToArray();
        }

        public static T[] Subarray<T>(this T[] data, int index, int length)
        {
            int realLength = Math.Min(data.Length - index, length);
            T[] result = new T[realLength];
            Array.Copy(data, index, result, 0, realLength);
            return result;
        }

        public static byte[] ToLiteralString(this byte[] bytes)
        {
            // The header counts payload bytes, not characters; for five bytes it is "{5}\r\n",
            // encoded as ASCII and copied in front of the payload.
            string lengthLiteral = "{" + bytes.Length + "}\r\n";
            var lengthLiteralBytes = Encoding.ASCII.GetBytes(lengthLiteral);

            var literalStringBytes = new byte[lengthLiteralBytes.Length + bytes.Length];

            Array.Copy(lengthLiteralBytes, 0, literalStringBytes, 0, lengthLiteralBytes.Length);
            Array.Copy(bytes, 0, literalStringBytes, lengthLiteralBytes.Length, bytes.Length);

            return literalStringBytes;
        }

        public static T[] OneItemArray<T>(this T item) => new T[] { item };
        public static IEnumerable<T> ToEnum<T>(this T[] items) => items;
    }
}
