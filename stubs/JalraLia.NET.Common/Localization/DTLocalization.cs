// Stand-in for the maker's shared library (JalraLia.NET.Common): the string tables are not part of
// this source, so a text is given by its id.
namespace JalraLia.NET.Common.Localization
{
    public static class DTLocalization
    {
        public static string GetString(int stringId)
        {
            return stringId.ToString();
        }
    }

    public class Localizable
    {
        public int StringId { get; }

        public Localizable(int stringId)
        {
            StringId = stringId;
        }

        public string Value => DTLocalization.GetString(StringId);
    }
}
