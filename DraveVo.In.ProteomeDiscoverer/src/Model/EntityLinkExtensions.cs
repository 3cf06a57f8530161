using DraveVo.Core.Model.Proteomics;
using DraveVo.Core.Utils;
using DraveVo.Utils;

namespace DraveVo.In.ProteomeDiscoverer.Model.Extensions;

/// <summary>
/// Links the entities read from a result in both directions.
/// </summary>
public static class EntityLinkExtensions
{
    public static void Add(this PeptideSpectrumMatch psm, PdDisplayableSampleItem sample)
    {
        psm.Sample = sample;
    }

    public static void Add(this PeptideGroup peptide, PeptideSpectrumMatch psm)
    {
        psm.Peptide = peptide;
        peptide.PeptideSpectrumMatches.Add(psm);
        peptide.PeptideSpectrumMatchesPerSample.AddItem(psm.Sample, psm);
    }

    /// <summary>
    /// Also links the match's peptide to the protein, at every place its sequence occurs there.
    /// </summary>
    public static void Add(this Protein protein, PeptideSpectrumMatch psm)
    {
        psm.Proteins.Add(protein);
        protein.PeptideSpectrumMatches.Add(psm);
        protein.PeptideSpectrumMatchesPerSample.AddItem(psm.Sample, psm);

        var peptide = psm.Peptide;
        if (peptide == null)
            return;

        peptide.Proteins.Add(protein);
        protein.PeptidesPerSample.AddItem(psm.Sample, peptide);
        if (protein.Peptides.Add(peptide))
        {
            var positions = (protein.Sequence ?? "").IndicesOf(peptide.Sequence ?? "").ToArray();
            protein.PeptidePositions[peptide] = positions;
            peptide.ProteinPositions[protein] = positions;
            peptide.PeptideInstances.Add(new PeptideInstance(protein, peptide, positions));
        }
    }
}
