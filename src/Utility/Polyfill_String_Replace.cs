using System.Text;

namespace Polyfills;

/// <summary>
/// string.Replace with a StringComparison is not in .NET Framework 4.8, nor in the Polyfill
/// package; it is supplied here in the same way as the package's other string APIs.
/// </summary>
static partial class Polyfill
{
    public static string Replace(this string target, string oldValue, string newValue, StringComparison comparisonType)
    {
        var result = new StringBuilder();
        var start = 0;
        int index;
        while ((index = target.IndexOf(oldValue, start, comparisonType)) >= 0)
        {
            result.Append(target, start, index - start).Append(newValue);
            start = index + oldValue.Length;
        }

        return result.Append(target, start, target.Length - start).ToString();
    }
}
