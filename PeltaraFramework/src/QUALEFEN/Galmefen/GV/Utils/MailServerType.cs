/*
 * A mail server type enum whose only member is Smtp, with value 0.
 */
using System.Net.Mail;
using System.Net.WebSockets;

namespace QUALEFEN.Galmefen.GV.Utils
{
    public enum MailServerType
    {
        Smtp = 0
    }
}
