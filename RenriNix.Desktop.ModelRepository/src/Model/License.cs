/*
 * Plain license record with key and activation Guids, an expiry date, a dongle hash string and a
 * creation time; it has no validation or behavior.
 */
using System;

namespace RenriNix.Desktop.ModelRepository.Model
{
    public class License
    {
        public Guid LicenseKey { get; set; }
        public Guid ActivationKey { get; set; }
        public String Description { get; set; }
        public DateTime ValidUntil { get; set; }
        public string DongleHash { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
