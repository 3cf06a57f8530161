/*
 * Builds a plain-text methods paragraph describing how a proteomics result file was processed, and
 * stores it in the data provider under the key "analysis". Process reads the workflow table of the
 * result file through read-only SQLite loads and derives a major.minor software version. That
 * version locates the server database, the modification catalogue and the installation folder. It
 * then walks the workflow nodes and appends sentences on search engine, databases, modifications,
 * tolerances, FDR filtering, site localisation and quantification to one shared StringBuilder, so
 * sentence order follows call order. The version, amino acid and unimod map fields are filled
 * before PrintAmanda runs, because its helpers read them.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Linq;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using DraveVo.Core.Model;
using DraveVo.Core.Tasks;
using DraveVo.Core.Utils;
using DraveVo.In.ProteomeDiscoverer.ORM.Model;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Server;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Workflows;
using DraveVo.Data.Providers;
using DraveVo.Core.Configuration;
using DraveVo.Utils.Xml;
using Microsoft.Win32;

namespace DraveVo.In.ProteomeDiscoverer.Tasks
{
	/// <summary>
	/// adds an analysis summary to the data provider
	/// </summary>
	public class PdAnalysisSummaryTask : DraveVoTask
	{
		/// <inheritdoc />
		protected override async Task Process()
		{
			// When the summary is switched off, no "analysis" entry is added to the data provider.
			var config = DataProvider.GetData<ProcessingConfiguration>();
			if (!config.ShowAnalysisSummary)
			{
				return;
			}

			var proteomicsResultFile = config.ProteomicsResultFileName;

			var workflowTables = QuickLoad<WorkflowTable>(proteomicsResultFile);
			var workflows = workflowTables
				.Select(w => w.WorkflowData).ToList();

			var version = new Version(workflowTables.First().SoftwareVersion.Split(':').Last().Trim());
			this.version = $"{version.Major}.{version.Minor}";

			// The sentence prints the full version, while the field keeps only major and minor.
			builder.AppendLine($"For peptide identification, the RAW-files were loaded into Proteome Discoverer (version {version}, Thermo Scientific).");

			var serverDBFilename = $@"C:\ProgramData\Thermo\Proteome Discoverer {this.version}\MagellanDBs\MagellanServer.db";
			// The amino acid table is read once and later maps one-letter codes to names in
			// CreateModString.
			aminoAcids = QuickLoad<AminoAcid>(serverDBFilename).ToArray();
			unimodMap = GetUnimodMap();

			var analysisWorkflows = workflows
				.Where(w => w.WorkflowType == WorkflowType.Analysis)
				.ToList();

			var quantificationWorkflow = workflows.FirstOrDefault(w => w.WorkflowType == WorkflowType.Quantification);

			// First throws when the file has no analysis workflow or no node of the identification
			// category; only the first analysis workflow is described.
			var firstAnalysisWorkflow = analysisWorkflows.First();
			var identificationNode =
				firstAnalysisWorkflow.WorkflowTree.First(n => n.Category == NodeCategories.Identification);

			// PrintAmanda appends its sentences now, but the score filter sentence it returns is
			// held back until after the FDR sentence.
			PrintAmanda(identificationNode, serverDBFilename, out var scoreFilter);

			var targetDiscriminationNode =
				analysisWorkflows.First().WorkflowTree.FirstOrDefault(n => n.ProcessingNodeName == "PercolatorNode");
			if (targetDiscriminationNode != null)
			{
				var filterNode =
					quantificationWorkflow.WorkflowTree.FirstOrDefault(n =>
						n.ProcessingNodeName == "ReportPeptideValidatorNode");

				// The wording says "peptide" unless the quantification workflow contains a node
				// with this GUID, which switches it to "protein".
				var peptideGuid = new Guid("DE8ABE78-FFA7-417D-B135-F2FD6AEB4B4E");
				var isProteinValidation = quantificationWorkflow.WorkflowTree.Any(n => n.Guid == peptideGuid);

				var level = isProteinValidation ? "protein" : "peptide";
				if (filterNode != null)
				{

					// The stored rate is a fraction, so "0.01" is parsed with invariant culture
					// and printed as 1%; a missing parameter hands null to double.Parse, which
					// throws.
					var fdr = double.Parse(
						filterNode.ProcessingNodeParameters
							.FirstOrDefault(p => p.Name == "TargetPeptideFPRHigh")?.Value,
						CultureInfo.InvariantCulture
					) * 100;

					builder.AppendLine(
						$"The result was filtered to {fdr}% FDR on {level} level using {targetDiscriminationNode.FriendlyName} algorithm integrated in Thermo Proteome Discoverer.");
				}
			}


			if (!string.IsNullOrWhiteSpace(scoreFilter))
			{
				builder.AppendLine(scoreFilter);
			}

			// The localisation sentence is written only when the first analysis workflow contains
			// a node with this exact name.
			if (analysisWorkflows.First().WorkflowTree
					.FirstOrDefault(n => n.ProcessingNodeName == "ptmRSScorerNode") != null)
			{
				var ptmRsCitation = "Taus T. et al., J. Proteome Res. 2011, 10, 5354-62";
				var ptmRs = $"The localization of the post-translational modification sites within the peptides was performed with the tool ptmRS ({ptmRsCitation}).";

				builder.AppendLine(ptmRs);
			}

			// The quantification node is found in the analysis workflow by the feature detection
			// category, while the peptide setting below comes from the quantification workflow by
			// the other category constant.
			var quantification = analysisWorkflows.FirstOrDefault().WorkflowTree.FirstOrDefault(n => n.Category == ProcessingNodeCategories.Quantification);
			if (quantification is not null)
            {
				builder.Append($"Protein areas have been quantified using {quantification.FriendlyName}");
				// Only IMP-apQuant gets a citation; the peptide clause and final period follow on the
				// same line.
				if (quantification.FriendlyName == "IMP-apQuant")
                {
					builder.Append(" (Doblmann J. et. al, J Proteome Res 2019, 18(1):535-41)");
                }

				// Only the first parameter with this friendly name across all matching nodes is
				// used; without one the sentence ends right after the name or citation.
				var area = quantificationWorkflow.WorkflowTree.Where(n => n.Category == NodeCategories.Quantification).SelectMany(p => p.ProcessingNodeParameters).FirstOrDefault(p => p.FriendlyName == "Peptides to Use");
				if (area != null)
                {
					// E.g. a value "Unique + Razor" becomes "unique and razor".
					var mainPep = area.Value.Replace("+", "and").ToLower();
					builder.Append($" by summing {mainPep} peptides and applying intensity-based absolute quantification (iBAQ, Schwanhäusser B. et al., Nature 2011, 473(7347):337−42) with subsequent normalisation based on the MaxLFQ algorithm (Cox J. et al., Mol Cell Proteomics. 2014, 13(9):2513-26)");
                }

				builder.AppendLine(".");
			}

			builder.AppendLine("Proteins were filtered to be identified by a minimum of 2 PSMs in at least 1 sample./Identified proteins were filtered to contain at least 3 quantified peptide groups.");

			var summary = new AnalysisSummary
			{
				Text = builder.ToString()
			};

			DataProvider.Add("analysis", summary);
		}

		/// <summary>
		/// Appends the search engine sentence, a fixed first-step block and the second-step
		/// database sentence, then calls PrintAmandaParameters. scoreFilter is set on every path: a
		/// fixed sentence for the two recognised engine names, null for any other.
		/// </summary>
		private void PrintAmanda(WorkflowNode node, string serverDBFilename, out string scoreFilter)
		{
			string validationNodeName = null;

			if (node.FriendlyName.StartsWith("MS Amanda"))
			{
				// The engine version is the file version of a library under the installation
				// folder looked up in the registry for the major.minor version.
				var fullPath = Path.Combine(GetInstallationPath(version), @"System\Release\FHOOE_IMP.MSAmanda.Core.dll");
				var msAmandaVersion = FileVersionInfo.GetVersionInfo(fullPath).FileVersion;

				validationNodeName = $"MSAmanda v{msAmandaVersion} (Dorfer V. et al., J. Proteome Res. 2014 Aug 1;13(8):3679-84)";
				scoreFilter = "Additional high quality filtering by setting a minimum MS Amanda Score of 150 on PSM level was applied.";
			}
			else
			{
				// Other engines are described by the node's own name and its main and minor
				// version numbers.
				validationNodeName = $"{node.FriendlyName} v{node.MainVersion}.{node.MinorVersion}";

				if (node.FriendlyName.StartsWith("Sequest"))
				{
					validationNodeName += " (Eng, J K et al. Journal of the American Society for Mass Spectrometry vol. 5,11 (1994): 976-89)";
					scoreFilter = "Additional high quality filtering by setting a minimum SequestHT Xcorr of 1.90 for charge 2, 2.30 for charge 3 and 2.60 for charge 4 on PSM level was applied.";
				}
				else
				{
					scoreFilter = null;
				}
			}


			var searchedSpectra = $"All hereby created MS/MS spectra were searched using {validationNodeName}.";
			builder.AppendLine(searchedSpectra);

			// The first-step sentences are fixed text and do not depend on node parameters.
			builder.AppendLine(
				"For the 1st step search the RAW-files were searched against the ---- database, using following search parameters:");
			builder.AppendLine("The peptide mass tolerance was set to ±10 ppm and the fragment mass tolerance to ±10ppm.");
			builder.AppendLine("The maximal number of missed cleavages was set to 2.");
			builder.AppendLine(
				"The result was filtered to 1 % FDR on protein level using Percolator algorithm integrated in Thermo Proteome Discoverer.");
			builder.AppendLine("A sub-database was generated for further processing.");
			// Written without a line end; the database clause below completes this sentence.
			builder.Append("For the 2nd step the RAW-files were searched");
			
			// Fasta records come from the server database, not the result file; an empty table
			// stops the task with an exception.
			var fastaFiles = QuickLoad<FastaFile>(serverDBFilename);
			if (fastaFiles == null || !fastaFiles.Any())
			{
				throw new Exception("No fasta files present in the database");
			}

			// The first parameter whose name starts with "Fasta" holds a semicolon-separated list;
			// e.g. "A.fasta; PD_Contaminants.fasta" keeps only "A.fasta".
			var databases = node.ProcessingNodeParameters
				.FirstOrDefault(p => p.Name.StartsWith("Fasta"))?.Value.Split(';')
				.Select(s => s.Trim())
				.Where(v => !v.StartsWith("PD_Contaminants"))
				.ToArray();

			// Names must equal VirtualFileName exactly; unmatched names are skipped, and the task
			// throws when none remains.
			var fastas = databases.Select(v => fastaFiles.FirstOrDefault(f => f.VirtualFileName == v)).Where(v => v != null).ToList();
			if (fastas.Count < 1)
			{
				throw new Exception("No matching fastas in the database");
			}

			if (fastas.Any())
			{
				// Counts use N0 with the current culture, e.g. "A.fasta (20,000 sequences;
				// 11,000,000 residues)"; "sub-databases" is used when more than one entry is
				// listed.
				var virtualFastaNames = fastas
					.Select(m => $"{m.VirtualFileName} ({m.NumberOfProteins:N0} sequences; {m.NumberOfAminoAcids:N0} residues)")
					.ToArray();
				var plural = virtualFastaNames.Count() > 1 ? "s" : "";
				var usedSubDatabase =
				                      $" against the created sub-database{plural} called {string.Join(", ", virtualFastaNames)}.";
				builder.AppendLine(usedSubDatabase);
			}
			else
			{
				var plural = databases.Count() > 1 ? "s" : "";
				var usedSubDatabase =
				                      $" against the created sub-database{plural} called {string.Join(", ", databases)}.";
				builder.AppendLine(usedSubDatabase);
			}

			PrintAmandaParameters(node);
		}

		/// <summary>
		/// Each setting is looked up by IntendedPurpose first and falls back to a name prefix; a
		/// setting found by neither leaves a null parameter and its .Value access throws.
		/// </summary>
		private void PrintAmandaParameters(WorkflowNode node)
		{
			builder.AppendLine($"The following search parameters were used: ");
			PrintAmandaModifications(node);

			var enzyme = node.ProcessingNodeParameters.FirstOrDefault(p => p.Name.StartsWith("Enzyme"));
			// Without an enzyme value containing "Trypsin" no enzyme sentence is written.
			if (enzyme != null && enzyme.Value.Contains("Trypsin"))
			{
				builder.AppendLine("Monoisotopic masses were searched within unrestricted protein masses for tryptic enzymatic specificity.");
			}

			var peptideTolerance =
				node.ProcessingNodeParameters.FirstOrDefault(p => p.IntendedPurpose == "PrecursorMassTolerance") ??
				node.ProcessingNodeParameters.FirstOrDefault(p => p.Name.StartsWith("MS1"));
			var formattedPeptideTolerance = FormatUnitValue(peptideTolerance.Value);

			var fragmentTolerance =
				node.ProcessingNodeParameters.FirstOrDefault(p =>
					p.IntendedPurpose == "FragmentMassTolerance") ??
				node.ProcessingNodeParameters.FirstOrDefault(p => p.Name.StartsWith("MS2"));
			var formattedFragmentTolerance = FormatUnitValue(fragmentTolerance.Value);

			builder.AppendLine(
				$"The peptide mass tolerance was set to {formattedPeptideTolerance} and the fragment mass tolerance to {formattedFragmentTolerance}.");

			var missedCleavages =
				node.ProcessingNodeParameters.FirstOrDefault(p => p.IntendedPurpose == "MaximumMissedCleavages") ??
				node.ProcessingNodeParameters.FirstOrDefault(p => p.Name.StartsWith("MissedCleavages"));
			// Parsed with the current culture; a non-integer value throws.
			var missedCleavagesCount = int.Parse(missedCleavages.Value);

			builder.AppendLine($"The maximal number of missed cleavages was set to {missedCleavagesCount}.");
		}

		/// <summary>
		/// The three groups are joined with commas, empty groups dropped, and the result passed
		/// through TextHelper.Capitalize; nothing is written when all are empty.
		/// </summary>
		private void PrintAmandaModifications(WorkflowNode node)
		{
			var fixedMods = GetModString(node, "^Stat", "fixed", "StaticModification");
			// Semi-fixed parameters have no intended purpose, so only the name pattern selects
			// them.
			var semiFixedMods = GetModString(node, "^SemiStat", "semi-fixed", null);
			var variableMods = GetModString(node, "^Dyn", "variable", "DynamicModification");

			var combined = string.Join(", ", new[] {fixedMods, semiFixedMods, variableMods}.Where(m => !string.IsNullOrWhiteSpace(m)));

			if (!string.IsNullOrWhiteSpace(combined))
			{
				combined = TextHelper.Capitalize(combined);
				builder.AppendLine($"{combined}.");
			}
		}

		/// <summary>
		/// A parameter is taken when its value starts with "&lt;", its name is not "Static_X", and
		/// its name matches the regex or its IntendedPurpose equals purpose; each value is
		/// deserialised into a Modification and formatted by CreateModString.
		/// </summary>
		private string GetModString(WorkflowNode node, string pattern, string adjective, string purpose)
		{
			var mods = node.ProcessingNodeParameters
				.Where(p => p.Name != "Static_X")
				.Where(p => p.Value != null && p.Value.StartsWith("<"))
				.Where(p => (pattern != null && Regex.IsMatch(p.Name, pattern)) || (purpose != null && p.IntendedPurpose == purpose))
				.Select(p => new {Parameter = p, Modification = Deserialize.FromText<Modification>(p.Value)});

			var modifications = string.Join(", ",
				mods.Select(m => CreateModString(m.Parameter, m.Modification)));

			// mods is a deferred query, so each Count re-runs filtering and deserialisation; one
			// match gives "... was set as a fixed modification", two give "... were set as fixed
			// modifications".
			var verb = mods.Count() > 1 ? "were set as" : "was set as a";
			var plural = mods.Count() > 1 ? "s" : "";

			// An empty join means no matching parameter; the empty string lets
			// PrintAmandaModifications drop this group.
			if (string.IsNullOrWhiteSpace(modifications))
				return string.Empty;

			return $"{modifications} {verb} {adjective} modification{plural}";
		}

		/// <summary>
		/// The first space-separated token is parsed as the number with invariant culture and the
		/// last as the unit; Da is scaled to mmu, so "0.5 Da" becomes "±500 mmu" and "10 ppm" stays
		/// "±10 ppm".
		/// </summary>
		private string FormatUnitValue(string text)
		{
			var values = text.Split(' ');
			var value = double.Parse(values.First(), CultureInfo.InvariantCulture);
			var unit = values.Last();

			if (unit == "Da")
			{
				value *= 1000;
				unit = "mmu";
			}
			var pmSign = char.ConvertFromUtf32(177);

			return $"{pmSign}{value} {unit}";
		}

		/// <summary>
		/// unimod.xml is preferred; otherwise unimod_tables.xml is read by XPath. In both cases the
		/// full name is cut at the first " or " and lower-cased, keyed by record_id. ToDictionary
		/// throws on a duplicate record ID, while the indexer loop keeps the last one.
		/// </summary>
		private Dictionary<int, string> GetUnimodMap()
		{
			var unimodFullname = $@"C:\ProgramData\Thermo\Proteome Discoverer {version}\MagellanDBs\unimod.xml";
			var unimodMap = new Dictionary<int, string>();

			if (File.Exists(unimodFullname))
			{
				return Deserialize.FromFile<UnimodRoot>(unimodFullname).modifications.ToDictionary(m => m.record_id,
					m => m.full_name.Split(new[] {" or "}, StringSplitOptions.None).First().ToLower());
			}

			unimodFullname = $@"C:\ProgramData\Thermo\Proteome Discoverer {version}\MagellanDBs\unimod_tables.xml";

			// Load throws when neither file exists.
			var doc = XDocument.Load(unimodFullname);
			var manager = new XmlNamespaceManager(new NameTable());
			manager.AddNamespace("u", "http://www.unimod.org/xmlns/schema/unimod_tables_1");

			var xRecordId = XName.Get("record_id");
			var xFullName = XName.Get("full_name");

			var modificationRows = doc.XPathSelectElements("//u:modifications_row", manager);
			foreach (var modificationRow in modificationRows)
			{
				var recordId = int.Parse(modificationRow.Attribute(xRecordId).Value);
				var name = modificationRow.Attribute(xFullName).Value;
				name = name.Split(new[] { " or " }, StringSplitOptions.None).First().ToLower();
				unimodMap[recordId] = name;
			}

			return unimodMap;
		}

		private string CreateModString(ProcessingNodeParameter parameter, Modification modification)
		{
			// An unknown accession leaves name null, so the Modification's own name is used at the
			// end; letters missing from the amino acid table stay as the letter.
			unimodMap.TryGetValue(modification.UnimodAccession, out var name);
			var aminoAcidNames =
				TextHelper.GetListing(
					modification.GetAminoAcids().Select(a =>
						aminoAcids.FirstOrDefault(aa => aa.OneLetterCode == a)?.AminoAcidName?.ToLower() ?? a));

			// "NModProtein" is tested before "NMod" because any name containing the first also
			// contains the second; e.g. "methionine" becomes "protein N-terminal methionine",
			// while "N-Terminus" becomes "protein N-Terminus".
			if (parameter.Name.Contains("NModProtein"))
			{
				if (aminoAcidNames != "N-Terminus")
				{
					aminoAcidNames = "N-terminal " + aminoAcidNames;
				}

				aminoAcidNames = "protein " + aminoAcidNames;
			}
			else if (parameter.Name.Contains("NMod"))
			{
				if (aminoAcidNames != "N-Terminus")
				{
					aminoAcidNames = "N-terminal " + aminoAcidNames;
				}

				aminoAcidNames = "peptide " + aminoAcidNames;
			}
			else if (parameter.Name.Contains("CMod"))
			{
				aminoAcidNames = "peptide C-Term";
			}

			return (name ?? modification.Name) + " on " + aminoAcidNames;
		}

		/// <summary>
		/// Opens the file read-only, reads the whole table for T through a DataContext, and
		/// materialises it with ToArray before the connection is disposed, so the array stays
		/// usable afterwards.
		/// </summary>
		private T[] QuickLoad<T>(string filename) where T : class
		{
			var connectionStringBuilder = new SQLiteConnectionStringBuilder();
			connectionStringBuilder.DataSource = filename;
			connectionStringBuilder.ReadOnly = true;

			using (var sqLiteConnection = new SQLiteConnection(connectionStringBuilder.ConnectionString))
			{
				using (var context = new DataContext(sqLiteConnection))
				{
					return context.GetTable<T>().ToArray();
				}
			}
		}

		private T GetScalar<T>(string filename, string query)
		{
			return default;
		}

		/// <summary>
		/// Returns the default value of the version subkey; OpenSubKey returns null for a missing
		/// key, so a missing entry ends in a NullReferenceException.
		/// </summary>
		private string GetInstallationPath(string version)
		{
			using var proteomeDiscoverer = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Thermo Scientific\Proteome Discoverer");
			using var installation = proteomeDiscoverer.OpenSubKey(version);
			return installation.GetValue("") as string;
		}

		/// <summary>
		/// Shared by every append method and never cleared, so text accumulates across calls on the
		/// same instance.
		/// </summary>
		private StringBuilder builder = new StringBuilder();

		private AminoAcid[] aminoAcids;
		private Dictionary<int, string> unimodMap;
		private string version;

		/// <summary>
		/// Compared against WorkflowNode.Category when picking the identification node and the
		/// quantification parameters.
		/// </summary>
		public static class NodeCategories
		{
			public const string Identification = "Sequence Database Search";
			public const string Quantification = "Quantification";
		}

		/// <summary>
		/// Category text of the quantification node searched in the analysis workflow.
		/// </summary>
		public static class ProcessingNodeCategories
        {
			public const string Quantification = "Feature Detection & Quantification";
        }
	}
}
