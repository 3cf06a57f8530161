namespace DraveVo.Data.Readers.Tsv
{
    /// <summary>
    /// Splits one line of a tab-separated file; empty fields are kept so positions match the header.
    /// </summary>
    public static class TsvLine
    {
        public static string[] Split(string line) => line.Split('\t');
    }
}
