/*
 * Represents a product license stored in a text file next to the executing assembly. Load reads
 * five labelled lines into the properties, and Save writes them back in the same layout.
 * ValidateLicenseKey compares the stored key with one regenerated from the other fields, and also
 * checks the product name, the expiry date and the required options. Every property setter resets
 * Status to Unknown, so a status holds only until the next change. The static helpers decode the
 * expiry date and option bits packed into the first ten characters of a dash-free key, while
 * CheckOptions and RunTimeCheck load and hash-check the file themselves.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.IO;
using Cylerio.CommonLibrary.BaseConversion;
using Cylerio.CommonLibrary.Crypto;

namespace Cylerio.CommonLibrary.Licensing
{
    [ComVisible(false)]
    public class License
    {
        /// <summary>
        /// Expiry date cached by RunTimeCheck and shared by all instances; DateTime.MinValue means
        /// nothing is cached yet.
        /// </summary>
        private static DateTime _staticExpirationDate = DateTime.MinValue;

        private string _licenseFile = "";
        private string _product;
        private string _client;
        private DateTime _expirationDate;
        private string _optionsAsBase2;
        private string _licenseKey;

        public string Product 
        { 
            get
            {
                return _product; 
            }
            set
            {
                // Changing any licensed field makes the last validation result stale, hence the
                // reset; the other setters do the same.
                Status = LicenseStatus.Unknown;
                _product = value;
            }
        }

        public string Client 
        {
            get
            {
                return _client; 
            }
            set
            {
                Status = LicenseStatus.Unknown;
                _client = value;
            }
        }

        public DateTime ExpirationDate 
        {
            get
            {
                return _expirationDate; 
            }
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

        public string OptionsAsReadableString
        {
            get
            {
                // Reversing puts the lowest bit first, then a space goes after every five
                // characters. A 31-character string becomes six groups of five plus one single
                // character. A string shorter than 30 characters makes Insert throw.
                char[] charArray = OptionsAsBase2.ToCharArray();
                Array.Reverse(charArray);
                string opt = new string(charArray);

                opt = opt.Insert(5, " ").Insert(11, " ").Insert(17, " ").Insert(23, " ").Insert(29, " ").Insert(35, " ");
                return opt;
            }
        }

        public LicenseOptions OptionsAsEnum
        {
            get
            {
                // The leftmost character is the most significant bit, and a value wider than 64
                // bits makes ulong.Parse throw OverflowException.
                ulong x = ulong.Parse(BaseConverter.Base2Base(OptionsAsBase2,2,10));
                LicenseOptions licenseOptions = (LicenseOptions) x;
                return licenseOptions;
            }
        }

        public string LicenseKey 
        {
            get
            {
                return _licenseKey; 
            }
            set
            {
                // Any other length throws before Status is reset, so the previous key and status
                // stay in place; a null value throws NullReferenceException here.
                if (value.Length != 41)
                {
                    throw new ArgumentException("License key has invalid length");
                }

                Status = LicenseStatus.Unknown;
                _licenseKey = value;
            }
        }

        public string LicenseFile
        {
            get
            {
                // With no setter, this always resolves to license.txt in the directory of the
                // assembly containing this class, computed on first use and reused.
                if (string.IsNullOrWhiteSpace(_licenseFile))
                {
                    _licenseFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    _licenseFile = Path.Combine(_licenseFile, "license.txt");
                }
                return _licenseFile;
            }
        }

        public LicenseStatus Status {get; set;}

        public License()
        {
            Status = LicenseStatus.Unknown;
        }

        public void Load()
        {
            try
            {
                // Each line starts with an 18-character label such as "License key     : ", which
                // Substring(18) strips, so the lines must come in the order Save writes them.
                using (StreamReader reader = new StreamReader(LicenseFile))
                {
                    LicenseKey = reader.ReadLine().Substring(18);
                    Product = reader.ReadLine().Substring(18);
                    Client = reader.ReadLine().Substring(18);
                    ExpirationDate = DateTime.ParseExact(reader.ReadLine().Substring(18), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                    // The file holds the options reversed and spaced, so removing the spaces and
                    // reversing again restores OptionsAsBase2.
                    string readableOptionString = reader.ReadLine().Substring(18).Replace(" ","");
                    char[] charArray = readableOptionString.ToCharArray();
                    Array.Reverse(charArray);
                    OptionsAsBase2 = new string(charArray);
                }
            }
            catch(Exception ex)
            {
                // Any failure, such as a missing file, a missing or short line, a bad date or a
                // key of the wrong length, is rethrown as one ApplicationException with the cause
                // as inner exception.
                throw new ApplicationException("This application needs a valid license key.", ex);
            }
        }

        public bool TryLoad()
        {
            try
            {
                // Load assigns properties one line at a time, so fields read before a failure stay
                // set even when this returns false.
                Load();
            }
            catch(Exception)
            {
                return false;
            }
            return true;
        }

        public void Save()
        {
	        if (string.IsNullOrWhiteSpace(Product) || string.IsNullOrWhiteSpace(Client) || LicenseKey.Length != 41)
            {
                throw new ApplicationException("License info not saved. Invalid license key data");                
            }

            // Each label is padded to 18 characters to match Substring(18) in Load. The last line
            // is 81 dashes followed by a bare \n.
            string info =
                "License key     : " + LicenseKey + Environment.NewLine +
                "Product name    : " + Product + Environment.NewLine +
                "Client/user     : " + Client + Environment.NewLine +
                "Expiration date : " + ExpirationDate.ToString("yyyyMMdd") + Environment.NewLine +
                "Options         : " + OptionsAsReadableString + Environment.NewLine +
                "\n".PadLeft(82,'-');
            
            File.WriteAllText(LicenseFile,info);
        }
        
        /// <summary>
        /// Returns the expiration date inside the key.
        /// </summary>
        public static DateTime GetExpirationDateFromLicenseKey(string licenseKey)
        {
            // Removing the dashes first makes positions count only key characters. The first four
            // base-36 characters must convert to a six-digit decimal read as yyMMdd, and "20" is
            // prefixed to form yyyyMMdd. Any other digit count, an impossible date or a key
            // shorter than four characters fails and is rethrown as ArgumentException.
            licenseKey= licenseKey.Replace("-","");
            
            try
            {
                string timeInfo = licenseKey.Substring(0, 4);
                string licenseDate = "20" + BaseConverter.Base2Base(timeInfo, 36, 10);
                DateTime lkDate = DateTime.ParseExact(licenseDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                return lkDate;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Invalid license key", "licenseKey", ex);
            }
        }

        public static string GetOptionsFromLicenseKey(string licenseKey)
        {
            licenseKey = licenseKey.Replace("-", "");
            
            try
            {
                // Characters 4 to 9 of the dash-free key hold the options in base 36. They are
                // converted to binary and left-padded to 31 bits; PadLeft never truncates, so a
                // wider value keeps its extra length.
                string optionsInfo = licenseKey.Substring(4, 6);
                string options = BaseConverter.Base2Base(optionsInfo, 36, 2);
                options = options.PadLeft(31, '0');
                return options;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Invalid license key", "licenseKey", ex);
            }
        }

        /// <summary>
        /// Validates the key hash, the product name and the expiration date of the loaded license.
        /// No options are required.
        /// </summary>
        public LicenseStatus ValidateLicenseKey(string productName)
        {
            // Thirty-one zeros require no option, so ValidateOptions passes and only the hash,
            // product and expiry checks decide the outcome.
            return ValidateLicenseKey(productName, "".PadRight(31,'0'));
        }

        /// <summary>
        /// Validates the key hash, the product name and the expiration date of the loaded license.
        /// Also checks if the required options have been unlocked.
        /// </summary>
        public LicenseStatus ValidateLicenseKey(string productName, string optionsAsBase2)
        {
            // Every check runs even after another fails, so the result carries one flag per passed
            // check. Validated is added in all cases, which means callers must test the individual
            // flags.
            LicenseStatus licenseStatus = LicenseStatus.Unknown;

            if (ValidateKey())
            {
                licenseStatus |= LicenseStatus.HashValid;
            }

            if (ValidateProductName(productName))
            {
                licenseStatus |= LicenseStatus.ProductValid;
            }

            if (ValidateExpirationDate())
            {
                licenseStatus |= LicenseStatus.ExpirationValid;
            }

            if (ValidateOptions(optionsAsBase2))
            {
                licenseStatus |= LicenseStatus.OptionsValid;
            }

            licenseStatus |= LicenseStatus.Validated;
            Status = licenseStatus;
            return Status;
        }

        /// <summary>
        /// Return true if all requred options has been unlocked in the license file.
        /// </summary>
        private bool ValidateOptions(string requiredOptionsAsBase2)
        {
            // Position i is the same bit in both strings. A required '1' fails when the loaded
            // options are null, too short or hold '0' at that position, and extra loaded bits are
            // ignored.
            if (requiredOptionsAsBase2.Length != 31)
            {
                throw new ArgumentException("invalid argument","requiredOptionsAsBase2");
            }

            for (int i = 0; i <= 30; i++)
            {
                char requiredOption = requiredOptionsAsBase2[i];
                if (requiredOption.Equals('1'))
                {
                    if (OptionsAsBase2 == null || i >= OptionsAsBase2.Length || OptionsAsBase2[i].Equals('0'))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool ValidateKey()
        {
            try
            {
                // The key is recomputed from the licensed fields and compared case-insensitively,
                // so changing any field in the file breaks the match; any exception during
                // generation counts as invalid.
                string licenseKey = Crypto.Crypto.GenerateLicenseKey(Product, Client, ExpirationDate, OptionsAsBase2);
                return LicenseKey.Equals(licenseKey, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool ValidateExpirationDate()
        {
            DateTime d1 = ExpirationDate;
            DateTime d2 = DateTime.Now.Date;
            // CompareTo gives only a sign, not a day count. When ExpirationDate has no time part,
            // the license stays valid on the expiration day itself.
            int daysToExpiration = d1.CompareTo(d2);
            
            if (daysToExpiration < 0)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Check if the callers product name matches product name in the license key.
        /// Support for product named foo.bar.* to match foo.bar.sub without explicitly be stated in the license file
        /// </summary>
        private bool ValidateProductName(string callerProduct)
        {
            // For example, licensed "foo.bar.*" with caller "foo.bar.sub" turns the caller into
            // "foo.bar.*", which matches. A caller of "foo.bar" becomes "foo.*" and does not. The
            // comparison is case-sensitive.
            if (Product.EndsWith(".*"))
            {
                callerProduct = IncludeMinors(callerProduct);
            }

            if (!Product.Equals(callerProduct,StringComparison.InvariantCulture))
            {
                return false;
            }
            return true;
        }

        public static string IncludeMinors(string product)
        {
            // Replaces everything after the last dot with "*", or appends ".*" when there is no
            // dot; "a.b.c" gives "a.b.*" and "a" gives "a.*".
            int index = product.LastIndexOf(".");
            if (index == -1)
            {
                product += ".*";
            }
            else
            {
                product = product.Remove(index+1) + "*";
            }
            return product;
        }

        public static bool CheckOptions(LicenseOptions licenseOptions)
        {
            // Reads the license file on every call and checks only the key hash, not product or
            // expiry. HasFlag is true only when every bit of licenseOptions is set, and a Load
            // failure propagates as ApplicationException.
            License license = new License();
            license.Load();
            GetOptionsFromLicenseKey(license.LicenseKey);
            if (!license.ValidateKey())
            {
                return false;
            }
            return license.OptionsAsEnum.HasFlag(licenseOptions);
        }

        public static bool RunTimeCheck()
        {
            // After the first key that passes the hash check, its expiry date is cached and later
            // calls skip the file. A failed check caches nothing, so the next call reads the file
            // again. The date is taken from the key itself, not from the file's expiration line.
            if (_staticExpirationDate.Equals(DateTime.MinValue))
            {
                License license = new License();
                license.Load();
                if (!license.ValidateKey())
                {
                    return false;
                }
                _staticExpirationDate = License.GetExpirationDateFromLicenseKey(license.LicenseKey);   
            }
            // The result stays true through the cached expiry day itself.
            return _staticExpirationDate.CompareTo(DateTime.Now.Date) >= 0;
        }

    }
}
