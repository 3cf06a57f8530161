/*
 * Peptide-spectrum match entity that ties a spectrum hit to its sample, proteins, peptide group,
 * feature and quan spectrum info, with modification positions in ModificationMap. Its identity is
 * the pair of WorkflowID and PeptideID. The id constructor sets only PeptideID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DraveVo.Data.Entities;

namespace DraveVo.Core.Model.Proteomics
{
    [DebuggerDisplay("{" + nameof(Sequence) + "}")]
    public class PeptideSpectrumMatch : DynamicEntity, IModified, IEquatable<PeptideSpectrumMatch>
    {
        //used while indexing PSMs on the client side
        public int Index { get; set; }

        //linkage variables
        public int WorkflowID { get; private set; }

        // peptide
        public int PeptideID { get; private set; }

        public string Sequence { get; private set; }
            
        // sample
        public string SpectrumFileName { get; private set; }
        /// <summary>
        /// Assigned after construction. PeptideIsoform.IsInSample matches it by reference.
        /// </summary>
        public IDisplayableSampleItem Sample { get; set; }

        public HashSet<Protein> Proteins { get; } = new HashSet<Protein>(); // all proteins

        public ModificationMap ModificationMap { get; } = new ModificationMap();

        public PeptideGroup Peptide { get; set; }

        // second pass
        public Feature Feature { get; set; }
        public QuanSpectrumInfo QuanSpectrumInfo { get; set; }

        public PeptideSpectrumMatch(int id)
        {
            PeptideID = id;
        }

        public PeptideSpectrumMatch()
        {
        }

        #region Equality members

        /// <summary>
        /// Equality and hashing use the (WorkflowID, PeptideID) pair, so PSMs with the same peptide
        /// id in different workflows stay distinct in hash sets.
        /// </summary>
        public bool Equals(PeptideSpectrumMatch other)
        {
            return WorkflowID == other.WorkflowID &&
                   PeptideID == other.PeptideID;
        }

        public override int GetHashCode()
        {
            return (WorkflowID, PeptideID).GetHashCode();
        }

        #endregion
    }
}
