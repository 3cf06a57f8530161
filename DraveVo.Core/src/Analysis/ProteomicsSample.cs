using System.Collections.Generic;

namespace DraveVo.Core.Analysis
{
    /// <summary>
    /// A measured sample: its name and the raw files it was acquired in.
    /// </summary>
    public class ProteomicsSample
    {
        public ProteomicsSample()
        {
        }

        public ProteomicsSample(string name, List<string> fileNames)
        {
            Name = name;
            FileNames = fileNames;
        }

        public string Name { get; set; }

        public List<string> FileNames { get; set; } = new List<string>();
    }
}
