/*
 * Keeps a dynamic object's members in a string-keyed dictionary, so dynamic reads, writes and
 * member listing all go through Properties.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace DraveVo.Data.Entities
{
    public class DynamicEntity : System.Dynamic.DynamicObject
    {
        public Dictionary<string, object> Properties { get; } = new();
        
        public override IEnumerable<string> GetDynamicMemberNames() { return Properties.Keys; }
        
        /// <summary>
        /// Returning false for an unknown name lets the runtime binder report a missing member.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result) { return Properties.TryGetValue(binder.Name, out result); }
        
        /// <summary>
        /// Setting always succeeds, adding or replacing the entry.
        /// </summary>
        public override bool TrySetMember(SetMemberBinder binder, object value) { Properties[binder.Name] = value; return true; }
    }
}
