/*
 * Serializes byte arrays, avatar summaries and persona data into comma-separated decimal text for
 * chat messages, and parses that text back. Every encoder writes into one shared static builder,
 * then reads it with ToString and clears it, so the builder is empty when the next call starts.
 * Arrays are written by FillBufferWith as a count token followed by one token per element. The
 * decoders split on the same separator and walk the tokens with a running index through the
 * matching Parse overload. A version of 255 marks data whose arrays were missing at encode time,
 * and decoders catch any parse or indexing exception, log it and return false.
 */
using System;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Persona;

namespace Cyrotor.Mercury.Session
{
  public static class ChatEncodingHelper
  {
    /// <summary>
    /// A null array becomes "-1". Decoding that gives a negative count, which Parse turns into an
    /// empty array, so null comes back as empty rather than null.
    /// </summary>
    public static string Encode(byte[] guids)
    {
      if (guids == null)
        return "-1";

      ChatEncodingHelper.FillBufferWith(guids);
      string encoded = ChatEncodingHelper.workingCyrotorStringBuilder.ToString();
      ChatEncodingHelper.workingCyrotorStringBuilder.Clear();
      return encoded;
    }

    /// <summary>
    /// Example: "2,7,9," splits into "2", "7", "9" and a trailing empty token left by the final
    /// separator. Parse reads the count 2, then 7 and 9, and ignores the empty token. When false is
    /// returned, guids may be null or partly filled.
    /// </summary>
    public static bool TryDecode(string message, out byte[] guids)
    {
      guids = (byte[]) null;
      if (string.IsNullOrEmpty(message))
        return false;

      try
      {
        string[] tokens = message.Split(ChatEncodingHelper.separatorChar);
        int currentTokenIndex = 0;
        ChatEncodingHelper.Parse(tokens, ref currentTokenIndex, ref guids);
      }
      catch (Exception ex)
      {
        Cyrotor.Diagnostics.LogException(ex);
        return false;
      }

      return true;
    }

    /// <summary>
    /// A null slot array is written as version 255 with a count of 0. It therefore decodes to
    /// version 255 and an empty array rather than failing.
    /// </summary>
    public static string Encode(ref AvatarSummary avatarSummary)
    {
      if (avatarSummary.ElementKeyBySlots == null)
        return ((byte) 255).ToString() + ",0";

      ChatEncodingHelper.workingCyrotorStringBuilder.AppendInt((int) avatarSummary.Version);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendChar(ChatEncodingHelper.separatorChar);
      ChatEncodingHelper.FillBufferWith(avatarSummary.ElementKeyBySlots);
      string encoded = ChatEncodingHelper.workingCyrotorStringBuilder.ToString();
      ChatEncodingHelper.workingCyrotorStringBuilder.Clear();
      return encoded;
    }

