using System.Data.Linq.Mapping;
using System.Xml.Serialization;

namespace DraveVo.In.ProteomeDiscoverer.ORM.Model.Server;

/// <summary>
/// An amino acid of the installed server database.
/// </summary>
[Table(Name = "AminoAcids")]
public class AminoAcid
{
    [Column] public string OneLetterCode { get; set; }
    [Column] public string AminoAcidName { get; set; }
}

/// <summary>
/// A FASTA file registered in the installed server database.
/// </summary>
[Table(Name = "FastaFiles")]
public class FastaFile
{
    [Column] public string VirtualFileName { get; set; }
    [Column] public long NumberOfProteins { get; set; }
    [Column] public long NumberOfAminoAcids { get; set; }
}

/// <summary>
/// The modifications of the installed unimod.xml.
/// </summary>
[XmlRoot("unimod")]
public class UnimodRoot
{
    [XmlArrayItem("mod")]
    public List<UnimodModification> modifications { get; set; } = new();
}

public class UnimodModification
{
    [XmlAttribute] public int record_id { get; set; }
    [XmlAttribute] public string full_name { get; set; }
}
