// Stand-in for the SimpleEmailSender helper: a plain replacement that hands the mail on to
// System.Net.Mail.SmtpClient. The SMTP server is a setting (emailSettings.STMPClient / SMTPPort, default
// "localhost" and 25), so it can point at a listener on this machine. As the engine's own SmtpClient does, the outcome
// comes through the synchronization context of the thread that sent (the engine's main thread runs it in a frame).
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Mail;

public static class SimpleEmailSender
{
    public class EmailSettings
    {
        public string STMPClient { get; set; } = "localhost";
        public int SMTPPort { get; set; } = 25;
        public string UserName { get; set; } = "";
        public string UserPass { get; set; } = "";
    }

    public static EmailSettings emailSettings = new EmailSettings();

    // Sends asynchronously; callback gets the outcome (Error set when it could not be sent).
    public static void Send(string to, string subject, string body, string attachmentPath, SendCompletedEventHandler callback)
    {
        // The sender is the user name when that is an address.
        string from = emailSettings.UserName != null && emailSettings.UserName.Contains("@") ? emailSettings.UserName : "noreply@localhost";

        MailMessage message = null;
        SmtpClient client = null;
        try
        {
            message = new MailMessage(from, to, subject, body);
            if (!string.IsNullOrEmpty(attachmentPath)) message.Attachments.Add(new Attachment(attachmentPath));

            client = new SmtpClient(emailSettings.STMPClient, emailSettings.SMTPPort);
            if (!string.IsNullOrEmpty(emailSettings.UserName))
                client.Credentials = new NetworkCredential(emailSettings.UserName, emailSettings.UserPass);

            AsyncOperation op = AsyncOperationManager.CreateOperation(null);
            client.SendCompleted += (sender, e) =>
            {
                message.Dispose();
                client.Dispose();
                op.PostOperationCompleted(_ => { if (callback != null) callback(sender, e); }, null);
            };
            client.SendAsync(message, null);
        }
        catch (Exception ex)
        {
            // A bad address or setting: reported like a failed send.
            if (message != null) message.Dispose();
            if (client != null) client.Dispose();
            if (callback != null) callback(null, new AsyncCompletedEventArgs(ex, false, null));
        }
    }
}
