using Microsoft.Identity.Client;
using System;
using System.IO;
using System.Security.Cryptography;

namespace dordaVik.Helper
{
  /// <summary>
  /// Helper class for serializing the token cache.
  /// </summary>
  public static class TokenCacheHelper
  {
    /// <summary>
    /// Cache lives under the user's local application data, so each Windows user has a separate
    /// cache.
    /// </summary>
    static TokenCacheHelper()
    {
      CacheFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ExampleVendor\ITBMAPI\.msalcache.bin3";
    }

    /// <summary>
    /// Path to the token cache
    /// </summary>
    private static string CacheFilePath { get; }

    private static readonly object FileLock = new object();

    /// <summary>
    /// Loads the file before each MSAL cache access; with no file the cache is reset to empty.
    /// </summary>
    private static void BeforeAccessNotification(TokenCacheNotificationArgs args)
    {
      // The lock serialises reads and writes within this process only.
      lock (FileLock)
      {
        if (File.Exists(CacheFilePath))
        {
          // DPAPI with CurrentUser scope, so only the same Windows user can decrypt the file.
          args.TokenCache.DeserializeMsalV3(ProtectedData.Unprotect(File.ReadAllBytes(CacheFilePath), null, DataProtectionScope.CurrentUser));
        }
        else
        {
          // Passing null clears the in-memory cache, so a deleted file means signed out.
          args.TokenCache.DeserializeMsalV3(null);
        }
      }
    }

    /// <summary>
    /// Writes back only when MSAL reports a change, so plain reads leave the file untouched.
    /// </summary>
    private static void AfterAccessNotification(TokenCacheNotificationArgs args)
    {
      // if the access operation resulted in a cache update
      if (args.HasStateChanged)
      {
        lock (FileLock)
        {
          // reflect changes in the persistent store
          Directory.CreateDirectory(Path.GetDirectoryName(CacheFilePath));
          File.WriteAllBytes(CacheFilePath, ProtectedData.Protect(args.TokenCache.SerializeMsalV3(), null, DataProtectionScope.CurrentUser));
        }
      }
    }

    /// <summary>
    /// Enables serialization of the MSAL cache. This needs to be called immediately
    /// after creating an IPublicClientApplication or an IConfidentialClientApplication
    /// </summary>
    /// <param name="tokenCache">MSAL's user or app token cache</param>
    public static void EnableSerialization(ITokenCache tokenCache)
    {
      tokenCache.SetBeforeAccess(BeforeAccessNotification);
      tokenCache.SetAfterAccess(AfterAccessNotification);
    }
  }
}
