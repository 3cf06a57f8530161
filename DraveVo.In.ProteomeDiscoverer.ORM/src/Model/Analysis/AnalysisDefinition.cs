using System.Xml.Serialization;

namespace DraveVo.In.ProteomeDiscoverer.ORM.Model.Analysis;

/// <summary>
/// The study of a result: its samples, quantification methods and the ratios to compute.
/// </summary>
[XmlRoot("AnalysisDefinition")]
public class AnalysisDefinition
{
    public StudyDefinition StudyDefinition { get; set; } = new();
    public GroupingAndQuantificationExtensionSettings GroupingAndQuantificationExtensionSettings { get; set; } = new();
}

public class StudyDefinition
{
    [XmlArrayItem("QuanMethod")]
    public List<QuanMethod> QuanMethods { get; set; } = new();

    [XmlArrayItem("Sample")]
    public List<SampleInfo> Samples { get; set; } = new();
}

public class QuanMethod
{
    [XmlAttribute] public string Name { get; set; }
}

/// <summary>
/// One sample of the study and the raw file it was measured in.
/// </summary>
public record SampleInfo
{
    [XmlAttribute] public string Key { get; set; }
    [XmlAttribute] public string Name { get; set; }
    [XmlAttribute] public string FileName { get; set; }
    [XmlAttribute] public string ChannelName { get; set; }
}

public class GroupingAndQuantificationExtensionSettings
{
    [XmlArrayItem("QuanRatio")]
    public List<QuanRatio> QuanRatios { get; set; } = new();
}

/// <summary>
/// A ratio of sample groups, each named by the keys of its samples.
/// </summary>
public class QuanRatio
{
    [XmlAttribute] public string DisplayName { get; set; }

    [XmlArrayItem("SampleGroup")]
    public List<SampleGroupReference> SampleGroupInNumerator { get; set; } = new();

    [XmlArrayItem("SampleGroup")]
    public List<SampleGroupReference> SampleGroupInDenominator { get; set; } = new();
}

public class SampleGroupReference
{
    [XmlAttribute] public string Key { get; set; }
}
