using System.Linq;

// ReSharper disable once CheckNamespace
namespace DraveVo.Core.Constants
{
    /// <summary>
    /// Base class for types of proteomics entities. This will be used for linking between different processing and visualization
    /// steps of a proteomics workflow in a type safe way.
    /// </summary>
    public abstract class ProteomicsEntityType
    {
        /// <summary>
        /// Creation of types only allowed within derived classes.
        /// </summary>
        protected ProteomicsEntityType()
        {
        }
        
        /// <summary>
        /// Each derived type supplies its own name.
        /// </summary>
        public abstract string Name { get; }
    }
    
    /// <summary>
    /// Methods to create proteomics entity types from constants.
    /// </summary>
    public sealed class ProteomicsEntityTypePlaceholder : ProteomicsEntityType
    {
        /// <summary>
        /// Sealed type that takes its name at construction, for types defined only by a constant
        /// name.
        /// </summary>
        public ProteomicsEntityTypePlaceholder(string name) => Name = name;
        
        public override string Name { get; }
    }
}
