/*
 * Builds a minimal Proteome Discoverer result as two SQLite files for tests. The .pdResult file
 * holds the schema metadata: data types, their columns and ID columns, enums, distribution maps
 * and connection tables, plus the entity rows. The .pdResultView file beside it, with the same
 * base name, holds saved subsets. Write composes the analysis and workflow XML, escapes it into
 * SQL literals, and hands each script to Execute, which opens its own connection and runs all
 * statements in one command.
 */
using System.Data.SQLite;
using DraveVo.In.ProteomeDiscoverer.Constants;

namespace DraveVo.Tests;

/// <summary>
/// Writes a small .pdResult and .pdResultView: two samples, three proteins (P2 with several
/// descriptions), peptide groups and PSMs with their connection tables, a protein fold change for
/// each of the two ratios, a protein map of FASTA databases, an enum column (INTEGER) of PSM
/// confidences, a protein filter subset holding P1 and P2 and a PSM subset
/// leaving out the PSM of c.raw (no sample's file).
/// </summary>
internal static class PdResultFiles
{
    /// <summary>
    /// The subset's filter, in the token form the view file keeps (read by the program's Filters).
    /// </summary>
    public const string SubsetFilter = "Filter TargetProtein FilterProperties 1 Filter/DisplayPropertyHint 'Master proteins' 1 NARY_AND 3 " +
        "not_equal FilterConditionProperties 1 NamedComparableFilterCondition/DisplayPropertyHint Accession property String Accession constant String P3 " +
        "istrue FilterConditionProperties 1 NamedComparableFilterCondition/DisplayPropertyHint 'Master protein' property Boolean IsMasterProtein isbetween property Double Coverage constant Double 10 constant Double 90";

