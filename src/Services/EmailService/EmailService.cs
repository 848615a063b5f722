/*
 * Builds a MailMessage from the EmailDto and sends it synchronously through SmtpClient to the
 * configured smtp:host and smtp:port.
 */
using System;
using System.Net.Mail;
using Microsoft.Extensions.Configuration;
using WeldeVik.Models;

namespace WeldeVik.Services.EmailService
{
    /// <summary>
    /// Sends a message over SMTP to the host and port the smtp settings name.
    /// </summary>
    public class EmailService : IEmailService
    {
        private readonly IConfiguration _configuration;

        public EmailService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void SendEmail(EmailDto email)
        {
            using (var message = new MailMessage())
            using (var smtpClient = new SmtpClient(_configuration["smtp:host"], Convert.ToInt32(_configuration["smtp:port"])))
            {
                message.From = new MailAddress(email.From);
                email.To.ForEach(to => message.To.Add(to));
                message.Subject = email.Subject;
                message.Body = email.Body;
                // Send blocks until the server answers and throws SmtpException if the server
                // refuses the message.
                smtpClient.Send(message);
            }
        }
    }
}