    /// <summary>
    /// Token 0 is the version and the counted slot array starts at token 1. Fields set before an
    /// exception stay set even when false is returned.
    /// </summary>
    public static bool TryDecode(string message, out AvatarSummary avatarSummary)
    {
      avatarSummary = new AvatarSummary();

      if (string.IsNullOrEmpty(message))
        return false;
      try
      {
        string[] tokens = message.Split(ChatEncodingHelper.separatorChar);
        avatarSummary.Version = byte.Parse(tokens[0]);
        int currentTokenIndex = 1;
        ChatEncodingHelper.Parse(tokens, ref currentTokenIndex, ref avatarSummary.ElementKeyBySlots);
      }
      catch (Exception ex)
      {
        Cyrotor.Diagnostics.LogException(ex);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Field order is version, domain, identifier, name, the archetype array, the bias and strength
    /// arrays cut to their counts, then the nested avatar version and slots. The PersonaSummary
    /// decoder reads exactly this order, so both must change together. If any of the three persona
    /// arrays is null, only "255" is written.
    /// </summary>
    public static string Encode(ref PersonaSummary personaSummary)
    {
      if (personaSummary.PersonaContent.ArchetypeValues == null || personaSummary.PersonaContent.Biases == null || personaSummary.PersonaContent.Strengths == null)
        return ((byte) 255).ToString();
      
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendInt((int) personaSummary.PersonaContent.Version);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendChar(ChatEncodingHelper.separatorChar);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendInt((int) personaSummary.Key.Domain);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendChar(ChatEncodingHelper.separatorChar);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendLong(personaSummary.Key.UniqueIdentifier);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendChar(ChatEncodingHelper.separatorChar);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendString(personaSummary.PersonaContent.Name);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendChar(ChatEncodingHelper.separatorChar);
      ChatEncodingHelper.FillBufferWith(personaSummary.PersonaContent.ArchetypeValues);
      ChatEncodingHelper.FillBufferWith(personaSummary.PersonaContent.Biases, personaSummary.PersonaContent.BiasCount);
      ChatEncodingHelper.FillBufferWith(personaSummary.PersonaContent.Strengths, personaSummary.PersonaContent.StrengthCount);
      // Null avatar slots are written as version 255 followed by an empty array, matching the
      // format of the avatar-only encoder.
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendInt(personaSummary.AvatarSummary.ElementKeyBySlots == null ? 255 : (int) personaSummary.AvatarSummary.Version);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendChar(ChatEncodingHelper.separatorChar);
      ChatEncodingHelper.FillBufferWith(personaSummary.AvatarSummary.ElementKeyBySlots ?? new byte[0]);
      string encoded = ChatEncodingHelper.workingCyrotorStringBuilder.ToString();
      ChatEncodingHelper.workingCyrotorStringBuilder.Clear();
      return encoded;
    }

    /// <summary>
    /// Same layout as the persona part of the summary encoder, without the key and the avatar.
    /// </summary>
    public static string Encode(ref PersonaContent personaContent)
    {
      if (personaContent.ArchetypeValues == null || personaContent.Biases == null || personaContent.Strengths  == null)
        return ((byte) 255).ToString();

      ChatEncodingHelper.workingCyrotorStringBuilder.AppendInt((int) personaContent.Version);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendChar(ChatEncodingHelper.separatorChar);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendString(personaContent.Name);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendChar(ChatEncodingHelper.separatorChar);
      ChatEncodingHelper.FillBufferWith(personaContent.ArchetypeValues);
      ChatEncodingHelper.FillBufferWith(personaContent.Biases, personaContent.BiasCount);
      ChatEncodingHelper.FillBufferWith(personaContent.Strengths, personaContent.StrengthCount);
      string encoded = ChatEncodingHelper.workingCyrotorStringBuilder.ToString();
      ChatEncodingHelper.workingCyrotorStringBuilder.Clear();
      return encoded;
    }

    public static bool TryDecode(string message, out PersonaSummary personaSummary)
    {
      personaSummary = new PersonaSummary();

      if (string.IsNullOrEmpty(message))
        return false;

      try
      {
        string[] tokens = message.Split(ChatEncodingHelper.separatorChar);
        // The version is checked before any other token is read. The lone "255" written for
        // missing arrays then returns false without throwing on tokens[1] and being logged.
        personaSummary.PersonaContent.Version = byte.Parse(tokens[0]);
        if (personaSummary.PersonaContent.Version == (byte) 255)
          return false;

        personaSummary.Key.Domain = (PersonaSummary.PersonaDomain) int.Parse(tokens[1]);
        personaSummary.Key.UniqueIdentifier = long.Parse(tokens[2]);
        // The name is taken as one raw token, so it is whatever lies between the third and fourth
        // separators.
        personaSummary.PersonaContent.Name = tokens[3];
        int currentTokenIndex = 4;
        ChatEncodingHelper.Parse(tokens, ref currentTokenIndex, ref personaSummary.PersonaContent.ArchetypeValues);
        ChatEncodingHelper.Parse(tokens, ref currentTokenIndex, ref personaSummary.PersonaContent.Biases, ref personaSummary.PersonaContent.BiasCount);
        ChatEncodingHelper.Parse(tokens, ref currentTokenIndex, ref personaSummary.PersonaContent.Strengths, ref personaSummary.PersonaContent.StrengthCount);
        // The avatar version is a bare token, not a counted array, so the index is advanced by
        // hand before the slots are parsed.
        personaSummary.AvatarSummary.Version = byte.Parse(tokens[currentTokenIndex]);
        ++currentTokenIndex;
        ChatEncodingHelper.Parse(tokens, ref currentTokenIndex, ref personaSummary.AvatarSummary.ElementKeyBySlots);
      }
      catch (Exception ex)
      {
        Cyrotor.Diagnostics.LogException(ex);
        return false;
      }

      return true;
    }

    public static bool TryDecode(string message, out PersonaContent personaContent)
    {
      personaContent = new PersonaContent();

      if (string.IsNullOrEmpty(message))
        return false;

      try
      {
        string[] tokens = message.Split(ChatEncodingHelper.separatorChar);
        personaContent.Version = byte.Parse(tokens[0]);
        if (personaContent.Version == (byte) 255)
          return false;
        personaContent.Name = tokens[1];
        int currentTokenIndex = 2;
        ChatEncodingHelper.Parse(tokens, ref currentTokenIndex, ref personaContent.ArchetypeValues);
        ChatEncodingHelper.Parse(tokens, ref currentTokenIndex, ref personaContent.Biases, ref personaContent.BiasCount);
        ChatEncodingHelper.Parse(tokens, ref currentTokenIndex, ref personaContent.Strengths, ref personaContent.StrengthCount);
      }
      catch (Exception ex)
      {
        Cyrotor.Diagnostics.LogException(ex);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Writes the full array length, then every element, each followed by the separator, so the
    /// output ends with a separator. Example: {3, 40} gives "2,3,40,".
    /// </summary>
    private static void FillBufferWith(byte[] content)
    {
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendInt(content.Length);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendChar(ChatEncodingHelper.separatorChar);
      for (int index = 0; index < content.Length; ++index)
      {
        ChatEncodingHelper.workingCyrotorStringBuilder.AppendInt((int) content[index]);
        ChatEncodingHelper.workingCyrotorStringBuilder.AppendChar(ChatEncodingHelper.separatorChar);
      }
    }

    /// <summary>
    /// Writes only the first count elements, so an array longer than its logical count is trimmed
    /// in the text. Example: content {5, 6, 7} with count 2 gives "2,5,6,".
    /// </summary>
    private static void FillBufferWith(byte[] content, byte count)
    {
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendInt((int) count);
      ChatEncodingHelper.workingCyrotorStringBuilder.AppendChar(ChatEncodingHelper.separatorChar);
      for (int index = 0; index < (int) count; ++index)
      {
        ChatEncodingHelper.workingCyrotorStringBuilder.AppendInt((int) content[index]);
        ChatEncodingHelper.workingCyrotorStringBuilder.AppendChar(ChatEncodingHelper.separatorChar);
      }
    }

    /// <summary>
    /// Reads a count token and then that many byte tokens, leaving currentTokenIndex on the first
    /// token after them so the next Parse call continues there. The length check throws before any
    /// resize when the count exceeds the tokens left. A zero or negative count yields an empty
    /// array.
    /// </summary>
    private static void Parse(string[] tokens, ref int currentTokenIndex, ref byte[] bytes)
    {
      int length = int.Parse(tokens[currentTokenIndex]);
      ++currentTokenIndex;
      if (length > tokens.Length - currentTokenIndex)
        throw new FormatException("Array length exceeds the number of available tokens.");

      if (length > 0)
      {
        Array.Resize<byte>(ref bytes, length);
        for (int index = 0; index < length; ++index)
        {
          bytes[index] = byte.Parse(tokens[currentTokenIndex]);
          ++currentTokenIndex;
        }
      }
      else
        Array.Resize<byte>(ref bytes, 0);
    }

    /// <summary>
    /// Counted variant: the parsed count is stored in length, and the array is grown only when it
    /// is null or too short, so it may stay longer than length. A zero count replaces it with an
    /// empty array. The int token is cast to byte before use.
    /// </summary>
    private static void Parse(
      string[] tokens,
      ref int currentTokenIndex,
      ref byte[] bytes,
      ref byte length)
    {
      length = (byte) int.Parse(tokens[currentTokenIndex]);
      ++currentTokenIndex;
      if (length > (byte) 0)
      {
        if (bytes == null || bytes.Length < (int) length)
          Array.Resize<byte>(ref bytes, (int) length);

        for (int index = 0; index < (int) length; ++index)
        {
          bytes[index] = byte.Parse(tokens[currentTokenIndex]);
          ++currentTokenIndex;
        }
      }
      else
        Array.Resize<byte>(ref bytes, 0);
    }

    /// <summary>
    /// Used by every encoder and by the Split in every decoder, so both sides must use the same
    /// character.
    /// </summary>
    private static char separatorChar = ',';
    /// <summary>
    /// Single working buffer behind all encoders. Its contents are meaningful only between the
    /// appends of one Encode call and the Clear at its end.
    /// </summary>
    private static Cyrotor.IO.StringBuilder workingCyrotorStringBuilder = new Cyrotor.IO.StringBuilder(8);
  }
}
