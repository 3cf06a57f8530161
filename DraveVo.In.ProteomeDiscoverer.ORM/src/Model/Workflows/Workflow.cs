using System.Xml.Serialization;

namespace DraveVo.In.ProteomeDiscoverer.ORM.Model.Workflows;

/// <summary>
/// The two workflows of a result. The analysis summary names them by what they hold: the analysis
/// workflow (the search node) is the processing workflow, the quantification workflow (the peptide
/// validator) the consensus workflow.
/// </summary>
public enum WorkflowType
{
    Processing,
    Consensus,
    Analysis = Processing,
    Quantification = Consensus
}

/// <summary>
/// A workflow stored in the result: its kind and its processing nodes.
/// </summary>
[XmlRoot("Workflow")]
public class Workflow
{
    [XmlAttribute] public WorkflowType WorkflowType { get; set; }

    [XmlArrayItem("WorkflowNode")]
    public List<WorkflowNode> WorkflowTree { get; set; } = new();
}

public class WorkflowNode
{
    [XmlAttribute] public string ProcessingNodeName { get; set; }
    [XmlAttribute] public string FriendlyName { get; set; }
    [XmlAttribute] public string Category { get; set; }
    [XmlAttribute] public Guid Guid { get; set; }
    [XmlAttribute] public int MainVersion { get; set; }
    [XmlAttribute] public int MinorVersion { get; set; }

    [XmlArrayItem("ProcessingNodeParameter")]
    public List<ProcessingNodeParameter> ProcessingNodeParameters { get; set; } = new();
}

public class ProcessingNodeParameter
{
    [XmlAttribute] public string Name { get; set; }
    [XmlAttribute] public string FriendlyName { get; set; }
    [XmlAttribute] public string IntendedPurpose { get; set; }
    [XmlText] public string Value { get; set; }
}

/// <summary>
/// A modification as a node parameter holds it: its name, unimod accession and the residues it
/// applies to, comma-separated.
/// </summary>
[XmlRoot("Modification")]
public class Modification
{
    [XmlAttribute] public string Name { get; set; }
    [XmlAttribute] public int UnimodAccession { get; set; }
    [XmlAttribute] public string AminoAcids { get; set; } = "";

    public IEnumerable<string> GetAminoAcids() =>
        AminoAcids.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
}
