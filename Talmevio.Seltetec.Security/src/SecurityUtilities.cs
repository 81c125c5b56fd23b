using System.DirectoryServices.AccountManagement;
using System.DirectoryServices;
using System.Security.Principal;
using System;
using System.Text;
using System.Net;

namespace Talmevio.Seltetec.Security
{
  public class SecurityUtilities
  {
    public static SecurityProtocolType DefaultSecurityProtocol
    {
      get
      {
        return
          // Enables Tls 1.0.
          SecurityProtocolType.Tls
          // Enables Tls 1.1.
          | SecurityProtocolType.Tls11
          // Enables Tls 1.2.
          | SecurityProtocolType.Tls12
          // Enables Tls 1.3.
          | SecurityProtocolType.Tls13;
      }
    }

    public static void ConfigureTls(string overrideProtocols)
    {
      ConfigureTls(SecurityProtocolType.SystemDefault, overrideProtocols);
    }

    public static void ConfigureTls(SecurityProtocolType defaultProtocols, string overrideProtocols)
    {
      if (!string.IsNullOrEmpty(overrideProtocols))
      {
        var useProtocols = SecurityProtocolType.SystemDefault;
        var parts = overrideProtocols.Split(',');
        foreach (var part in parts)
        {
          var protoString = part.Trim();
          int protoInt = 0;
          // try to interpret as a numeric
          if (int.TryParse(protoString, out protoInt))
          {
            useProtocols = useProtocols | (SecurityProtocolType)protoInt;
            continue;
          }
          // try to interpret as text of enum
          SecurityProtocolType protoEnum;
          if (Enum.TryParse(protoString, true, out protoEnum))
          {
            useProtocols = useProtocols | protoEnum;
            continue;
          }
        }
        ServicePointManager.SecurityProtocol = useProtocols;
      }
      else
      {
        if (defaultProtocols > 0)
          ServicePointManager.SecurityProtocol = defaultProtocols;
      }
    }

    /// <summary>
    /// Takes a qualified login and returns the string form of its SID.
    /// </summary>
    internal static string GetSID(string strLogin, SidLookupMethod lookupMethod)
    {
      return ConvertByteToStringSid(GetSIDBytes(strLogin, lookupMethod));
    }

    /// <summary>
    /// Uses the .NET Directory Services account management APIs to
    /// determine the SID of the incoming identity.
    /// </summary>
    /// <param name="identity"></param>
    /// <returns></returns>
    public static SecurityIdentifier GetSIDForIdentity(string identity)
    {
      try
      {
        using (PrincipalContext domain = new PrincipalContext(ContextType.Domain))
        {
          using (UserPrincipal user = UserPrincipal.FindByIdentity(domain, identity))
          {
            if (user != null)
            {
              return user.Sid;
            }
          }
        }
        return null;
      }
      catch (Exception e)
      {
        return null;
      }
    }


    /// <summary>
    /// Takes a login of the form domain\user or user@domain and returns the SID of the user
    /// </summary>
    public static byte[] GetSIDBytes(string strLogin, SidLookupMethod lookupMethod)
    {
      int i = strLogin.IndexOf('\\');
      if (i == -1)
        i = strLogin.IndexOf('@');

      string domain;
      string user;
      if (i != -1)
      {
        // account name is at least part qualified: the domain comes before a backslash, after an at sign.
        domain = strLogin[i] == '@' ? strLogin.Substring(i + 1) : strLogin.Substring(0, i);
        user = strLogin[i] == '@' ? strLogin.Substring(0, i) : strLogin.Substring(i + 1);
      }
      else
      {
        // we weren't given a login at all.  Assume they
        // are a member of the local machine.
        domain = Environment.MachineName;
        user = strLogin;
      }
      if (lookupMethod == SidLookupMethod.AccountManagementApi)
      {
        try
        {
          SecurityIdentifier sid = GetSIDForIdentity(domain + "\\" + user);
          if (sid != null)
          {
            byte[] toReturn = new byte[sid.BinaryLength];
            sid.GetBinaryForm(toReturn, 0);
            return toReturn;
          }
          return null;
        }
        catch (Exception e)
        {
          return null;
        }
      }
      else
      {
        // try WinNT
        DirectoryEntry dEntry = null;
        try
        {
          dEntry = new DirectoryEntry("WinNT://" + domain + "/" + user);
          PropertyCollection Properties = dEntry.Properties;
          object objSid = Properties["objectSid"].Value;
          if (objSid != null)
            return (byte[])objSid;
          return null;
        }
        catch
        {
          return null;
        }
      }
    }

