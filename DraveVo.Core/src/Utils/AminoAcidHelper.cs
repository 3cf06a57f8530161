using System;
using System.Collections.Generic;
using System.Linq;
using DraveVo.Core.AminoAcids;

// ReSharper disable once CheckNamespace
namespace DraveVo.Core.Utils
{
    /// <summary>
    /// Helper class for getting and giving information about amino acids.
    /// </summary>
    public static class AminoAcidHelper
    {
        /// <summary>
        /// Creates AA frags of same flags inside the given AA sequence.
        /// </summary>
        /// <param name="sequenceEnumerable">AA sequence to create frags from.</param>
        /// <returns>Frags of the AA sequence.</returns>
        public static IEnumerable<AASegment> GetSegments(this IEnumerable<AminoAcid> sequenceEnumerable)
        {
            // Materialized once so the source is enumerated a single time and can be indexed.
            var sequence = sequenceEnumerable.ToList();
            // Substring below uses list indices, so each amino acid must contribute exactly one
            // letter here.
            string sequenceString = string.Concat(sequence.Select(x => x.Letter));

            int seqLen = sequence.Count;
            int subsequenceStartIndex = 0;
            // Splits into maximal runs of equal flag, e.g. flags A A B A give lengths 2, 1, 1.
            // Empty input yields nothing.
            while (subsequenceStartIndex < seqLen)
            {
                AAFlag subsequenceFlag = sequence[subsequenceStartIndex].Flag;

                // The start element always matches its own flag, so the length is at least 1 and
                // the outer loop always advances.
                int subSequenceLength = 0;
                while (subsequenceStartIndex + subSequenceLength < seqLen &&
                       sequence[subsequenceStartIndex + subSequenceLength].Flag == subsequenceFlag)
                {
                    subSequenceLength++;
                }

                // Lazy iterator: segments are built only as the caller enumerates.
                yield return new AASegment(sequenceString.Substring(subsequenceStartIndex, subSequenceLength),
                    subsequenceFlag);

                subsequenceStartIndex += subSequenceLength;
            }
        }

        /// <summary>
        /// Marks given sequence with the given flag between the start (0-based) and length. Will reject downgrading the flags.
        /// </summary>
        /// <param name="sequence">Sequence to mark.</param>
        /// <param name="flag">Flag to set and mark.</param>
        /// <param name="start">Start position to mark from.</param>
        /// <param name="length">End length to mark with.</param>
        public static void Mark(this AminoAcid[] sequence, AAFlag flag, int start, int length)
        {
            // Covers start to start + length - 1; zero or negative length marks nothing, and
            // indices past the array throw.
            for (var i = start; i < start + length; i++)
            {
                // Flags only ever rise: an element already above the given flag keeps its own.
                if (sequence[i].Flag < flag)
                {
                    sequence[i].Flag = flag;
                }
            }
        }

        /// <summary>
        /// Replaces all Is with Ls in text string. This is done to avoid I/L differences in peptides.
        /// </summary>
        /// <param name="sequence">Sequence to modify.</param>
        /// <returns>Sequence replaced with L instead of I</returns>
        public static string RemoveIsoleucine(this string sequence)
        {
            return sequence.Replace('I', 'L');
        }

        /// <summary>
        /// Gives indices of the text.
        /// </summary>
        /// <param name="text">Text to extract indices from.</param>
        /// <param name="value">Index value to check for.</param>
        /// <returns>All indices of the text value in text.</returns>
        public static IEnumerable<int> IndicesOf(this string text, string value)
        {
            int index = 0;

            // Both sides are mapped, so "LAIA".IndicesOf("IA") finds 0 and 2.
            text = RemoveIsoleucine(text);
            value = RemoveIsoleucine(value);

            while (index < text.Length)
            {
                int found = text.IndexOf(value, index);
                if (found == -1) { yield break; }

                yield return found;

                // Search resumes after the match, so hits never overlap: "AAA".IndicesOf("AA")
                // gives only 0.
                index = found + value.Length;
            }
        }
    }
}
