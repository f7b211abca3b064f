// Stand-in for Unity IAP's local receipt validation (UnityEngine.Purchasing.Security): it accepts only receipts
// that the billing stand-in issued (same bytes, valid signature, same app id) and throws IAPSecurityException otherwise;
// and for the key classes Unity IAP's obfuscator generates into the project (GooglePlayTangle, AppleTangle).
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public class InvalidReceiptDataException : IAPSecurityException
    {
        public InvalidReceiptDataException(string message) : base(message) { }
    }

    public class InvalidBundleIdException : IAPSecurityException
    {
        public InvalidBundleIdException(string message) : base(message) { }
    }

    public class CrossPlatformValidator
    {
        readonly string _appBundleId;

        /// <summary>The keys are those of the real stores; the stand-in checks its own signature instead.</summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            _appBundleId = appBundleId;
        }

        public void Validate(string unityIAPReceipt)
        {
            if (string.IsNullOrEmpty(unityIAPReceipt) || !BillingStandIn.IsIssued(unityIAPReceipt, out string packageName))
            {
                throw new InvalidReceiptDataException("Receipt was not issued by the store");
            }

            if (_appBundleId != null && packageName != _appBundleId)
            {
                throw new InvalidBundleIdException($"Receipt is for app {packageName}, not {_appBundleId}");
            }
        }
    }

    /// <summary>
    /// The store keys that Unity IAP's obfuscator writes into the project (GooglePlayTangle, AppleTangle) for the validator.
    /// The stand-in store signs its receipts with a key of its own, so the keys handed on here are empty.
    /// </summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data() => new byte[0];
    }

    public static class AppleTangle
    {
        public static byte[] Data() => new byte[0];
    }
}
