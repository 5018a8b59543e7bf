/*
 * Sends a periodic usage report for this installation. The constructor fills one shared
 * CompanyInfo record with the application name "mediaserver", the license client, key and expiry,
 * the machine name and an assembly's informational version. It then starts a timer whose callback,
 * SendInformation, refreshes the job count and posts the record. Each post serializes the record
 * to camel-case JSON, encrypts it with AES in CBC mode with zero padding, and sends it as Base64
 * text. Decrypt reverses Encrypt using the same key and IV rules. Dispose stops the timer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Cylerio.CommonLibrary.Licensing;

namespace BL
{
    [ComVisible(false)]
    public partial class ConsumptionChecker
    {
        /// <summary>
        /// Builds the report record once. Only the job count changes on later runs.
        /// </summary>
        public ConsumptionChecker(License license, string url)
        {
            try
            {
                _companyInfo = new CompanyInfo();
                _companyInfo.Application = "mediaserver";
                _companyInfo.Companyname = license.Client;
                _companyInfo.Licensecode = license.LicenseKey;
                _companyInfo.Expirationdate = license.ExpirationDate.ToString();
                _companyInfo.Servername = Environment.MachineName;
                _companyInfo.Version = Common.GetAssemblyAttribute(System.Reflection.Assembly.Load("DorvaDor"), Enums.AssemblyAttribute.InformationalVersion, "");
                _url = url;
                
                // A due time of zero makes the first report run right away on a thread-pool
                // thread, and later reports run every 24 hours.
                _stateTimer = new Timer(SendInformation, null, TimeSpan.FromSeconds(0), TimeSpan.FromHours(24));
            }
            catch (Exception e)
            {
                // A failure in any earlier step is only traced, and the object is still returned.
                // The steps after the failing one, possibly including the timer start, never run.
                Trace.WriteLine(e.Message);
                return;
            }
        }

        /// <summary>
        /// Sends the usage information to the configured url
        /// </summary>
        /// <param name="state">timer state (unused)</param>
        public void SendInformation(object state)
        {
            try
            {
                // If the job list comes back null, the record keeps the count from the previous
                // run.
                var jobs = Job.GetAll(0);
                if (jobs != null)
                {
                    _companyInfo.Numberofjobs = jobs.Count;
                }
                
                var webClient = new WebClient();
                webClient.Headers.Add("Content-Type", "application/json");
                // The header says JSON, but the body is the Base64 string that Encrypt returns.
                webClient.UploadString(_url, Encrypt());
            }
            catch (Exception)
            {
                // Network and serialization errors are dropped without a trace. The next timer
                // tick sends the whole record again.
                return;
            }
        }

        public void Dispose()
        {
            _stateTimer.Dispose();
        }

        #region private methods

        private string Encrypt()
        {
            // Camel-case naming and indented output decide the exact bytes that get encrypted.
            var rawString = JsonConvert.SerializeObject(_companyInfo, Formatting.Indented, new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });

            var _encryptKeyMethod = "KEY_PLACEHOLDER";
            // The key is padded with '0' characters only when it is shorter than 32, which gives
            // 32 ASCII bytes for AES-256. A longer value is left as it is, and the Key setter
            // accepts it only if it has 16, 24 or 32 bytes.
            if (_encryptKeyMethod.Length < 32)
            {
                _encryptKeyMethod = _encryptKeyMethod.PadRight(32, '0');
            }
            var _encryptInit = "IV_PLACEHOLDER";
            // The IV is padded to 16 bytes, the AES block size, under the same rule.
            if (_encryptInit.Length < 16)
            {
                _encryptInit = _encryptInit.PadRight(16, '0');
            }

            var encryptionProvider = new AesCryptoServiceProvider();
            encryptionProvider.Key = Encoding.ASCII.GetBytes(_encryptKeyMethod);
            encryptionProvider.IV = Encoding.ASCII.GetBytes(_encryptInit);
            encryptionProvider.Mode = CipherMode.CBC;
            // Zero padding fills the last block with zero bytes. For example, 40 bytes of JSON
            // become 48 bytes of ciphertext, which Base64 turns into 64 characters.
            encryptionProvider.Padding = PaddingMode.Zeros;

            var encryptor = encryptionProvider.CreateEncryptor();

            using (var memoryStream = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    using (var streamWriter = new StreamWriter(cryptoStream))
                    {
                        // The StreamWriter encodes the text as UTF-8 before encryption.
                        streamWriter.Write(rawString);
                    }
                }
                // ToArray runs only after the writer and crypto stream are disposed, because
                // disposal flushes the final padded block. A MemoryStream still allows ToArray
                // after it has been closed.
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Inverts Encrypt using the same padding of key and IV. Invalid Base64 input throws
        /// FormatException. The zero padding is not removed, so the returned text can end with '\0'
        /// characters.
        /// </summary>
        private string Decrypt(string input)
        {
            var dataArray = Convert.FromBase64String(input);

            var _encryptKeyMethod = "KEY_PLACEHOLDER";
            if (_encryptKeyMethod.Length < 32)
            {
                _encryptKeyMethod = _encryptKeyMethod.PadRight(32, '0');
            }
            var _encryptInit = "IV_PLACEHOLDER";
            if (_encryptInit.Length < 16)
            {
                _encryptInit = _encryptInit.PadRight(16, '0');
            }

            using (var aesManaged = new AesManaged())
            {
                aesManaged.Mode = CipherMode.CBC;
                aesManaged.Padding = PaddingMode.Zeros;
                aesManaged.Key = Encoding.ASCII.GetBytes(_encryptKeyMethod);
                aesManaged.IV = Encoding.ASCII.GetBytes(_encryptInit);

                var decryptor = aesManaged.CreateDecryptor(aesManaged.Key, aesManaged.IV);
                using (var memoryStream = new MemoryStream(dataArray))
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (var streamReader = new StreamReader(cryptoStream))
                        {
                            return streamReader.ReadToEnd();
                        }
                    }
                }
            }
        }
        #endregion
    }
}
