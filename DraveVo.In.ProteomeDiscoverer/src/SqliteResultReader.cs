/*
 * Reads a Proteome Discoverer result database through a ResultContext and fills a DataProvider
 * with the analysis definition, the two workflows, samples, quan ratios and entity containers for
 * PSMs, peptides, proteins, modifications, features, quan spectrum infos, protein groups and
 * peptide isoforms. LoadDataInto first loads each entity type through LoadDataIntoProvider, then
 * links them with resultContext.Connect. After most linking steps it prunes items that got no
 * link, so later steps only see connected items. Cancellation is checked between steps; a
 * cancelled load returns early and keeps whatever containers were already added.
 */
using log4net;
using DraveVo.Core;
using DraveVo.Core.AminoAcids;
using DraveVo.Core.Analysis;
using DraveVo.Core.Model.Proteomics;
using DraveVo.Core.Utils;
using DraveVo.Data.Containers;
using DraveVo.Data.Providers;
using DraveVo.In.ProteomeDiscoverer.Constants;
using DraveVo.In.ProteomeDiscoverer.Model;
using DraveVo.In.ProteomeDiscoverer.Model.Extensions;
using DraveVo.In.ProteomeDiscoverer.ORM;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Analysis;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Result;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.View;
using DraveVo.In.ProteomeDiscoverer.ORM.Model.Workflows;
using DraveVo.In.ProteomeDiscoverer.Utils;
using DraveVo.Utils.Interfaces;
using DraveVo.Utils.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Modification = DraveVo.In.ProteomeDiscoverer.ORM.Model.Workflows.Modification;
using ProteinGroup = DraveVo.Core.Model.Proteomics.ProteinGroup;

namespace DraveVo.In.ProteomeDiscoverer
{
    /// <summary>
    /// Data reader that turns one result context, plus the sample items and subset map supplied by
    /// the caller, into provider containers and entity links.
    /// </summary>
    public class SqliteResultReader : IResultDataReader
    {
        private readonly ResultContext resultContext;
        /// <summary>
        /// Sample groups as supplied by the caller; in TMT mode they are kept as quan channels and
        /// replaced by a single merged sample.
        /// </summary>
        private readonly PdDisplayableSampleItem[] sampleItems;
        /// <summary>
        /// Maps an entity type Guid to the subset detail used when its container is created; types
        /// without an entry load with a null detail.
        /// </summary>
        private readonly SubsetMap subsetMap;
        private readonly ILog log = LogManager.GetLogger(typeof(SqliteResultReader));

        /// <summary>
        /// Only stores the arguments; all reading happens in LoadDataInto.
        /// </summary>
        public SqliteResultReader(ResultContext resultContext, PdDisplayableSampleItem[] sampleItems, SubsetMap subsetMap)
        {
            this.resultContext = resultContext;
            this.sampleItems = sampleItems;
            this.subsetMap = subsetMap;
        }

        /// <summary>
        /// Same as LoadDataInto but cannot be cancelled.
        /// </summary>
        public void Load(DataProvider dataProvider) => LoadDataInto(dataProvider, CancellationToken.None);

