/*
 * Serializable license payload holding a key, an owner, an expiry date, a drive string and a
 * LicenseType.
 */
using System;

namespace RenriNix.Desktop.ModelRepository.Model
{
    [Serializable]
    public class LicenseData
    {
        public Guid LicenceKey { get; set; }
        public string Owner { get; set; }
        public DateTime ValidUntil { get; set; }
        public LicenseType Type { get; set; }
        public string Drive { get; set; }
    }

    public enum LicenseType
    {
        /// <summary>
        /// Demo is 0, so a Type that was never set reads as Demo.
        /// </summary>
        Demo=0,Licensed=1
    }
}
