namespace DraveVo.Core.Model.Proteomics
{
    /// <summary>
    /// An entity whose residues carry modifications, by zero-based position.
    /// </summary>
    public interface IModified
    {
        ModificationMap ModificationMap { get; }
    }
}
