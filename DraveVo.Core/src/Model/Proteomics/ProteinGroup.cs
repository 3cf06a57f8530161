/*
 * Protein group entity whose member proteins are kept in a list that starts empty.
 */
using System.Collections.Generic;

using DraveVo.Data.Entities;

// ReSharper disable once CheckNamespace
namespace DraveVo.Core.Model.Proteomics
{
    public class ProteinGroup : DynamicEntity
    {
        public List<Protein> Proteins { get; } = new List<Protein>();
    }
}
