using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace briveZa.Helper
{
    public class ArgumentHelper
    {
        public StringDictionary Parameters;
        public ArgumentHelper(String[] Args)
        {
            Parameters = new StringDictionary();
            // Matches a leading -, -- or /, or any = or : ; splitting with a limit of 3 leaves
            // later separators inside the value.
            Regex Spliter = new Regex(@"^-{1,2}|^/|=|:",
                      RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Strips one optional quote character from each end of a value, e.g. "'x'" becomes
            // "x".
            Regex Remover = new Regex(@"^['""]?(.*?)['""]?$",
                      RegexOptions.IgnoreCase | RegexOptions.Compiled);

            string Parameter = null;
            string[] Parts;

            // Valid parameters forms:
            // {-,/,--}param{ ,=,:}((",')value(",'))
            // Examples: 
            // -param1 value1 --param2 /param3:"Test-:-work" 
            //   /param4=happy -param5 '--=nice=--'
            foreach (string Txt in Args)
            {
                // Try to split the string at the first occurrence of param (-,/,--) 
                // or at the first occurence of one of the split chars. 
                // The Limit qualifier causes the last part to contain the rest of the 
                // string, even if it contains one of the split chars
                Parts = Spliter.Split(Txt, 3);
                // Only an argument that starts with -, -- or / names a parameter; any other, such
                // as "C:\Mail\mail.json", is one value.
                if (Parts[0].Length > 0)
                    Parts = new[] { Txt };

                // One part is a bare value, two parts a parameter name with no value yet, three
                // parts a name with an attached value, e.g. "/a=b" gives "", "a", "b".
                switch (Parts.Length)
                {
                    // Found a value (for the last parameter 
                    // found (space separator))
                    case 1:
                        if (Parameter != null)
                        {
                            // The first occurrence of a parameter wins; later duplicates are
                            // ignored.
                            if (!Parameters.ContainsKey(Parameter))
                            {
                                Parts[0] =
                                    Remover.Replace(Parts[0], "$1");

                                Parameters.Add(Parameter, Parts[0]);
                            }

                            Parameter = null;
                        }

                        // else Error: no parameter waiting for a value (skipped)
                        break;

                    // Found just a parameter
                    case 2:

                        // The last parameter is still waiting. 
                        // With no value, set it to true.

                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter))
                                Parameters.Add(Parameter, "true");
                        }

                        // Remembered so a following bare argument can become its value.
                        Parameter = Parts[1];
                        break;

                    // Parameter with enclosed value
                    case 3:

                        // The last parameter is still waiting. 
                        // With no value, set it to true.
                        if (Parameter != null)
                        {
                            if (!Parameters.ContainsKey(Parameter))
                                Parameters.Add(Parameter, "true");
                        }

                        Parameter = Parts[1];

                        // Remove possible enclosing characters (",')
                        if (!Parameters.ContainsKey(Parameter))
                        {
                            Parts[2] = Remover.Replace(Parts[2], "$1");
                            Parameters.Add(Parameter, Parts[2]);
                        }

                        Parameter = null;
                        break;
                }
            }
            // In case a parameter is still waiting
            if (Parameter != null)
            {
                // A flag at the end of the list with no value is stored as "true".
                if (!Parameters.ContainsKey(Parameter)) 
                    Parameters.Add(Parameter, "true");
            }
        }

        // Retrieve a parameter value if it exists 
        // (overriding C# indexer properties)
        public string this[string Param]
        {
            get
            {
                // StringDictionary returns null for an absent key and compares keys without regard
                // to case.
                return (Parameters[Param]);
            }
        }
    }

}
