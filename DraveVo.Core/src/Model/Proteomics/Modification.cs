/*
 * Modification entity identified by ModificationID alone. Equality and hashing use only that id,
 * so two objects with the same id but different names count as equal. ToString returns Name.
 */
using System;

using DraveVo.Data.Entities;

namespace DraveVo.Core.Model.Proteomics
{
    public class Modification : DynamicEntity, IEquatable<Modification>
    {
        //modification
        public int ModificationID { get; private set; }

        public string Name { get; private set; }

        public double DeltaMonoisotopicMass { get; private set; }

        public bool Equals(Modification other)
        {
            return ModificationID == other.ModificationID;
        }

        public override int GetHashCode()
        {
            return ModificationID;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
