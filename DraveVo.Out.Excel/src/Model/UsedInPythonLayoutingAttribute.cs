using System;

namespace DraveVo.Out.Excel.Model
{
    /// <summary>Marks a property that is available in Python layouting scripts</summary>
    public class UsedInPythonLayoutingAttribute : Attribute
    {
        /// <summary>
        /// isUsed is stored as given and not read in the code here.
        /// </summary>
        public UsedInPythonLayoutingAttribute(bool isUsed)
        {
            IsUsed = isUsed;
        }
        
        public bool IsUsed { get; }
    }
}
