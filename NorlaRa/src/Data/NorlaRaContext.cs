/*
 * Builds the licence storage settings: a per-user folder under local application data with DPAPI
 * scope CurrentUser, or a machine-wide folder under common application data with scope
 * LocalMachine.
 */
using System;
using System.Security.Cryptography;

namespace NorlaRa.Data
{
    public enum ContextSettings
    {
        Machine,
        User
    }

    /// <summary>
    /// Ordner der Lizenzdateien (endet mit Trennzeichen) und DPAPI-Bereich
    /// </summary>
    public class NorlaRaContext
    {
        public string BaseDir { get; set; }
        public DataProtectionScope ProtectionScope { get; set; }
    }

    public static class NorlaRaContextFactory
    {
        public static NorlaRaContext Create(ContextSettings settings)
        {
            // Only User picks the per-user folder; Machine and any other value fall through to the
            // machine-wide one.
            if (settings == ContextSettings.User)
            {
                return new NorlaRaContext
                {
                    BaseDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Northwind Labs\\",
                    ProtectionScope = DataProtectionScope.CurrentUser
                };
            }
            return new NorlaRaContext
            {
                BaseDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Northwind Labs\\",
                ProtectionScope = DataProtectionScope.LocalMachine
            };
        }
    }
}
