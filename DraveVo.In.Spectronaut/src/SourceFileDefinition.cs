/*
 * Describes how one kind of exported file is recognised by its name. It holds an indicator kind
 * with its text, plus an optional regex applied to the bare file name.
 */
using System.Text.RegularExpressions;

namespace DraveVo.In.Spectronaut;

internal class SourceFileDefinition
{
    public SourceFileIndicatorType SourceFileIndicatorType { get; set; }
    public string SourceFileIndicatorContent { get; set; }
    public Regex? FileNameRegex { get; set; }
    public string DisplayName { get; set; }

    /// <summary>
    /// The suffix is checked against the whole path, while the regex is checked only against the
    /// file name. Any indicator kind other than Suffix throws NotImplementedException.
    /// </summary>
    public bool IsFileNameValid(string s)
    {
        switch (SourceFileIndicatorType)
        {
            case SourceFileIndicatorType.Suffix :
                if (!s.EndsWith(SourceFileIndicatorContent))
                    return false;
                break;
            default :
                throw new NotImplementedException();
        }

        if (FileNameRegex != null)
        {
            var fileName = Path.GetFileName(s);
            if (!FileNameRegex.IsMatch(fileName)) return false;
        }

        return true;
    }
}
