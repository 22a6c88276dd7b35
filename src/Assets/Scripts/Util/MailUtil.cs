
/*
 * Sends one email over SMTP. SendMail builds an SmtpClient from the host, port, SSL flag and
 * timeout carried in a MessageStruct, adds credentials only when a user name is set, and sends a
 * single message synchronously.
 */
namespace App.Util
{
    public static class MailUtil
    {
        public static void SendMail(MessageStruct message)
        {
            var smtp = new System.Net.Mail.SmtpClient(message.Host);
            smtp.Port = message.Port;
            smtp.EnableSsl = message.EnableSSL;
            // SmtpClient.Timeout is in milliseconds.
            smtp.Timeout = message.TimeOut;
            // A null or empty User sends with no credentials, and Password is then ignored.
            if (!string.IsNullOrEmpty(message.User))
            {
                smtp.Credentials = new System.Net.NetworkCredential(message.User, message.Password);
            }
            // The using block disposes the MailMessage whether Send returns or throws.
            using (var mailMessage = 
                   new System.Net.Mail.MailMessage(message.From, message.To, message.Subject, message.Body))
            {
                smtp.Send(mailMessage);
            }
        }
    }

    public struct MessageStruct
    {
        public string Host { get; set; }
        public int    Port { get; set; }
        public bool   EnableSSL { get; set; }
        public int    TimeOut { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