        public void LoadDataInto(DataProvider provider, CancellationToken cancellationToken)
        {
            // load analysis definition
            provider.Add(resultContext.AnalysisDefinition);

            // First throws if the result has no processing or no consensus workflow, so both must
            // exist before anything else is read.
            provider.Add("ProcessingWorkflow", resultContext.Workflows.First(w => w.WorkflowType == WorkflowType.Processing));
            provider.Add("ConsensusWorkflow", resultContext.Workflows.First(w => w.WorkflowType == WorkflowType.Consensus));

            // A study counts as TMT when it has at least one quan method; a null QuanMethods list
            // counts as not TMT.
            var isTmt = resultContext.AnalysisDefinition.StudyDefinition.QuanMethods?.Any() ?? false;
            provider[Core.Constants.StandardNames.ProviderName_IsTmt] = isTmt;

            PdDisplayableSampleItem[] items;
            if (isTmt)
            {
                //convert QuanChannel to samplegroups
                string tmtFixedChannelSampleGroupName = resultContext.AnalysisDefinition.StudyDefinition.QuanMethods.First().Name;
                var filenames = sampleItems.SelectMany(g => g.FileNames).Distinct();
                var sampleinfos = sampleItems.SelectMany(g => g.SampleInfos).Distinct().ToArray();

                items = new[] { new PdDisplayableSampleItem(new ProteomicsSample(tmtFixedChannelSampleGroupName, filenames.ToList()), sampleinfos) };
                // The unmerged items are still published, under the quan channel container name,
                // so each channel stays reachable.
                provider.AddContainer(new DataContainer<PdDisplayableSampleItem>(Core.Constants.StandardNames.Container_QuanChannel, sampleItems));
            }
            else
            {
                items = sampleItems;
            }

            if (cancellationToken.IsCancellationRequested) return;

            var ratios = resultContext.AnalysisDefinition.GroupingAndQuantificationExtensionSettings.QuanRatios;

            // Only the first sample group on each side of a ratio is used for its display name.
            // For example, numerator item "A" and denominator item "B" give "(A) / (B)"; if either
            // key is not among the items, the existing name is kept.
            foreach (var ratio in ratios)
            {
                var numerator = ratio.SampleGroupInNumerator.First();
                var denominator = ratio.SampleGroupInDenominator.First();
                var numeratorItem = items.FirstOrDefault(s => s.Key == numerator.Key);
                var denominatorItem = items.FirstOrDefault(s => s.Key == denominator.Key);

                if (numeratorItem != null && denominatorItem != null)
                    ratio.DisplayName = $"({numeratorItem.DisplayName}) / ({denominatorItem.DisplayName})";
            }

            provider.AddContainer(new DataContainer<QuanRatio>(Core.Constants.StandardNames.Container_QuanRatio, ratios));

            var sampleContainer = new DataContainer<PdDisplayableSampleItem>(EntityInfo.Sample.Name, items);
            provider.AddContainer(sampleContainer);

            log.Info("Loading entities...");

            EntityDataContainer<PeptideSpectrumMatch> psmContainer = null;
            EntityDataContainer<PeptideGroup> peptideContainer = null;
            EntityDataContainer<Core.Model.Proteomics.Protein> proteinContainer = null;
            EntityDataContainer<Core.Model.Proteomics.Modification> modificationContainer = null;
            EntityDataContainer<Feature> featureContainer = null;
            EntityDataContainer<QuanSpectrumInfo> quanSpectrumInfoContainer = null;

            // These lists are passed to CreateContainer as the required property names, limiting
            // what is read for features, quan spectrum infos and isoforms; other entities are
            // created without such a list.
            var selectedFeatureProperties = new List<string> { "WorkflowID", "ID", "Confidence", "HasOverlaps" };
            var selectedQuanSpectrumInfoProperties = new List<string> { "WorkflowId", "SpectrumId", "QuanInfo", "QuanInfoDetails" };
            var selectedPeptideIsoformProperties = new List<string> { "Index", "PeptideGroupID", "Sequence", "SequenceData", "Modifications",
                                                                      "QuanInfo", "GeneSymbol", "Contaminant", "MasterRazorProteins",
                                                                      "Proteins", "MissedCleavages", "TheoreticalMass",
                                                                      "RTminMSAmanda20", "RTminbySearchEngine", "DeltaMppmMSAmanda20", "DeltaMppmbySearchEngine"
                                                                    };

            if (cancellationToken.IsCancellationRequested) return;

            // load psms
            quanSpectrumInfoContainer = LoadDataIntoProvider<QuanSpectrumInfo>(provider, EntityInfo.QuanSpectrumInfo, selectedQuanSpectrumInfoProperties);

            if (cancellationToken.IsCancellationRequested) return;

            psmContainer = LoadDataIntoProvider<PeptideSpectrumMatch>(provider, EntityInfo.PeptideSpectrumMatch);

            if (cancellationToken.IsCancellationRequested) return;
            // load peptides
            peptideContainer = LoadDataIntoProvider<PeptideGroup>(provider, EntityInfo.Peptide);

            if (cancellationToken.IsCancellationRequested) return;
            // load proteins
            proteinContainer = LoadDataIntoProvider<Core.Model.Proteomics.Protein>(provider, EntityInfo.Protein);

            if (cancellationToken.IsCancellationRequested) return;
            //load modifications
            modificationContainer = LoadDataIntoProvider<Core.Model.Proteomics.Modification>(provider, EntityInfo.Modification);

            if (cancellationToken.IsCancellationRequested) return;
            // load features
            featureContainer = LoadDataIntoProvider<Feature>(provider, EntityInfo.Feature, selectedFeatureProperties);

            log.Info("Connecting entities...");

            if (cancellationToken.IsCancellationRequested) return;
            // connect PSMs to QuanChannel
            ConnectSamplesToPSMs(sampleContainer, psmContainer, (sample, psm) => psm.Add(sample));
            psmContainer.Items.RemoveAll(psm => psm.Sample == null);

            if (cancellationToken.IsCancellationRequested) return;
            // connect PSMs to Peptides
            resultContext.Connect(psmContainer, peptideContainer, (psm, peptide, data) => peptide.Add(psm));
            psmContainer.Items.RemoveAll(psm => psm.Peptide == null);
            peptideContainer?.Items.RemoveAll(peptide => !peptide.PeptideSpectrumMatches.Any());

            if (cancellationToken.IsCancellationRequested) return;
            // connect PSMs to Proteins
            resultContext.Connect(proteinContainer, psmContainer, (protein, psm, data) => protein.Add(psm));
            psmContainer.Items.RemoveAll(psm => !psm.Proteins.Any());

            peptideContainer?.Items.RemoveAll(peptide => !peptide.Proteins.Any());

            proteinContainer?.Items.RemoveAll(protein => !protein.PeptideSpectrumMatches.Any());

            // Collects single-letter amino acid codes from the static modification parameters of
            // identification nodes in the processing workflow; entries longer than one character
            // are skipped, so a static modification listed for "C" adds 'C'.
            var fixedModifications = new HashSet<char>(
              resultContext.Workflows.FirstOrDefault(w => w.WorkflowType == WorkflowType.Processing).WorkflowTree
                .Where(n => n.Category == NodeCategories.Identification)
                .SelectMany(searchNode => searchNode.ProcessingNodeParameters)
                .Where(p => p.IntendedPurpose == "StaticModification" && !string.IsNullOrWhiteSpace(p.Value))
                .SelectMany(p => Deserialize.FromText<Modification>(p.Value).GetAminoAcids())
                .Where(acid => acid.Length == 1)
                .Select(acid => acid.First())
            );

            if (cancellationToken.IsCancellationRequested) return;

            // When ModifyBestSiteProbabilities returns false, modification positions come straight
            // from the PSM-to-modification links instead. "Position" is 1-based, so Position 3
            // marks index 2 with probability 100.
            if (!ModificationHelper.ModifyBestSiteProbabilities(psmContainer, fixedModifications))
            {
                resultContext.Connect(psmContainer, modificationContainer,
                  (psm, modification, data) =>
                  {
                      int index = (int)data["Position"] - 1;
                      psm.ModificationMap.Add(index, 100);
                  });
            }

            if (cancellationToken.IsCancellationRequested) return;

            // Same fallback for peptides: every entry of every PSM modification map of the peptide
            // is copied into the peptide map.
            if (!ModificationHelper.ModifyBestSiteProbabilities(peptideContainer, fixedModifications))
            {
                foreach (var peptide in peptideContainer?.Items ?? new List<PeptideGroup>())
                    foreach (var keyValuePair in peptide.PeptideSpectrumMatches.SelectMany(psm => psm.ModificationMap))
                        peptide.ModificationMap.Add(keyValuePair.Key, keyValuePair.Value);
            }

            if (cancellationToken.IsCancellationRequested) return;

            // Features and quan spectrum infos are optional; without their containers PSMs simply
            // get no feature or quan info.
            if (featureContainer != null)
            {
                resultContext.Connect(psmContainer, featureContainer, (psm, feature, data) => psm.Feature = feature);
            }

            if (cancellationToken.IsCancellationRequested) return;

            if (quanSpectrumInfoContainer != null)
            {
                resultContext.Connect(psmContainer, quanSpectrumInfoContainer, (psm, info, data) => psm.QuanSpectrumInfo = info);
            }

            if (cancellationToken.IsCancellationRequested) return;

            // Protein groups are created straight from the context rather than through
            // LoadDataIntoProvider, so this container is not added to the provider and no subset
            // detail is applied.
            var proteinGroupDataType = resultContext.DataTypes.AsEnumerable().FirstOrDefault(t => t.DataTypeIdentifier == EntityInfo.ProteinGroup.Guid);
            var proteinGroupContainer = resultContext.CreateContainer<ProteinGroup>(EntityInfo.ProteinGroup.Name, proteinGroupDataType);

            var proteinDataType = resultContext.DataTypes.AsEnumerable().FirstOrDefault(t => t.DataTypeIdentifier == EntityInfo.Protein.Guid);

            if (cancellationToken.IsCancellationRequested) return;
            // A second protein container used only as group members; it is separate from
            // proteinContainer, whose proteins are the ones published and linked to PSMs.
            var groupMemberContainer = resultContext.CreateContainer<Core.Model.Proteomics.Protein>(EntityInfo.Protein.Name, proteinDataType);

            if (cancellationToken.IsCancellationRequested) return;
            // Groups must be filled with members before proteins are linked to them, because the
            // accession list below reads proteinGroup.Proteins.
            resultContext.Connect(proteinGroupContainer, groupMemberContainer, (proteinGroup, protein, data) => proteinGroup.Proteins.Add(protein));

            if (cancellationToken.IsCancellationRequested) return;
            resultContext.Connect(proteinContainer, proteinGroupContainer, (protein, proteinGroup, data) =>
            {
                protein.ProteinGroup = proteinGroup;
                // Lists the other members of the group. For members P1, P2 and P3, protein P1 gets
                // "P2" and "P3" joined by the accession separator; Except also drops repeated
                // accessions.
                var accessions = proteinGroup.Proteins.Select(p => p.Accession).Except(new[] { protein.Accession });
                protein.ProteinGroupAccessions = string.Join(Core.Constants.FormattingParameters.ProteinGroupAccessionSeparator, accessions);
            });

            if (cancellationToken.IsCancellationRequested) return;
            // load peptide isoform
            var peptideIsoformContainer = LoadDataIntoProvider<PeptideIsoform>(provider, EntityInfo.PeptideIsoform, selectedPeptideIsoformProperties);

            if (peptideIsoformContainer != null)
            {
                // Each isoform-protein link is stored on both sides, together with the indices
                // IndicesOf finds for the isoform sequence in the protein sequence.
                resultContext.Connect(peptideIsoformContainer, proteinContainer,
                        (peptideIsoform, protein, data) =>
                        {
                            peptideIsoform.Proteins.Add(protein);
                            protein.PeptideIsoforms.Add(peptideIsoform);

                            var indices = protein.Sequence.IndicesOf(peptideIsoform.Sequence).ToArray();
                            peptideIsoform.PeptideIsoformInstances.Add(new PeptideIsoformInstance(protein, peptideIsoform, indices));
                        }
                    );
                // Isoforms are pruned twice, first those with no protein, then, after linking
                // PSMs, those with no PSM.
                peptideIsoformContainer.Items.RemoveAll(p => !p.Proteins.Any());

                resultContext.Connect(peptideIsoformContainer, psmContainer,
                            (peptideIsoform, psm, data) =>
                                peptideIsoform.PeptideSpectrumMatches.Add(psm)
                        );
                peptideIsoformContainer.Items.RemoveAll(p => !p.PeptideSpectrumMatches.Any());

                // Index is renumbered 1..n in container order after pruning, replacing whatever
                // value was read.
                int i = 0;
                // Each match is an uppercase letter followed by digits; the digits are a 1-based
                // residue position, so "M3" stores probability 100 at key 2.
                var matcher = new Regex(@"[A-Z](\d+)", RegexOptions.Compiled);
                foreach (var isoform in peptideIsoformContainer.Items)
                {
                    isoform.Index = ++i;

                    var modificationPositions = matcher.Matches(isoform.Modifications)
                                                       .Cast<Match>()
                                                       .Select(m => int.Parse(m.Groups[1].Value))
                                                       .ToArray();

                    foreach (var position in modificationPositions)
                        isoform.ModificationMap.Add(position - 1, 100);

                    // One AminoAcid per residue; each map key must lie inside the sequence, or the
                    // array access throws.
                    var aminoAcids = isoform.Sequence.Select(a => new AminoAcid(a)).ToArray();
                    foreach (var keyValuePair in isoform.ModificationMap)
                        aminoAcids[keyValuePair.Key].Flag = ModificationProbabilities.GetFlag(keyValuePair.Value);

                    // The flagged residues are grouped into segments that become the isoform's
                    // display sequence.
                    isoform.SequenceData = aminoAcids.GetSegments().ToArray();
                }
            }
        }

