/*
 * A small test class with a method returning 100 and a property starting at 200. An entry point
 * calls Dictionary.Add and reflection methods directly without using the container or provider
 * types.
 */
using System.Collections.Generic;
using System.Reflection;

namespace DraveVo.Data
{
    internal class Test
    {
        public int MyMethod()
        {
            return 100;
        }

        public int MyProperty { get; set; } = 200;
    }
    internal class Program
    {
        static void Main(string[] args)
        {
            var values = new Dictionary<string, int>();
            values.Add("a", 1);
            values.Add("a", 2);

            var type = typeof(Test);
            type.IsAssignableFrom(null);

            var member = type.GetMember("test");
        }
    }
}