    /// <summary>
    /// System.Data.SQLite creates the database file on opening when it is missing, so the first
    /// script on a path creates that file.
    /// </summary>
    private static void Execute(string file, string sql)
    {
        using var connection = new SQLiteConnection($"Data Source={file}");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Doubles single quotes so XML and filter texts that contain them, such as 'Master proteins',
    /// can sit inside SQL string literals.
    /// </summary>
    private static string Escape(string text) => text.Replace("'", "''");

    /// <summary>
    /// Each table is created with CREATE TABLE without a guard, so a folder that already holds
    /// run.pdResult would make the script fail. Each call needs a fresh folder.
    /// </summary>
    public static string Write(string folder)
    {
        var result = Path.Combine(folder, "run.pdResult");
        // {0} takes the WorkflowType. The template is formatted twice, once for Processing and
        // once for Consensus. The modification sits as escaped XML text inside its parameter
        // element.
        var workflow = "<Workflow WorkflowType=\"{0}\"><WorkflowTree><WorkflowNode Category=\"Sequence Database Search\" FriendlyName=\"Search\">" +
                       "<ProcessingNodeParameters><ProcessingNodeParameter Name=\"Static_C\" IntendedPurpose=\"StaticModification\">" +
                       "&lt;Modification Name=\"Carbamidomethyl\" UnimodAccession=\"4\" AminoAcids=\"C\" /&gt;</ProcessingNodeParameter>" +
                       "</ProcessingNodeParameters></WorkflowNode></WorkflowTree></Workflow>";
        // Sample F1 is named Control with file a.raw, and F2 is Treated with file b.raw. The two
        // ratios come in the order F2/F1, then F1/F2, matching the positions 1 and 2 of the
        // distribution boxes in the script below.
        var analysis = "<AnalysisDefinition><StudyDefinition><QuanMethods /><Samples>" +
                       "<Sample Key=\"F1\" Name=\"Control\" FileName=\"C:/raw/a.raw\" /><Sample Key=\"F2\" Name=\"Treated\" FileName=\"C:/raw/b.raw\" />" +
                       "</Samples></StudyDefinition><GroupingAndQuantificationExtensionSettings><QuanRatios><QuanRatio>" +
                       "<SampleGroupInNumerator><SampleGroup Key=\"F2\" /></SampleGroupInNumerator><SampleGroupInDenominator><SampleGroup Key=\"F1\" /></SampleGroupInDenominator>" +
                       "</QuanRatio><QuanRatio><SampleGroupInNumerator><SampleGroup Key=\"F1\" /></SampleGroupInNumerator>" +
                       "<SampleGroupInDenominator><SampleGroup Key=\"F2\" /></SampleGroupInDenominator>" +
                       "</QuanRatio></QuanRatios></GroupingAndQuantificationExtensionSettings></AnalysisDefinition>";

        // Each row of DataTypesColumns ties a database column to a data type. PSMs are identified
        // by WorkflowID and PeptideID, ranks 1 and 2 in DataTypesIDColumns. Confidence points to
        // enum 1, which is not a flags enum and holds the values 1 (Low) and 3 (High).
        // AbundanceRatios uses distribution map 1, of type System.Double. FastaDatabases uses map
        // 2, of type System.Boolean, with the boxes human and contaminants. The connection tables
        // join on the two-part PSM key, and protein group 41 contains P1 and P2. P2's description
        // is three lines joined with char(10).
        Execute(result, $@"
CREATE TABLE SchemaInfo (SoftwareVersion TEXT); INSERT INTO SchemaInfo VALUES ('2.5.0.400');
CREATE TABLE AnalysisDefinition (AnalysisDefinitionXml TEXT, Version INTEGER); INSERT INTO AnalysisDefinition VALUES ('{Escape(analysis)}', 1);
CREATE TABLE Workflows (WorkflowXML TEXT, SoftwareVersion TEXT);
INSERT INTO Workflows VALUES ('{Escape(string.Format(workflow, "Processing"))}', '2.5.0.400'), ('{Escape(string.Format(workflow, "Consensus"))}', '2.5.0.400');
CREATE TABLE DataTypes (DataTypeID INTEGER, DataTypeIdentifier TEXT, Name TEXT, TableName TEXT);
INSERT INTO DataTypes VALUES (1, '{EntityInfo.Protein.Guid}', 'Proteins', 'Proteins'), (2, '{EntityInfo.Peptide.Guid}', 'Peptide Groups', 'PeptideGroups'),
  (3, '{EntityInfo.PeptideSpectrumMatch.Guid}', 'PSMs', 'Psms'), (4, '{EntityInfo.ProteinGroup.Guid}', 'Protein Groups', 'ProteinGroups');
CREATE TABLE DataTypesColumns (ColumnID INTEGER, DataTypeID INTEGER, DBColumnName TEXT, Property_DisplayName TEXT, Property_SemanticDescription TEXT,
  Property_Guid TEXT, EnumDataTypeID INTEGER, DataDistributionMapID INTEGER);
INSERT INTO DataTypesColumns VALUES
  (1, 1, 'UniqueSequenceID', 'ID', '', '', 0, 0), (2, 1, 'Accession', 'Accession', '', '', 0, 0), (3, 1, 'Description', 'Description', '', '', 0, 0),
  (4, 1, 'Sequence', 'Sequence', '', '', 0, 0), (5, 1, 'FastaTitleLines', 'Fasta Title Lines', '', '', 0, 0),
  (14, 1, 'AbundanceRatios', 'Abundance Ratio', '', '{ColumnGuids.FoldChanges}', 0, 1),
  (16, 1, 'FastaDatabases', 'FASTA Databases', 'ResultItemDataPurpose/ProteinFastaDatabaseMap', '', 0, 2),
  (6, 2, 'PeptideGroupID', 'ID', '', '', 0, 0), (7, 2, 'Sequence', 'Sequence', '', '', 0, 0),
  (8, 3, 'WorkflowID', 'Workflow', '', '', 0, 0), (9, 3, 'PeptideID', 'ID', '', '', 0, 0), (10, 3, 'Sequence', 'Sequence', '', '', 0, 0),
  (11, 3, 'SpectrumFileName', 'Spectrum File', '', '', 0, 0), (15, 3, 'Confidence', 'Confidence', '', '', 1, 0), (12, 3, 'BestSiteProbabilities', 'Best Sites', '', '', 0, 0),
  (13, 4, 'ProteinGroupID', 'ID', '', '', 0, 0);
CREATE TABLE DataTypesIDColumns (ColumnID INTEGER, Rank INTEGER); INSERT INTO DataTypesIDColumns VALUES (1, 1), (6, 1), (8, 1), (9, 2), (13, 1);
CREATE TABLE EnumDataTypes (EnumDataTypeID INTEGER, IsFlagsEnum INTEGER); INSERT INTO EnumDataTypes VALUES (1, 0);
CREATE TABLE EnumDataTypeValues (EnumDataTypeID INTEGER, Value INTEGER, Abbreviation TEXT, DisplayName TEXT);
INSERT INTO EnumDataTypeValues VALUES (1, 1, 'Low', 'Low'), (1, 3, 'High', 'High');
CREATE TABLE DataDistributionMaps (DataDistributionMapID INTEGER, CustomDataTypeID INTEGER); INSERT INTO DataDistributionMaps VALUES (1, 1), (2, 2);
CREATE TABLE DataDistributionBoxes (DataDistributionMapID INTEGER, Name TEXT, Position INTEGER);
INSERT INTO DataDistributionBoxes VALUES (1, 'F2/F1', 1), (1, 'F1/F2', 2), (2, 'human', 1), (2, 'contaminants', 2);
CREATE TABLE DataDistributionLevels (DataDistributionMapID INTEGER, Name TEXT, Threshold REAL);
CREATE TABLE CustomDataTypes (CustomDataTypeID INTEGER, SystemType TEXT); INSERT INTO CustomDataTypes VALUES (1, 'System.Double'), (2, 'System.Boolean');
CREATE TABLE ConnectedDataTypes (DataTypeID1 INTEGER, DataTypeID2 INTEGER, ConnectedTableName TEXT);
INSERT INTO ConnectedDataTypes VALUES (2, 3, 'PeptideGroupsPsms'), (1, 3, 'ProteinsPsms'), (4, 1, 'ProteinGroupsProteins');
CREATE TABLE Proteins (UniqueSequenceID INTEGER, Accession TEXT, Description TEXT, Sequence TEXT, FastaTitleLines TEXT, AbundanceRatios BLOB, FastaDatabases BLOB);
INSERT INTO Proteins VALUES (11, 'P1', 'RecName: Full=First protein;', 'MPEPTIDECKAPEPTIDECK', '>P1 source=""uniprot,https://uniprot.example/P1""',
  X'00000000000004409a9999999999d93f', NULL),
  (12, 'P2', 'RecName: Full=Second A;' || char(10) || 'RecName: Full=Second B;' || char(10) || 'x name=Alias;', 'MSAMPLERCK', '>P2', NULL, NULL),
  (13, 'P3', 'Third', 'MOTHERK', '>P3', NULL, NULL);
CREATE TABLE PeptideGroups (PeptideGroupID INTEGER, Sequence TEXT);
INSERT INTO PeptideGroups VALUES (21, 'PEPTIDECK'), (22, 'SAMPLERCK'), (23, 'OTHERK');
CREATE TABLE Psms (WorkflowID INTEGER, PeptideID INTEGER, Sequence TEXT, SpectrumFileName TEXT, BestSiteProbabilities TEXT, Confidence INTEGER);
INSERT INTO Psms VALUES (1, 31, 'PEPTIDECK', 'a.raw', 'T4(Phospho): 99.2; C8(Carbamidomethyl): 100', 3), (1, 32, 'PEPTIDECK', 'b.raw', '', 3),
  (1, 33, 'SAMPLERCK', 'b.raw', 'S1(Phospho): 40', 1), (1, 34, 'SAMPLERCK', 'c.raw', '', 3), (1, 35, 'OTHERK', 'a.raw', '', 3);
CREATE TABLE PeptideGroupsPsms (PeptideGroupsPeptideGroupID INTEGER, PsmsWorkflowID INTEGER, PsmsPeptideID INTEGER);
INSERT INTO PeptideGroupsPsms VALUES (21, 1, 31), (21, 1, 32), (22, 1, 33), (22, 1, 34), (23, 1, 35);
CREATE TABLE ProteinsPsms (ProteinsUniqueSequenceID INTEGER, PsmsWorkflowID INTEGER, PsmsPeptideID INTEGER);
INSERT INTO ProteinsPsms VALUES (11, 1, 31), (11, 1, 32), (12, 1, 33), (12, 1, 34), (13, 1, 35);
CREATE TABLE ProteinGroups (ProteinGroupID INTEGER); INSERT INTO ProteinGroups VALUES (41);
CREATE TABLE ProteinGroupsProteins (ProteinGroupsProteinGroupID INTEGER, ProteinsUniqueSequenceID INTEGER);
INSERT INTO ProteinGroupsProteins VALUES (41, 11), (41, 12);");

        // DataTypeSubsets maps each subset to its data type, 1 for proteins and 3 for PSMs.
        // DataTypeSubsetDetails gives the table name, the creation hint and an ItemCount equal to
        // the rows inserted, 2 and 4. Each subset table holds only the ID columns of its data
        // type.
        Execute(Path.ChangeExtension(result, ".pdResultView"), $@"
CREATE TABLE DataTypeSubsets (SubsetID INTEGER, DataTypeID INTEGER); INSERT INTO DataTypeSubsets VALUES (1, 1), (2, 3);
CREATE TABLE DataTypeSubsetDetails (SubsetID INTEGER, Name TEXT, TableName TEXT, CreationHint TEXT, ItemCount INTEGER);
INSERT INTO DataTypeSubsetDetails VALUES (1, 'Filtered proteins', 'ProteinsSubset1', '{Escape(SubsetFilter)}', 2), (2, 'Sample PSMs', 'PsmsSubset2', '', 4);
CREATE TABLE ProteinsSubset1 (UniqueSequenceID INTEGER); INSERT INTO ProteinsSubset1 VALUES (11), (12);
CREATE TABLE PsmsSubset2 (WorkflowID INTEGER, PeptideID INTEGER); INSERT INTO PsmsSubset2 VALUES (1, 31), (1, 32), (1, 33), (1, 35);");
        // The .pdResultView path follows from this one by changing the extension.
        return result;
    }
}
