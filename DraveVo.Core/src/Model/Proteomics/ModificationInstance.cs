/*
 * Position of a modification, with a probability that defaults to 100. Equality and hashing use
 * Position only, so two entries at the same position with different probabilities count as equal
 * in sets.
 */
using System;
using System.Diagnostics;

namespace DraveVo.Core.Model.Proteomics
{
    [DebuggerDisplay("ModificationInstance[{" + nameof(Position) + "}:{" + nameof(Probability) + "}]")]
    public class ModificationInstance : IEquatable<ModificationInstance>
    {
        public ModificationInstance(int position, float probability = 100)
        {
            Position = position;
            Probability = probability;
        }

        public int Position { get; }
        public float Probability { get; }

        #region Equality members

        public bool Equals(ModificationInstance other)
        {
            return Position == other.Position;
        }

        public override int GetHashCode()
        {
            return Position;
        }

        #endregion
    }
}
