/*
 * Peptide entity linked to its proteins, its PSMs (in total and per sample), its instances and its
 * positions in each protein. These collections start empty and have no setters, so callers fill
 * them in place. Identity is PeptideGroupID, which the id constructor sets.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using DraveVo.Data.Entities;

namespace DraveVo.Core.Model.Proteomics
{
    [DebuggerDisplay("{" + nameof(Sequence) + "}")]
    public class PeptideGroup : DynamicEntity, IModified, IEquatable<PeptideGroup>
    {
        public PeptideGroup()
        {
        }

        public PeptideGroup(int id)
        {
            PeptideGroupID = id;
        }
        
        public int Index { get; set; }

        public int PeptideGroupID { get; private set; }

        public string Sequence { get; private set; }
        
        /// <summary>
        /// A peptide counts as unique only when it maps to exactly one protein; an empty set does
        /// not count.
        /// </summary>
        public bool IsUnique => Proteins.Count == 1;

        public ModificationMap ModificationMap { get; } = new ModificationMap();

        public HashSet<Protein> Proteins { get; } = new HashSet<Protein>();

        public HashSet<PeptideSpectrumMatch> PeptideSpectrumMatches { get; } = new HashSet<PeptideSpectrumMatch>();

        public Dictionary<IDisplayableSampleItem, HashSet<PeptideSpectrumMatch>> PeptideSpectrumMatchesPerSample { get; } =
            new Dictionary<IDisplayableSampleItem, HashSet<PeptideSpectrumMatch>>();

        
        public HashSet<PeptideInstance> PeptideInstances { get; } = new();

        public Dictionary<Protein, int[]> ProteinPositions { get; } = new();

        /// <summary>
        /// Equality and hashing use only PeptideGroupID. Groups built with the parameterless
        /// constructor all share the default id and therefore compare equal.
        /// </summary>
        public bool Equals(PeptideGroup other)
        {
            return PeptideGroupID == other.PeptideGroupID;
        }

        public override int GetHashCode()
        {
            return PeptideGroupID;
        }
    }
}
