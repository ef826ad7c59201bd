/*
 * Hold the fields of a MAPI-style mail description as strings and lists: the message with its
 * originator, recipient and file entries.
 */
using System;
using System.Collections.Generic;

namespace dordaVik.Type
{
  public class EMailJsonMapiMessage
  {
    public string Subject { get; set; }
    public string NoteText { get; set; }
    public string MessageType { get; set; }
    public string DateReceived { get; set; }
    public string ConversationID { get; set; }

    /// <summary>
    /// The originator uses the recipient shape, held as a list like Recips.
    /// </summary>
    public List<EMailJsonMapiRecip> Originator { get; set; }

    public List<EMailJsonMapiRecip> Recips { get; set; }

    public List<EMailJsonMapiFile> Files { get; set; }
  }

  public class EMailJsonMapiFile
  {
    public string Position { get; set; }
    public string PathName { get; set; }
    public string FileName { get; set; }
  }

  public class EMailJsonMapiRecip
  {
    public string Address { get; set; }
    public string Name { get; set; }
    public string RecipClass { get; set; }
  }
}