        /// <summary>
        /// Returns null and logs a warning when the context has no data type for the entity;
        /// otherwise creates the container with the optional subset detail and property list, and
        /// adds it to the provider before returning it.
        /// </summary>
        private EntityDataContainer<T> LoadDataIntoProvider<T>(DataProvider provider, EntityInfo entityInfo, List<string> requiredPropertyNames = null)
              where T : Data.Entities.DynamicEntity, new()
        {
            EntityDataContainer<T> container = null;
            var dataType = resultContext.GetEntityDataType(entityInfo.Guid);
            if (dataType != null)
            {
                log.Info($"Reading '{entityInfo.Name}'.");
                // TryGetValue leaves subsetDetail null when the map has no entry for this entity.
                subsetMap.TryGetValue(entityInfo.Guid, out DataTypeSubsetDetail subsetDetail);
                container = resultContext.CreateContainer<T>(entityInfo.Name, dataType, subsetDetail, requiredPropertyNames);
                provider.AddContainer(container);
            }
            else
            {
                log.Warn($"Could not load entity '{entityInfo.Name}'.");
            }
            return container;
        }

        /// <summary>
        /// Calls the action once for every sample that lists the PSM's spectrum file, so a file
        /// shared by two samples links the PSM to both, and a file listed by none leads to no call.
        /// </summary>
        private void ConnectSamplesToPSMs(DataContainer<PdDisplayableSampleItem> sampleContainer, EntityDataContainer<PeptideSpectrumMatch> psmContainer, Action<PdDisplayableSampleItem, PeptideSpectrumMatch> action)
        {
            // Sample file paths are reduced to their file name with Path.GetFileName, while the
            // PSM file name is looked up unchanged; the lookup yields an empty sequence for
            // unknown names.
            var sampleLookup = sampleContainer.Items
            .SelectMany(sample => sample.FileNames.Select(file => new { file, sample }))
            .ToLookup(i => Path.GetFileName(i.file), i => i.sample);

            foreach (var psm in psmContainer.Items)
            {
                foreach (var sample in sampleLookup[psm.SpectrumFileName])
                {
                    action(sample, psm);
                }
            }
        }
    }
}
