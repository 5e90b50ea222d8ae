// Enum.Parse<T>, which .NET Framework 4.8 lacks, as a C# 14 extension member.
static class SofaLogNetFrameworkExtensions
{
    extension(System.Enum)
    {
        public static T Parse<T>(string value) where T : struct => (T)System.Enum.Parse(typeof(T), value);
    }
}
