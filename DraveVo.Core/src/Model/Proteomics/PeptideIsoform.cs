/*
 * Peptide isoform entity with sequence segments, modifications, proteins, PSMs and per-protein
 * instances. PeptideIsoformInstance places one isoform in one protein at given positions. Isoforms
 * are identified by PeptideGroupID, and instances by their protein and isoform references. The
 * gene symbol and sample membership are computed from these collections on every call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using DraveVo.Data.Entities;
using DraveVo.Core.Utils;
using DraveVo.Core.AminoAcids;

namespace DraveVo.Core.Model.Proteomics
{
    [DebuggerDisplay("{" + nameof(Sequence) + "}")]
    public class PeptideIsoform : DynamicEntity, IModified, IEquatable<PeptideIsoform>
    {
        //used while indexing isoforms on the client side
        public int Index { get; set; }

        //peptide
        public int PeptideGroupID { get; private set; }

        public string Sequence { get; private set; }

        /// <summary>
        /// Starts as an empty array rather than null, so readers can iterate it without a null
        /// check.
        /// </summary>
        public AASegment[] SequenceData { get; set; } = Array.Empty<AASegment>();

        public string Modifications { get; private set; }

        /// <summary>
        /// True only when exactly one protein is linked; no proteins gives false.
        /// </summary>
        public bool IsUnique => Proteins.Count == 1;

        public ModificationMap ModificationMap { get; } = new ModificationMap();

        public HashSet<Protein> Proteins { get; } = new HashSet<Protein>(); // all proteins
        public HashSet<PeptideSpectrumMatch> PeptideSpectrumMatches { get; } = new HashSet<PeptideSpectrumMatch>(); // all peptide spectrum matches

        //quan
        public string QuanInfo { get; set; }

        /// <summary>
        /// Built again on every read by joining the instances' gene symbols with ";" in set
        /// enumeration order. For example, GENEA and GENEB give "GENEA;GENEB", and no instances
        /// give an empty string.
        /// </summary>
        public string GeneSymbol => String.Join(";", PeptideIsoformInstances.Select(i => i.Protein.GeneSymbol));

        /// <summary>
        /// Scans the PSMs until one has a Sample that is the same object as sampleItem. It returns
        /// false when there are no PSMs.
        /// </summary>
        public bool IsInSample(IDisplayableSampleItem sampleItem)
        {
            return PeptideSpectrumMatches.Any(psm => psm.Sample == sampleItem);
        }

        public HashSet<PeptideIsoformInstance> PeptideIsoformInstances { get; } = new();

        /// <summary>
        /// Identity rests on PeptideGroupID only, so two isoforms with the same id are equal even
        /// if their sequences or modifications differ.
        /// </summary>
        public bool Equals(PeptideIsoform other)
        {
            return PeptideGroupID == other.PeptideGroupID;
        }

        public override int GetHashCode()
        {
            return PeptideGroupID;
        }
    }

    public class PeptideIsoformInstance : IEquatable<PeptideIsoformInstance>
    {
        public Protein Protein { get; }
        public PeptideIsoform PeptideIsoform { get; }

        public int[] Positions { get; }

        public PeptideIsoformInstance(Protein protein, PeptideIsoform peptideIsoform, IEnumerable<int> positions)
        {
            Protein = protein;
            PeptideIsoform = peptideIsoform;
            Positions = positions.ToArray();
        }

        #region Equality members
        /// <summary>
        /// Equal when both the protein and isoform references match; Positions play no part.
        /// </summary>
        public bool Equals(PeptideIsoformInstance other)
        {
            return Protein == other.Protein && PeptideIsoform == other.PeptideIsoform;
        }

        public override int GetHashCode()
        {
            // Multiplies the two hashes, so instances that are equal always get the same hash.
            return Protein.GetHashCode() * PeptideIsoform.GetHashCode();
        }
        #endregion


    }

}
