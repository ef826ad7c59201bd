// Stand-in for the Windows Runtime's Windows.Foundation.Metadata.ApiInformation (not served here):
// a method is present when a loaded type of that name has it.
using System;
using System.Linq;

namespace Windows.Foundation.Metadata
{
    public static class ApiInformation
    {
        public static bool IsMethodPresent(string typeName, string methodName)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(typeName, false))
                .Any(t => t != null && t.GetMethods().Any(m => m.Name == methodName));
        }
    }
}
