using System.Data.Linq.Mapping;

namespace DraveVo.In.ProteomeDiscoverer.ORM.Model.Result;

/// <summary>
/// An entity type of the result file (proteins, PSMs, ...) and the table that holds its items.
/// </summary>
[Table(Name = "DataTypes")]
public class DataType
{
    [Column] public int DataTypeID { get; set; }
    [Column] public Guid DataTypeIdentifier { get; set; }
    [Column] public string Name { get; set; }
    [Column] public string TableName { get; set; }

    [Association(ThisKey = nameof(DataTypeID), OtherKey = nameof(DataTypeColumn.DataTypeID))]
    public List<DataTypeColumn> Columns { get; set; } = new();
}

/// <summary>
/// A column of an entity table, with what it means and how its values are stored.
/// </summary>
[Table(Name = "DataTypesColumns")]
public class DataTypeColumn
{
    [Column] public int ColumnID { get; set; }
    [Column] public int DataTypeID { get; set; }
    [Column] public string DBColumnName { get; set; }
    [Column] public string Property_DisplayName { get; set; }
    [Column] public string Property_SemanticDescription { get; set; } = "";
    [Column] public string Property_Guid { get; set; }
    [Column] public int EnumDataTypeID { get; set; }
    [Column] public int DataDistributionMapID { get; set; }

    /// <summary>
    /// Set for the columns that make up the entity's key.
    /// </summary>
    [Association(ThisKey = nameof(ColumnID), OtherKey = nameof(Result.IDColumn.ColumnID))]
    public IDColumn? IDColumn { get; set; }

    [Association(ThisKey = nameof(EnumDataTypeID), OtherKey = nameof(Result.EnumDataType.EnumDataTypeID))]
    public EnumDataType? EnumDataType { get; set; }

    [Association(ThisKey = nameof(DataDistributionMapID), OtherKey = nameof(Result.DataDistributionMap.DataDistributionMapID))]
    public DataDistributionMap? DataDistributionMap { get; set; }

    public bool IsEnum => EnumDataType != null;
    public bool IsDataDistribution => DataDistributionMap != null;
}

[Table(Name = "DataTypesIDColumns")]
public class IDColumn
{
    [Column] public int ColumnID { get; set; }
    [Column] public int Rank { get; set; }
}

[Table(Name = "EnumDataTypes")]
public class EnumDataType
{
    [Column] public int EnumDataTypeID { get; set; }
    [Column] public bool IsFlagsEnum { get; set; }

    [Association(ThisKey = nameof(EnumDataTypeID), OtherKey = nameof(EnumDataTypeValue.EnumDataTypeID))]
    public List<EnumDataTypeValue> Values { get; set; } = new();
}

[Table(Name = "EnumDataTypeValues")]
public class EnumDataTypeValue
{
    [Column] public int EnumDataTypeID { get; set; }
    [Column] public int Value { get; set; }
    [Column] public string Abbreviation { get; set; }
    [Column] public string DisplayName { get; set; }

    /// <summary>
    /// The stored number, as the filter texts name it.
    /// </summary>
    public int EnumID => Value;
}

/// <summary>
/// A column that holds one value per box (e.g. per sample) in one blob.
/// </summary>
[Table(Name = "DataDistributionMaps")]
public class DataDistributionMap
{
    [Column] public int DataDistributionMapID { get; set; }
    [Column] public int CustomDataTypeID { get; set; }

    [Association(ThisKey = nameof(CustomDataTypeID), OtherKey = nameof(Result.CustomDataType.CustomDataTypeID))]
    public CustomDataType CustomDataType { get; set; }

    [Association(ThisKey = nameof(DataDistributionMapID), OtherKey = nameof(DataDistributionBox.DataDistributionMapID))]
    public List<DataDistributionBox> Boxes { get; set; } = new();

    [Association(ThisKey = nameof(DataDistributionMapID), OtherKey = nameof(DataDistributionLevel.DataDistributionMapID))]
    public List<DataDistributionLevel> Levels { get; set; } = new();
}

[Table(Name = "DataDistributionBoxes")]
public class DataDistributionBox
{
    [Column] public int DataDistributionMapID { get; set; }
    [Column] public string Name { get; set; }
    [Column] public int Position { get; set; }
}

/// <summary>
/// A named threshold of a distribution map's values.
/// </summary>
[Table(Name = "DataDistributionLevels")]
public class DataDistributionLevel
{
    [Column] public int DataDistributionMapID { get; set; }
    [Column] public string Name { get; set; }
    [Column] public double Threshold { get; set; }
}

[Table(Name = "CustomDataTypes")]
public class CustomDataType
{
    [Column] public int CustomDataTypeID { get; set; }
    [Column] public string SystemType { get; set; }
}

/// <summary>
/// The table that links the items of two entity types.
/// </summary>
[Table(Name = "ConnectedDataTypes")]
public class ConnectedDataTypes
{
    [Column] public int DataTypeID1 { get; set; }
    [Column] public int DataTypeID2 { get; set; }
    [Column] public string ConnectedTableName { get; set; }
}
