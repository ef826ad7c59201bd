/*
 * Holds one shared license state object, whose activation flag the main window view model reads.
 */
using System.Collections.Generic;

namespace briveZa.Data
{
    public class BELSAVELMapiLicense
    {
        public static BELSAVELMapiLicense Instance = new BELSAVELMapiLicense();

        public static List<string> PossibleProgNames = new List<string>()
        {
            "itbmapi",
        };

        public bool IsActivated;
    }
}
