using System.Text;

namespace BrateVik.Core.Helpers
{
    public static class DescribedEntityHelper
    {
        /// <summary>
        /// The key of a name or type: trimmed, lower-cased, and every run of characters other than
        /// letters, digits, "(", ")" and "™" replaced by one "-". Null or blank gives null.
        /// </summary>
        public static string StringToId(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return null;
            var result = new StringBuilder();
            var inRun = false;
            foreach (var c in value.Trim().ToLowerInvariant())
            {
                if (char.IsLetterOrDigit(c) || c == '(' || c == ')' || c == '™')
                {
                    result.Append(c);
                    inRun = false;
                }
                else if (!inRun)
                {
                    result.Append('-');
                    inRun = true;
                }
            }
            return result.ToString();
        }
    }
}
