namespace DraveVo.Core.AminoAcids
{
    /// <summary>
    /// Marking of a residue in a displayed sequence; a higher value is a stronger mark, and
    /// AminoAcidHelper.Mark never lowers one.
    /// </summary>
    public enum AAFlag
    {
        None = 0,
        Unmodified,
        PrefixMatch,
        ModifiedLow,
        ModifiedMedium,
        ModifiedHigh
    }

    /// <summary>
    /// One residue of a sequence with its marking.
    /// </summary>
    public class AminoAcid
    {
        public AminoAcid(char letter, AAFlag flag = AAFlag.None)
        {
            Letter = letter;
            Flag = flag;
        }

        public char Letter { get; }

        public AAFlag Flag { get; set; }
    }

    /// <summary>
    /// A run of residues that share one flag.
    /// </summary>
    public class AASegment
    {
        public AASegment(string sequence, AAFlag flag)
        {
            Sequence = sequence;
            Flag = flag;
        }

        public string Sequence { get; }

        public AAFlag Flag { get; }

        public override string ToString() => Sequence;
    }
}
