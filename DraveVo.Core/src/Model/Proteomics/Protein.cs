/*
 * Protein entity with sequence and annotation fields, its protein group, and the peptides,
 * isoforms and PSMs linked to it, both in total and per sample. Identity is UniqueSequenceID:
 * equality and hashing use only that id, so two objects with the same id act as one protein in
 * hash sets and dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DraveVo.Data.Entities;

// ReSharper disable once CheckNamespace
namespace DraveVo.Core.Model.Proteomics
{
    [DebuggerDisplay("{" + nameof(Accession) + "}")]
    public class Protein : DynamicEntity, IEquatable<Protein>
    {
        //used while indexing proteins on the client side
        public int Index { get; set; }

        //protein
        public long UniqueSequenceID { get; private set; }

        public string Accession { get; set; }

        public string Description { get; set; }

        public string Sequence { get; private set; }

        public string FastaTitleLines { get; private set; }

        public string GeneSymbol { get; private set; }


        //protein group
        public ProteinGroup ProteinGroup { get; set; }

        public string ProteinGroupAccessions { get; set; }


        //all peptides
        public HashSet<PeptideGroup> Peptides { get; } = new HashSet<PeptideGroup>();

        /// <summary>
        /// Subset of peptides for each sample. The dictionary starts empty, so a sample with no
        /// entry has no set yet.
        /// </summary>
        public Dictionary<IDisplayableSampleItem, HashSet<PeptideGroup>> PeptidesPerSample { get; } =
            new Dictionary<IDisplayableSampleItem, HashSet<PeptideGroup>>();

        public HashSet<PeptideIsoform> PeptideIsoforms { get; } = new HashSet<PeptideIsoform>(); // all isoforms

        public HashSet<PeptideSpectrumMatch> PeptideSpectrumMatches { get; } = new(); // all peptide spectrum matches

        public Dictionary<IDisplayableSampleItem, HashSet<PeptideSpectrumMatch>> PeptideSpectrumMatchesPerSample { get; } =
            new Dictionary<IDisplayableSampleItem, HashSet<PeptideSpectrumMatch>>();

        /// <summary>
        /// Positions of each peptide in this protein, keyed by peptide group.
        /// </summary>
        public Dictionary<PeptideGroup, int[]> PeptidePositions { get; } = new();

        /// <summary>
        /// Unlike the other collections this property has a setter, so the whole map can be
        /// replaced.
        /// </summary>
        public Dictionary<string, string> HyperLinkMap { get; set; } = new Dictionary<string, string>();


        public bool Equals(Protein other)
        {
            return UniqueSequenceID == other.UniqueSequenceID;
        }

        public override int GetHashCode()
        {
            // Uses the long id's own hash, because GetHashCode must return an int.
            return UniqueSequenceID.GetHashCode();
        }
    }
}
