/*
 * Pairs a phone name with a byte id; the copy constructor copies both values into a new instance.
 */
using System;

namespace VeltaFen.Core.Music.Schema
{
    public class PhoneFeature
    {
        public byte PhoneId { get; set; }
        public String PhoneName { get; set; }

        public PhoneFeature(String phoneName, byte phoneId)
        {
            this.PhoneName = phoneName;
            this.PhoneId = phoneId;
        }

        public PhoneFeature(PhoneFeature phoneFeature)
        {
            this.PhoneId = phoneFeature.PhoneId;
            this.PhoneName = phoneFeature.PhoneName;
        }
    }
}
