/*
 * Immutable quantification channel that pairs an internal name with a display name. ToString
 * returns the display name, so string formatting shows that name.
 */
namespace DraveVo.Core.Model.Proteomics
{
    // ReSharper disable once CheckNamespace
    public class QuanChannel
    {
        public string Name { get; }

        public string DisplayName { get; }

        public QuanChannel(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