    private static string ConvertSid(byte[] sidBytes)
    {
      string s = "";

      foreach (var b in sidBytes)
      {
        s += String.Format("0x{0:X} ", b);
      }
      return s;
    }
    ///////////////////////////////////////////////////////////////////
    // Name: ConvertByteToStringSid
    // Description: This function accepts a SID as a Byte Array
    //                      and then converts it to a string readable
    //                      version of that same array.
    ///////////////////////////////////////////////////////////////////
    private static string ConvertByteToStringSid(byte[] sidBytes)
    {

      StringBuilder strSid = new StringBuilder();

      try
      {

        // Add 'S' prefix and revision number to the string.
        strSid.Append("S-");
        strSid.Append(sidBytes[0].ToString());

        // Next six bytes are SID authority value.
        if (sidBytes[2] != 0 || sidBytes[3] != 0)
        {
          string strBuff = String.Format("0x{0:2x}{1:2x}{2:2x}{3:2x}{4:2x}{5:2x}",
              (Int16)sidBytes[2],
              (Int16)sidBytes[3],
              (Int16)sidBytes[4],
              (Int16)sidBytes[5],
              (Int16)sidBytes[6],
              (Int16)sidBytes[7]);
          strSid.Append("-");
          strSid.Append(strBuff);
        }
        else
        {
          Int64 iVal = ((long)(sidBytes[7] +
                              (sidBytes[6] << 8) +
                              (sidBytes[5] << 16) +
                              (sidBytes[4] << 24)));
          strSid.Append("-");
          strSid.Append(iVal.ToString());
        }

        // Get sub authority count...
        int iSubCount = 0;
        int idxAuth = 0;
        iSubCount = Convert.ToInt32(sidBytes[1]);
        idxAuth = 0;
        // Loop through SID
        for (int i = 0; i < iSubCount; i++)
        {
          idxAuth = 8 + i * 4;
          UInt32 iSubAuth = BitConverter.ToUInt32(sidBytes, idxAuth);
          strSid.Append("-");
          strSid.Append(iSubAuth.ToString());
        }
      }
      catch
      {
        return "";
      }
      return strSid.ToString();
    }

    public static void ParseUsername(string userName, out string domain, out string user)
    {
      domain = null;
      user = null;
      if (string.IsNullOrEmpty(userName)) throw new ArgumentNullException("username");

      UserFormat format = UserFormat.None;
      int index = userName.IndexOf("@");
      if (index > 0 && index < userName.Length - 1) {
        format = UserFormat.Email;
      }

      if (format == UserFormat.None) {
        index = userName.IndexOf("\\");
        if (index > 0 && index < userName.Length - 1) {
          format = UserFormat.Domain;
        }
      }

      // Parse the simple name.
      switch (format) {
        case UserFormat.Domain:
          var split = userName.Split(new char[] { '\\' }, 2);
          if (split.Length == 2) {
            user = split[1];
            domain = split[0];
          } else {
            // We know there is a fragment we are ignoring.
            domain = null;
            user = null;
          }
          break;
        default:
          domain = null;
          user = userName;
          break;
      }
    }
  }

  /// <summary>
  /// This EventArgs derived type stores the message for notifications.
  /// </summary>
  public class StatusEventArgs : EventArgs {
    // Holds the current message.
    private readonly string message = "";

    public string Message {
      get { return message; }
    }

    public StatusEventArgs(string message) {
      this.message = message;
    }
  }
}
