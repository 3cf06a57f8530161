/*
 * Feature record; its workflow id, id, confidence and overlap flag have private setters, so
 * callers can only read them.
 */
using DraveVo.Data.Entities;

namespace DraveVo.Core.Model.Proteomics
{
    public class Feature : DynamicEntity
    {
        public int WorkflowId { get; private set; }

        public int Id { get; private set; }

        public string Confidence { get; private set; }

        public bool HasOverlaps { get; private set; }
    }
}
