using System.Data.Linq.Mapping;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Workflows;
using DraveVo.Utils.Xml;

namespace DraveVo.In.ProteomeDiscoverer.ORM.Model;

/// <summary>
/// A row of the result's workflow table: the software that wrote it and the workflow XML.
/// </summary>
[Table(Name = "Workflows")]
public class WorkflowTable
{
    [Column] public string SoftwareVersion { get; set; }
    [Column] public string WorkflowXML { get; set; }

    public Workflow WorkflowData => Deserialize.FromText<Workflow>(WorkflowXML);
}
