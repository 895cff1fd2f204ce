// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): receipts are signed by the stand-in store and checked for real.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
    /// <summary>The stand-in Google Play store's signing key.</summary>
    public class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return Encoding.UTF8.GetBytes("Stand-in Google Play store signing key");
        }
    }

    /// <summary>The stand-in App Store's signing key.</summary>
    public class AppleTangle
    {
        public static byte[] Data()
        {
            return Encoding.UTF8.GetBytes("Stand-in App Store signing key");
        }
    }

    public class IAPSecurityException : Exception
    {
    }

    public class InvalidReceiptDataException : IAPSecurityException
    {
    }

    public class InvalidSignatureException : IAPSecurityException
    {
    }

    public class InvalidBundleIdException : IAPSecurityException
    {
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public string transactionID { get; internal set; }
        public string packageName { get; internal set; }
        public string purchaseToken { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public string transactionID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
    }

    /// <summary>
    /// Receipt: {"Store":"GooglePlay"|"AppleAppStore","TransactionID":..,"Payload":base64 JSON,"Signature":base64 HMAC-SHA256 of the payload}.
    /// The HMAC key is the SHA-256 of the store's tangle data.
    /// </summary>
    internal static class StoreReceipts
    {
        internal static byte[] Sign(byte[] tangle, byte[] payload)
        {
            return HMACSHA256.HashData(SHA256.HashData(tangle), payload);
        }

        internal static string Issue(string productId, string transactionId)
        {
            byte[] payload = JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, object>
            {
                { "orderId", transactionId },
                { "packageName", Application.identifier },
                { "productId", productId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseToken", "token." + transactionId }
            });
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", "GooglePlay" },
                { "TransactionID", transactionId },
                { "Payload", Convert.ToBase64String(payload) },
                { "Signature", Convert.ToBase64String(Sign(GooglePlayTangle.Data(), payload)) }
            });
        }
    }

    public class CrossPlatformValidator
    {
        private readonly byte[] googlePublicKey;
        private readonly byte[] appleRootCert;
        private readonly string appBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            this.googlePublicKey = googlePublicKey;
            this.appleRootCert = appleRootCert;
            this.appBundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            string store, productId, transactionId, packageName, purchaseToken;
            byte[] payload, signature;
            DateTime purchaseDate;
            try
            {
                using (JsonDocument receipt = JsonDocument.Parse(unityIAPReceipt))
                {
                    store = receipt.RootElement.GetProperty("Store").GetString();
                    payload = Convert.FromBase64String(receipt.RootElement.GetProperty("Payload").GetString());
                    signature = Convert.FromBase64String(receipt.RootElement.GetProperty("Signature").GetString());
                }
                byte[] key = store == "GooglePlay" ? googlePublicKey : store == "AppleAppStore" ? appleRootCert : null;
                // Unity IAP checks Google receipts with an RSA signature and Apple receipts
                // against a certificate chain. This stub checks an HMAC-SHA256 for both stores,
                // compared in fixed time.
                if (key == null || !CryptographicOperations.FixedTimeEquals(StoreReceipts.Sign(key, payload), signature))
                {
                    throw new InvalidSignatureException();
                }
                using (JsonDocument data = JsonDocument.Parse(payload))
                {
                    productId = data.RootElement.GetProperty("productId").GetString();
                    transactionId = data.RootElement.GetProperty("orderId").GetString();
                    packageName = data.RootElement.GetProperty("packageName").GetString();
                    purchaseToken = data.RootElement.GetProperty("purchaseToken").GetString();
                    purchaseDate = DateTimeOffset.FromUnixTimeMilliseconds(data.RootElement.GetProperty("purchaseTime").GetInt64()).UtcDateTime;
                }
                if (packageName != appBundleId)
                {
                    throw new InvalidBundleIdException();
                }
                if (store == "AppleAppStore")
                {
                    // Apple receipts yield one entry here, whereas Unity IAP returns one for each
                    // in-app purchase the receipt holds.
                    return new IPurchaseReceipt[] { new AppleInAppPurchaseReceipt { productID = productId, transactionID = transactionId, purchaseDate = purchaseDate } };
                }
                return new IPurchaseReceipt[]
                {
                    new GooglePlayReceipt { productID = productId, transactionID = transactionId, packageName = packageName, purchaseToken = purchaseToken, purchaseDate = purchaseDate }
                };
            }
            catch (IAPSecurityException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new InvalidReceiptDataException();
            }
        }
    }
}
