/*
 * Quantification spectrum record with workflow and spectrum ids plus quan info text and details,
 * all read-only to callers.
 */
using DraveVo.Data.Entities;

// ReSharper disable once CheckNamespace
namespace DraveVo.Core.Model.Proteomics
{
    public class QuanSpectrumInfo : DynamicEntity
    {
        public int WorkflowId { get; private set; }

        public int SpectrumId { get; private set; }

        public string QuanInfo { get; private set; }

        public string QuanInfoDetails { get; private set; }
    }
}
