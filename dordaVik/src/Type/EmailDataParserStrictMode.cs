/*
 * Chooses whether EMailData throws on bad input or quietly skips it.
 */
using System;

namespace dordaVik.Type
{
    public enum EmailDataParserStrictMode
    {
        Strict,
        Tolerant 
    }
}
