/*
 * Contract sending one email described by an EmailDto, returning nothing.
 */
using WeldeVik.Models;

namespace WeldeVik.Services.EmailService
{
    public interface IEmailService
    {
        void SendEmail(EmailDto email);
    }
}
