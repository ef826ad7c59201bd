/*
 * Sends or drafts mail through Microsoft Graph for a user signed in with MSAL. The constructor
 * builds the MSAL client once and attaches disk persistence to its token cache. Each send path
 * gets a token (silently first, then through an account picker) and builds a Graph client bound to
 * that token. It then stores the message as a draft, uploads the attachments to it, and either
 * sends the draft or opens it in the Outlook web compose page. Message data come from mailto
 * arguments or a JSON file through the injected email data object. The config decides the sender,
 * draft versus send, and any delay.
 */
using talnoTo.Data;
using dordaVik.Data;
using dordaVik.Helper;
using dordaVik.Properties;
using dordaVik.Type;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Desktop;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace dordaVik
{
  public class GraphManager
  {
    private static string ClientId = "00000000-0000-0000-0000-000000000000";
    private IPublicClientApplication PublicClientApp;
    private readonly ConfigData _confData;
    private readonly EMailData _emailData;

    /// <summary>
    /// The "common" tenant lets any Microsoft account type sign in rather than one fixed directory.
    /// </summary>
    private string Tenant = "common";

    private string Instance = "https://login.microsoftonline.com/";

    /// <summary>
    /// Delegated scopes for every token: read/write is needed to create drafts and add attachments,
    /// send to post the draft.
    /// </summary>
    private string[] Scopes = new string[] { "mail.readwrite", "mail.send" };

    public GraphManager(ConfigData confData, EMailData emailData)
    {
      _emailData = emailData;
      _confData = confData;
      // The client is built only here, so changing LoginOption later does not switch broker use on
      // or off.
      BuildClientApp(_confData.LoginOption);
    }

    /// <summary>
    /// Checks sign-in end to end by getting a token and calling Graph /me. Any exception is turned
    /// into an error text for the callback and a false result instead of propagating.
    /// </summary>
    public async Task<bool> CheckLoginSafeAsync(Action<string> callBack)
    {
      try
      {
        var authResult = await GetAuthByGUISelectionAsync(_confData.LoginOption);
        var graph = CreateGraphClient(authResult.AccessToken);
        var hrm = new HttpRequestMessage(HttpMethod.Get, "https://graph.microsoft.com/v1.0/me");
        // The raw HTTP provider bypasses request builders, so the bearer header must be added
        // explicitly before sending.
        await graph.AuthenticationProvider.AuthenticateRequestAsync(hrm);
        await graph.HttpProvider.SendAsync(hrm);
        callBack(string.Format(Strings.Login_OK___0_, authResult.Account.Username));
        return true;
      }
      catch (Exception ex)
      {
        callBack(string.Format(Strings.Login_Fehler__0__1_,
          Environment.NewLine, ex.Message));
        return false;
      }
    }

    /// <summary>
    /// Returns the first cached account's username, or an empty string when the cache is empty or
    /// cannot be read.
    /// </summary>
    public async Task<string> GetAccountNameInCacheAsync()
    {
      try
      {
        var accounts = await PublicClientApp.GetAccountsAsync();
        if (accounts.Any())
          return accounts.FirstOrDefault().Username;
        return "";
      }
      catch
      {
        return "";
      }
    }

    public async Task<bool> HasAccountInCacheAsync()
    {
      try
      {
        var accounts = await PublicClientApp.GetAccountsAsync();
        return accounts.Any();
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Only the first cached account is removed. MSAL errors during removal go to the callback, but
    /// a failure while listing accounts propagates.
    /// </summary>
    public async Task RemoveAccountsFromCacheAsync(Action<string> callBack)
    {
      var accounts = await PublicClientApp.GetAccountsAsync();
      if (accounts.Any())
      {
        try
        {
          var acc = accounts.FirstOrDefault();
          await PublicClientApp.RemoveAsync(acc);
          callBack(string.Format(Strings.Benutzer___0___ist_jetzt_abgemeldet, acc.Username));
        }
        catch (MsalException ex)
        {
          callBack(string.Format(Strings.Fehler_beim_abmelden___0_, ex.Message));
        }
      }
    }

    public async Task SendMailFromMAILTOAsync(List<string> mailToArgs)
    {
      Message msg = _emailData.GetEmailDataFromMailToArgs(mailToArgs);
      await SendMessageAsync(msg);
    }

    public async Task SendMailFromJsonFileAsync(string mailDataPath, Action<string> log)
    {
      if (File.Exists(mailDataPath))
      {
        log("Parsing EMaildata From '" + mailDataPath + "'");
        Message msg = _emailData.GetEMailDataFromMAPIDLLJsonFile(mailDataPath);
        log("Calling SendMessageAsync");
        await SendMessageAsync(msg);
        log("Called SendMessageAsync");
      }
      else
      {
        log("FileNotFound '" + mailDataPath + "'");
      }
    }

    private async Task SendMessageAsync(Message msg)
    {
      // The custom address is used as both address and display name, and only when the option is
      // on and the address is not blank.
      if (_confData.UseCustomFromAddress && !string.IsNullOrWhiteSpace(_confData.FromAdress))
      {
        msg.From = new Recipient()
        {
          EmailAddress = new EmailAddress() { Address = _confData.FromAdress, Name = _confData.FromAdress }
        };
      }

      // A message with no To recipients is always saved and opened as a draft, even when sending
      // is configured.
      if (_confData.SendOption == talnoTo.Types.SendOption.OpenDraft || msg.ToRecipients.ToList().Count == 0)
        await SaveAndOpenMailAsync(msg);
      else
        await SendMailAsync(msg);
    }

    private async Task SendMailAsync(Message msg)
    {
      // Delayed sending puts the send time, in UTC round-trip format, into a legacy extended
      // property on the message before it is stored.
      if (_confData.SendOption == talnoTo.Types.SendOption.InstandDelayed)
      {
        msg.SingleValueExtendedProperties = new MessageSingleValueExtendedPropertiesCollectionPage();
        if (_confData.DelayOption == talnoTo.Types.DelayOption.ClockTime)
        {
          // Moves the configured time of day onto today's date. Example: a setting of 08:30 stored
          // with an older date becomes today 08:30 local.
          DateTime da = _confData.SendDelayedClockTime.Add(DateTime.Now.Date - _confData.SendDelayedClockTime.Date);
          da = DateTime.SpecifyKind(da, DateTimeKind.Local);
          DateTime delayedSendUTC = da.ToUniversalTime();
          // Compares in UTC and rolls forward a day at a time until the time is in the future.
          // Example: 08:30 checked at 10:00 becomes tomorrow 08:30.
          while (delayedSendUTC < DateTime.UtcNow)
            delayedSendUTC = delayedSendUTC.AddDays(1);

          msg.SingleValueExtendedProperties.Add(new SingleValueLegacyExtendedProperty()
          {
            Id = "SystemTime 0x3FEF",
            Value = delayedSendUTC.ToString("o")
          });
        }
        else if (_confData.DelayOption == talnoTo.Types.DelayOption.TimeSpan)
        {
          // Relative delay from now. Example: 1 hour 30 minutes at 12:00 UTC gives 13:30 UTC.
          msg.SingleValueExtendedProperties.Add(new SingleValueLegacyExtendedProperty()
          {
            Id = "SystemTime 0x3FEF",
            Value = DateTime.UtcNow.AddHours(_confData.SendDelayedHour).AddMinutes(_confData.SendDelayedMinutes).ToString("o")
          });
        }
      }

      await SaveAndSendMailAsync(msg);
    }

    private async Task SaveAndOpenMailAsync(Message msg)
    {
      var authResult = await GetAuthByGUISelectionAsync(_confData.LoginOption);

      if (authResult != null)
      {
        var graph = CreateGraphClient(authResult.AccessToken);
        Message m = await SaveEmailAsync(msg, graph);

        // The id is escaped because it is placed in a URL path segment.
        var comURL = GetComposeUrlLink(m);
        if (!string.IsNullOrWhiteSpace(comURL))
          Process.Start(comURL);
      }
    }

    private async Task SaveAndSendMailAsync(Message msg)
    {
      var authResult = await GetAuthByGUISelectionAsync(_confData.LoginOption);
      if (authResult != null)
      {
        var graph = CreateGraphClient(authResult.AccessToken);
        Message m = await SaveEmailAsync(msg, graph);
        // Sending posts the stored draft by its id, so the draft must exist first.
        await graph.Me.Messages[m.Id].Send().Request().PostAsync();
      }
    }

    /// <summary>
    /// Attachments are taken off the message, the draft is created, and then each attachment is
    /// uploaded to it. Every attachment must be a FileAttachment, or the cast in the loop throws.
    /// </summary>
    private async Task<Message> SaveEmailAsync(Message msg, IGraphServiceClient graph)
    {
      List<FileAttachment> attList = new List<FileAttachment>();
      if (msg.Attachments != null)
      {
        foreach (FileAttachment att in msg.Attachments)
        {
          // Size is set from the byte count because AddFileAttatchmentAsync reads Size to choose
          // the upload path and the ranges.
          att.Size = att.ContentBytes.Length;
          attList.Add(att);
        }

        // Cleared so the draft create call carries no attachment content.
        msg.Attachments.Clear();
      }

      Message stored = await graph.Me.Messages.Request().AddAsync(msg);

      try
      {
        foreach (FileAttachment att in attList)
        {
          await AddFileAttatchmentAsync(att, graph, stored.Id);
        }
      }
      catch (Exception ex)
      {
        // On a failed upload, by the upload session or by Graph, the half-built draft is deleted so
        // no incomplete message stays in the mailbox.
        await graph.Me.Messages[stored.Id].Request().DeleteAsync();
        throw ex;
      }

      return stored;
    }

    private async Task AddFileAttatchmentAsync(FileAttachment fileAttachment, IGraphServiceClient graph, string messageId)
    {
      // Files under 3,000,000 bytes are added in one call; larger ones go through an upload
      // session in chunks of up to that size. Example: 7,000,000 bytes gives ranges 0-2999999,
      // 3000000-5999999 and 6000000-6999999. A file of exactly 3,000,000 bytes takes the session
      // path as a single chunk.
      int size = fileAttachment.Size.Value;
      int segmentSize = 3000000;
      int offset = 0;
      int nextOffset = 0;

      //if less than 3 MB use the attachment api
      if (size < segmentSize)
      {
        await graph.Me.Messages[messageId].Attachments.Request().AddAsync(fileAttachment);
      }
      else
      {
        //Create the upload session to upload large file
        var uploadSession = await graph.Me.Messages[messageId].Attachments.CreateUploadSession(new AttachmentItem()
        {
          AttachmentType = AttachmentType.File,
          Name = fileAttachment.Name,
          Size = fileAttachment.Size,
          ContentType = fileAttachment.ContentType
        })
        .Request().PostAsync();

        do
        {
          nextOffset += segmentSize;
          // On the last chunk the end is clamped to the file size and the chunk length shrinks to
          // what remains.
          if (size < nextOffset)
          {
            nextOffset = size;
            segmentSize = size - offset;
          }

          var client = new HttpClient();
          // Chunks are PUT to the session's upload URL with a plain HttpClient, without the Graph
          // bearer header.
          HttpRequestMessage hrm = new HttpRequestMessage(HttpMethod.Put, uploadSession.UploadUrl);
          var b = new byte[segmentSize];
          Buffer.BlockCopy(fileAttachment.ContentBytes, offset, b, 0, segmentSize);
          hrm.Content = new ByteArrayContent(b, 0, segmentSize);
          hrm.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
          // Content-Range uses inclusive end positions, hence nextOffset - 1.
          hrm.Content.Headers.Add("Content-Range", $"bytes {offset}-{nextOffset - 1}/{size}");
          var r = await client.SendAsync(hrm);
          if (!r.IsSuccessStatusCode)
          {
            // The error body is read as Graph's error JSON, and its message and code are rethrown;
            // SaveEmailAsync then deletes the draft.
            dynamic err = JsonConvert.DeserializeObject(r.Content.ReadAsStringAsync().Result);
            string code = err.error.code;
            throw new HttpRequestException((string)err.error.message + " (" + code + ")");
          }
          r.Dispose();
          hrm.Dispose();
          client.Dispose();

          offset += segmentSize;

        } while (size != nextOffset);

      }
    }

    private string GetComposeUrlLink(Message msg)
    {
      //https://outlook.office.com/mail/deeplink/compose/<YOUR_MESSAGE_ID
      return "https://outlook.office.com/mail/deeplink/compose/" + Uri.EscapeDataString(msg.Id);
    }

    private void BuildClientApp(talnoTo.Types.LoginOption loginOpt)
    {
      var builder = PublicClientApplicationBuilder.Create(ClientId)
          .WithAuthority(Instance + Tenant, true)
          .WithDefaultRedirectUri();

      // The Windows broker is enabled only for the two Windows-account options; other options use
      // the default redirect URI.
      if (loginOpt == talnoTo.Types.LoginOption.SignedInWindowsAccount || loginOpt == talnoTo.Types.LoginOption.AnyKnownWindowsAccount)
      {
        builder.WithExperimentalFeatures(true);
        builder.WithWindowsBroker(true);
      }
      PublicClientApp = builder.Build();
      // Persisting the cache keeps accounts across runs, which the account lookup and silent token
      // methods rely on.
      TokenCacheHelper.EnableSerialization(PublicClientApp.UserTokenCache);
    }
    /// <summary>
    /// The token is fixed into every request with no refresh, so a new client is created per
    /// operation from a fresh token.
    /// </summary>
    private IGraphServiceClient CreateGraphClient(string accessToken)
    {
      return new GraphServiceClient(
      new DelegateAuthenticationProvider(
      requestMessage =>
      {
        requestMessage.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);
        return Task.FromResult(0);
      }));
    }

    /// <summary>
    /// SignedInWindowsAccount uses the signed-in Windows account, AnyKnownWindowsAccount passes no
    /// account, and other options take the first cached account.
    /// </summary>
    private async Task<AuthenticationResult> GetAuthByGUISelectionAsync(talnoTo.Types.LoginOption opt)
    {
      IAccount firstAccount;

      switch (opt)
      {
        case talnoTo.Types.LoginOption.SignedInWindowsAccount:
          firstAccount = PublicClientApplication.OperatingSystemAccount;
          break;
        case talnoTo.Types.LoginOption.AnyKnownWindowsAccount:
          firstAccount = null;
          break;
        default:
          var accounts = await PublicClientApp.GetAccountsAsync();
          firstAccount = accounts.FirstOrDefault();
          break;
      }

      bool trydUI = false;
      try
      {
        // The silent attempt uses cached or broker tokens. A null account relies on the broker to
        // pick one.
        return await PublicClientApp.AcquireTokenSilent(Scopes, firstAccount).ExecuteAsync();
      }
      catch (MsalUiRequiredException)
      {
        try
        {
          trydUI = true;
          // When MSAL needs user interaction, the account picker is shown, preset with the chosen
          // account.
          return await PublicClientApp.AcquireTokenInteractive(Scopes).WithAccount(firstAccount).WithPrompt(Prompt.SelectAccount).ExecuteAsync();
        }
        catch (MsalException ex2)
        {
          // Interactive MSAL failures are rewrapped with only the MSAL message text.
          throw new Exception($"Error Acquiring Token:{Environment.NewLine}{ex2.Message}");
        }
      }
      catch (Exception ex)
      {
        if (!trydUI)
          throw new Exception($"Error Acquiring Token Silently:{Environment.NewLine}{ex}");
        else throw ex;
      }
    }
  }
}
