/*
 * Holds the fields of a license (key, product, client, expiration date and an options bit string),
 * reads and writes them as a labelled text file, and checks them. Every setter resets Status to
 * Unknown, and only ValidateLicenseKey sets it again, combining one flag per passed check. The key
 * check regenerates a key from the other fields and compares it with the stored one. The static
 * helpers decode the expiration date and options directly from a key string. RunTimeCheck and
 * CheckOptions load the file themselves, and RunTimeCheck caches the date it finds.
 */
using Cylerio.CommonLibrary.BaseConversion;
using Cylerio.CommonLibrary.Crypto;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Cylerio.CommonLibrary.Licensing
{
    [ComVisible(false)]
    public partial class License
    {
        /// <summary>
        /// Product string, may end with ".*" to include minor versions.
        /// </summary>
        public string Product
        {
            get
            {
                return _product;
            }
            set
            {
                // Changing any field drops an earlier validation result, so Status never describes
                // data it did not check; the other setters follow the same rule.
                Status = LicenseStatus.Unknown;
                _product = value;
            }
        }

        /// <summary>
        /// Client in EDMS/CMS: Valid data user/Firma
        /// </summary>
        public string Client
        {
            get { return _client; }
            set
            {
                Status = LicenseStatus.Unknown;
                _client = value;
            }
        }

        public DateTime ExpirationDate
        {
            get { return _expirationDate; }
            set
            {
                Status = LicenseStatus.Unknown;
                _expirationDate = value;
            }
        }

        public string OptionsAsBase2
        {
            get
            {
                return _optionsAsBase2;
            }
            set
            {
                Status = LicenseStatus.Unknown;
                _optionsAsBase2 = value;
            }
        }

        /// <summary>
        /// Options as readable string in groups of 5 digits, in reversed order of OptionsAsBase2.
        /// </summary>
        public string OptionsAsReadableString
        {
            get
            {
                // The reversal is undone by Load, so the file shows index 0 of OptionsAsBase2 as
                // the last digit.
                char[] charArray = OptionsAsBase2.ToCharArray();
                Array.Reverse(charArray);
                string reversedOptions = new string(charArray);
                // Each insert shifts later positions by one, so 5, 11, 17, 23, 29 and 35 give
                // groups of five; 31 digits become six groups plus one digit, 37 characters. Fewer
                // than 30 digits makes the last Insert throw.
                return reversedOptions.Insert(5, " ").Insert(11, " ").Insert(17, " ").Insert(23, " ").Insert(29, " ").Insert(35, " ");
            }
        }

        /// <summary>
        /// The licensed options as Enum
        /// Can be converted into multiple options by client side functions
        /// </summary>
        public LicenseOptions OptionsAsEnum
        {
            get
            {
                // BaseConverter turns the bit string into decimal text, which is then parsed, so a
                // value that does not fit in 64 bits throws here.
                return (LicenseOptions)UInt64.Parse(BaseConverter.Base2Base(OptionsAsBase2, 2, 10));
            }
        }

        public string LicenseKey
        {
            get { return _licenseKey; }
            set
            {
                // Only the length of 41 is checked here; whether the key matches the other fields
                // is left to ValidateKey.
                if (value.Length != 41)
                {
                    throw new ArgumentException("License key has invalid length");
                }
                Status = LicenseStatus.Unknown;
                _licenseKey = value;
            }
        }

        /// <summary>
        /// the locations of the license file, by default in the bin directory
        /// </summary>
        public string LicenseFile
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_licenseFile))
                {
                    // An empty or whitespace path falls back to license.txt beside the executing
                    // assembly and is stored, so later calls reuse it.
                    _licenseFile = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    _licenseFile = Path.Combine(_licenseFile, "license.txt");
                }
                return _licenseFile;
            }
        }

        public License()
        {
            // The empty path makes LicenseFile use its default location on first access.
            _licenseFile = "";
            Status = LicenseStatus.Unknown;
        }

        public void Load()
        {
            try
            {
                using (StreamReader reader = new StreamReader(LicenseFile))
                {
                    // Save writes an 18-character label before each value ("License key     : " is
                    // 18 characters), so Substring(18) keeps the value; a missing line makes
                    // ReadLine return null and the call throw.
                    LicenseKey = reader.ReadLine().Substring(18);
					Product = reader.ReadLine().Substring(18);
                    Client = reader.ReadLine().Substring(18);
                    ExpirationDate = DateTime.ParseExact(reader.ReadLine().Substring(18), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                    // Removing the spaces from OptionsAsReadableString and reversing again
                    // restores OptionsAsBase2 as it was saved.
                    char[] charArray = reader.ReadLine().Substring(18).Replace(" ", "").ToCharArray();
                    Array.Reverse(charArray);
                    OptionsAsBase2 = new string(charArray);
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("License::Load::Exception: " + exc);
                // A missing file, short line, bad date or a key of the wrong length all surface as
                // this one exception, with the cause as inner exception.
                throw new ApplicationException("This application needs a valid license key.", exc);
            }
        }

        public bool TryLoad()
        {
            try
            {
                // Load assigns fields one by one, so after a false result the fields read before
                // the failure keep their new values.
                Load();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public void Save()
        {
            if (String.IsNullOrWhiteSpace(Product) || String.IsNullOrWhiteSpace(Client) || LicenseKey.Length != 41)
            {
                throw new ApplicationException("License info not saved. Invalid license key data");
            }
            // The labels have the same 18-character width that Load strips off; the date uses the
            // yyyyMMdd format Load parses.
            string saveString = "License key     : " + LicenseKey + Environment.NewLine +
                "Product name    : " + Product + Environment.NewLine +
                "Client/user     : " + Client + Environment.NewLine +
                "Expiration date : " + ExpirationDate.ToString("yyyyMMdd") + Environment.NewLine +
                "Options         : " + OptionsAsReadableString + Environment.NewLine +
                "\n".PadLeft(82, '-'); // <- only to avoid eternal lines for fc /b
            File.WriteAllText(LicenseFile, saveString);
        }

        /// <param name="licenseKey">standard formatted key</param>
        public static DateTime GetExpirationDateFromLicenseKey(string licenseKey)
        {
            // Dashes are removed so positions count key characters only; the first four are a
            // base-36 number whose decimal form must be six digits yyMMdd, since "20" is put in
            // front before parsing as yyyyMMdd.
            licenseKey = licenseKey.Replace("-", "");
            try
            {
                string expDateBase36 = licenseKey.Substring(0, 4);
                return DateTime.ParseExact("20" + BaseConverter.Base2Base(expDateBase36, 36, 10), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
            catch (Exception exc)
            {
                throw new ArgumentException("Invalid license key", "licenseKey", exc);
            }
        }

        public static string GetOptionsFromLicenseKey(string licenseKey)
        {
            licenseKey = licenseKey.Replace("-", "");
            try
            {
                // Characters 4 to 9 of the dash-free key hold the options in base 36; their binary
                // form is left-padded with zeros to the 31 digits ValidateOptions expects.
                string options = BaseConverter.Base2Base(licenseKey.Substring(4, 6), 36, 2);
                return options.PadLeft(31, '0');
            }
            catch (Exception exc)
            {
                throw new ArgumentException("Invalid license key", "licenseKey", exc);
            }
        }

        public LicenseStatus ValidateLicenseKey(string productName)
        {
            // Thirty-one zeros require no option, so this overload always sets OptionsValid.
            return ValidateLicenseKey(productName, "".PadRight(31, '0'));
        }

        public LicenseStatus ValidateLicenseKey(string productName, string optionsAsBase2)
        {
            // A failed check only leaves its flag out and Validated is always added, so callers
            // must test for the specific flags they need.
            LicenseStatus commonLibResult = LicenseStatus.Unknown;

            if (ValidateKey())
            {
                commonLibResult |= LicenseStatus.HashValid;
            }
            if (ValidateProductName(productName))
            {
                commonLibResult |= LicenseStatus.ProductValid;
            }
            if (ValidateExpirationDate())
            {
                commonLibResult |= LicenseStatus.ExpirationValid;
            }
            if (ValidateOptions(optionsAsBase2))
            {
                commonLibResult |= LicenseStatus.OptionsValid;
            }
            commonLibResult |= LicenseStatus.Validated;
            Status = commonLibResult;
            return Status;
        }

        /// <param name="requiredOptionsAsBase2">string with length of 31 characters</param>
        private bool ValidateOptions(string requiredOptionsAsBase2)
        {
            if (requiredOptionsAsBase2.Length != 31)
            {
                throw new ArgumentException("invalid argument", "requiredOptionsAsBase2");
            }
            // Position by position, a '1' in the required string needs a licensed digit other than
            // '0' at that index; a null or shorter licensed string fails any required index it
            // lacks. Required "1000…" against licensed "0111…" returns false at index 0.
            for (int optionIndex = 0; optionIndex <= 30; optionIndex++)
            {
                if (requiredOptionsAsBase2[optionIndex] == '1')
                {
                    if (OptionsAsBase2 == null || optionIndex >= OptionsAsBase2.Length || OptionsAsBase2[optionIndex] == '0')
                    {
                        return false;   // option required, but not licensed
                    }
                }
            }
            return true;
        }

        private bool ValidateKey()
        {
            try
            {
                // The key is rebuilt from the current Product, Client, ExpirationDate and
                // OptionsAsBase2 and compared ignoring case; any exception counts as an invalid
                // key instead of propagating.
                string calculatedKey = Cylerio.CommonLibrary.Crypto.Crypto.GenerateLicenseKey(Product, Client, ExpirationDate, OptionsAsBase2);
                return LicenseKey.Equals(calculatedKey, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("License::ValidateKey::Exception: " + exc);
                return false;
            }
        }

        private bool ValidateExpirationDate()
        {
            DateTime expirationDate = ExpirationDate;
            // Comparing with today's date at midnight keeps the license valid through its whole
            // expiration day.
            return expirationDate.CompareTo(DateTime.Now.Date) >= 0;
        }

        private bool ValidateProductName(string callerProduct)
        {
            // With Product "Library.*", a caller name "Library.Interface" is reduced to
            // "Library.*" and matches; without the suffix the names must be equal exactly.
            if (Product.EndsWith(".*"))
            {
                callerProduct = IncludeMinors(callerProduct);
            }
            if (!Product.Equals(callerProduct, StringComparison.InvariantCulture))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces everything after the last dot by an asterisk, e.g. Library.Interface.dll -> Library.Interface.*
        /// Without a dot, ".*" is appended, e.g. Library -> Library.*
        /// </summary>
        public static string IncludeMinors(string product)
        {
            int lastIndexOfDot = product.LastIndexOf(".");
            if (lastIndexOfDot == -1)
            {
                product = product + ".*";
            }
            else
            {
                // Remove keeps the dot, so "Library.Interface.dll" becomes "Library.Interface."
                // plus "*".
                product = product.Remove(lastIndexOfDot + 1) + "*";
            }
            return product;
        }

        /// <summary>
        /// This should be used on the client side of our product to enable/disable functionality.
        /// The flag is represented by the license file.
        /// </summary>
        /// <param name="licenseOptions"></param>
        /// <returns>true, if the flag is set to true in the license file.</returns>
        public static bool CheckOptions(LicenseOptions licenseOptions)
        {
            License license = new License();
            license.Load();
            
            GetOptionsFromLicenseKey(license.LicenseKey);
            
            // HasFlag is true only when every bit of licenseOptions is set in the licensed value;
            // the file is read again on every call.
            return license.OptionsAsEnum.HasFlag(licenseOptions);
        }

        /// <summary>
        /// Cached expiration for RunTimeCheck; MinValue means nothing has been loaded yet.
        /// </summary>
        static DateTime _staticExpirationDate = DateTime.MinValue;

        /// <summary>
        /// True up to and including the expiration date, false after the expiration date
        /// </summary>
        public static bool RunTimeCheck()
        {
            if (_staticExpirationDate.Equals(DateTime.MinValue))
            {
                License license = new License();
                license.Load();
                // The date comes from the key, not the file's date line, and stays cached for the
                // life of the process; if Load throws, nothing is cached and the next call tries
                // again.
                _staticExpirationDate = License.GetExpirationDateFromLicenseKey(license.LicenseKey);
            }
            return _staticExpirationDate.CompareTo(DateTime.Now.Date) >= 0;
        }
    }
}
