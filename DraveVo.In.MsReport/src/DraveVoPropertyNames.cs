/*
 * Holds the source property names for protein data as string defaults that object initializers can
 * replace; only the quantified peptide count name is fixed and cannot be overridden.
 */
namespace DraveVo.In.MsReport;

public class DraveVoPropertyNames {
    public DraveVoProteinPropertyNames Protein => new();
}

public class DraveVoProteinPropertyNames {

    public string QuantPeptideCount => "NumberOfQuantifiedPeptides";
    public string Accession { get; init; } = "DefinitionEntries";
    public string Description { get; init; } = "Description";
    public string Sequence { get; init; } = "Sequence";
    public string FastaTitle { get; init; } = "FastaTitleLines";
    public string Genes { get; init; } = "GeneSymbol";
    public string ProteinGroupAccessions { get; init; } = "ProteinGroupAccessions";
}
