/*
 * Turns reflected getter and setter methods into an accessor. Each capability flag is true exactly
 * when its method was supplied.
 */
using System;
using System.Reflection;

namespace DraveVo.Data.Accessors
{
    public class MemberAccessor : DataAccessor
    {
        private readonly MethodInfo getMethod;
        private readonly MethodInfo setMethod;

        public MemberAccessor(string name, Type dataType, MethodInfo getMethod, MethodInfo setMethod)
            : base(name, dataType, getMethod != null, setMethod != null)
        {
            this.getMethod = getMethod;
            this.setMethod = setMethod;
        }

        public override object GetValue(object instance, params object[] arguments)
        {
            // Without a getter this throws instead of returning a default value.
            if (!CanRead) throw new NotImplementedException();

            // The arguments are passed straight through, so a method getter receives them and a
            // property getter expects none.
            return getMethod.Invoke(instance, arguments);
        }

        public override void SetValue(object instance, object value)
        {
            if (!CanWrite) throw new NotImplementedException();

            // The value becomes the single argument of the setter call.
            setMethod.Invoke(instance, new[] { value });
        }
    }
}
