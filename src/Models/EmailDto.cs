/*
 * Carries an email's sender, subject, body and a list of recipients.
 */
using System.Collections.Generic;

namespace WeldeVik.Models
{
    public class EmailDto
    {
        public string From { get; set; }
        public string Body { get; set; }
        public string Subject { get; set; }
        public List<string> To { get; set; }
    }
}
