using System.Data.Linq.Mapping;

namespace DraveVo.In.ProteomeDiscoverer.ORM.Model.View;

/// <summary>
/// A filtered subset of an entity type, stored in the view file.
/// </summary>
[Table(Name = "DataTypeSubsets")]
public class DataTypeSubset
{
    [Column] public int SubsetID { get; set; }
    [Column] public int DataTypeID { get; set; }

    [Association(ThisKey = nameof(SubsetID), OtherKey = nameof(DataTypeSubsetDetail.SubsetID))]
    public DataTypeSubsetDetail? Detail { get; set; }
}

/// <summary>
/// The table listing a subset's items, the filter text it was made from and its item count.
/// </summary>
[Table(Name = "DataTypeSubsetDetails")]
public class DataTypeSubsetDetail
{
    [Column] public int SubsetID { get; set; }
    [Column] public string Name { get; set; }
    [Column] public string TableName { get; set; }
    [Column] public string CreationHint { get; set; }
    [Column] public int ItemCount { get; set; }
}
