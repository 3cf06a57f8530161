/*
 * Places one peptide in one protein; the positions are copied into an array when the object is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraveVo.Core.Model.Proteomics
{
    public class PeptideInstance : IEquatable<PeptideInstance>
    {
        public PeptideInstance(Protein protein, PeptideGroup peptide, IEnumerable<int> positions)
        {
            Protein = protein;
            Peptide = peptide;
            Positions = positions.ToArray();
            
        }
        public Protein Protein { get; }
        
        public PeptideGroup Peptide { get; }

        public int[] Positions { get; }

        #region Equality members
        /// <summary>
        /// Positions play no part in identity. Two instances with the same protein and peptide
        /// references are equal whatever their positions.
        /// </summary>
        public bool Equals(PeptideInstance other)
        {
            return Protein == other.Protein && Peptide == other.Peptide;
        }

        public override int GetHashCode()
        {
            // The hash is the product of the two hashes, which stays consistent with Equals. For
            // example, a protein hash of 7 and a peptide hash of 3 give 21.
            return Protein.GetHashCode() * Peptide.GetHashCode();
        }
        #endregion
        

    }
}
