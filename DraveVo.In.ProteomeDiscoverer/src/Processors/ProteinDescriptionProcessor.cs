/*
 * Cleans protein descriptions in two regex passes, keeping only the captured full name or name
 * from each matching line, and joins multi-line accessions and descriptions with fixed separators.
 * Initialize must compile the parsers before Process runs, and Description must be non-null.
 */
using System.Linq;
using System.Text.RegularExpressions;
using DraveVo.Core.Constants;
using DraveVo.Core.Model.Proteomics;

namespace DraveVo.In.ProteomeDiscoverer.Processors;

internal class ProteinDescriptionProcessor : ContainerProcessor<Protein>
{
    #region Fields

    private Regex[] parsers;

    #endregion

    #region Public methods

    public override void Initialize()
    {
        var parserStrings = new[]
        {
            "RecName: Full=([^;]+)", "name=([^;]+)",
        };

        parsers = parserStrings
            .Select(p => new Regex(p, RegexOptions.Compiled))
            .ToArray();
    }

    public override void Process(Protein item)
    {
        foreach (var parser in parsers)
        {
            // Newline-joined accessions become separator-joined; after the first pass no newlines
            // are left, so later passes change nothing here.
            item.Accession = item.Accession.Replace("\n", FormattingParameters.ProteinGroupAccessionSeparator);

            // Later passes split the descriptions joined by the pass before.
            var descriptions = item.Description!.Split(new[] { "\n", "<|>" }, StringSplitOptions.None);

            // Every matching line is rewritten.
            for (int i = 0, l = descriptions.Length; i < l; i++)
            {
                var match = parser.Match(descriptions[i]);

                if (match.Success)
                {
                    // Only the first capture group is kept, so "RecName: Full=Foo; AltName"
                    // becomes "Foo". Lines that don't match stay unchanged.
                    descriptions[i] = match.Groups[1].Value;
                }
            }

            item.Description = string.Join("<|>", descriptions.Select(d => d.Trim()));
        }
    }

    #endregion
}
