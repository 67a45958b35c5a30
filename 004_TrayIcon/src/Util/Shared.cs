/*
 * Static helpers shared across the app. They forward notifications to OSNotification, name the
 * platform, test for blank strings, and convert dates between string layouts and DateTime. They
 * also keep key/value settings in a JSON file under the user's application data folder, encrypt
 * strings with AES, and send JSON requests with RestSharp and read the reply as a given type. The
 * settings calls read the whole file on each call and SecureSave rewrites it, so nothing is cached
 * in memory.
 */
using Microsoft.Win32;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace TrayIcon.Util
{
    public class Shared
    {
        public static void SendNotification(string title, string body)
        {
            OSNotification.Send(title, body);
        }

        /// <summary>
        /// Windows reports windows-x64 whatever the process architecture. Linux and any other
        /// platform report "unknown".
        /// </summary>
        public static string GetPlatform()
        {
            if (OperatingSystem.IsWindows()) return "windows-x64";
            if (OperatingSystem.IsMacOS())
            {
                return RuntimeInformation.ProcessArchitecture switch
                {
                    Architecture.Arm64 => "macos-arm64",
                    Architecture.X64   => "macos-x64",
                    _                  => "macos-unknown"
                };
            }
            return "unknown";
        }

        /// <summary>
        /// True for null, for "", and for text that is only whitespace once trimmed.
        /// </summary>
        public static bool IsNullOrEmptyString(string pField)
        {
            bool rIsNullOrEmptyString = false;
            if (pField == null) rIsNullOrEmptyString = true;

            else
            {
                if (pField.Trim() == "") rIsNullOrEmptyString = true;
            }

            return rIsNullOrEmptyString;
        }

        public static string FU_Now(string pFormat = "yyyyMMdd")
        {
            // Uses local time and the current culture's formatting for pFormat.
            return DateTime.Now.ToString(pFormat);
        }

        /// <summary>
        /// Formatar data
        /// </summary>
        /// <param name="pType">[1] DD/MM/AAAA [2] AAAAMMDD</param>
        public static string FU_Data(string pDate, int pType)
        {
            // Null or "" returns "" at once. The pType value picks one slicing layout, and any
            // value outside 1 to 6 also returns "". Characters are not checked, only positions.
            string rDate = "";
            if (pDate == null) return rDate;
            if (pDate == "") return rDate;
            try
            {
                // Reads YYYYMMDD, so "ABCDEFGH" becomes "GH/EF/ABCD".
                if (pType == 1) rDate = pDate.Substring(6, 2) + "/" + pDate.Substring(4,  2) + "/" + pDate.Substring(0, 4);
                // Reads DD/MM/YYYY, so "AB/CD/EFGH" becomes "EFGHCDAB".
                if (pType == 2) rDate = pDate.Substring(6, 4)        + pDate.Substring(3,  2) + pDate.Substring(0, 2);
                // Swaps the first two fields, so "AB/CD/EFGH" becomes "CD/AB/EFGH".
                if (pType == 3) rDate = pDate.Substring(3, 2) + "/"  + pDate.Substring(0,  2) + "/" + pDate.Substring(6, 4);

                // Reads DD/MM/YYYY, so "AB/CD/EFGH" becomes "EFGH-CD-AB".
                if (pType == 4) rDate = pDate.Substring(6, 4) + "-" + pDate.Substring(3,  2) + "-" + pDate.Substring(0, 2);

                // Reads YYYY-MM-DD, so "ABCD-EF-GH" becomes "GH/EF/ABCD".
                if (pType == 5) rDate = pDate.Substring(8, 2) + "/" + pDate.Substring(5,  2) + "/" + pDate.Substring(0, 4);

                if (pType == 6) rDate = pDate.Replace("-", "");
            }
            catch (Exception) { }
            // Input too short for the chosen slices throws from Substring. That exception is
            // swallowed above, so the result stays "".
            return rDate;
        }

        public static string DateFormatted(string pYYYYMMDD)
        {
            // Throws on null or on anything that is not a valid yyyyMMdd date. Invariant culture
            // on both sides keeps "/" as a literal slash.
            return DateTime.ParseExact(pYYYYMMDD, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// Converter DateTime em AAAAMMDD
        /// </summary>
        public static string DateTime2yyyyMMdd(DateTime? pDate)
        {
            if (pDate == null)
                return string.Empty;

            // This formatting and the two below use the current culture. In "dd/MM/yyyy" the "/"
            // stands for that culture's date separator.
            return pDate.Value.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Converter DateTime em AAAA-MM-DD
        /// </summary>
        public static string DateTime2yyyyMMddDash(DateTime? pDate)
        {
            if (pDate == null)
                return string.Empty;

            return pDate.Value.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Converter DateTime em DD/MM/AAAA
        /// </summary>
        public static string DateTime2ddMMyyyy(DateTime? pDate)
        {
            if (pDate == null)
                return string.Empty;

            return pDate.Value.ToString("dd/MM/yyyy");
        }

        public static string DateTime2ddMMyyyyHHmm(DateTime? pDate)
        {
            // A null date yields " - ", because the separator is always added.
            var data = pDate != null ? pDate.Value.ToString("dd/MM/yyyy") : string.Empty;
            var time = pDate != null ? pDate.Value.ToString("HH:mm") : string.Empty;

            return $"{data} - {time}";
        }

        /// <summary>
        /// Converter AAAAMMDD em DATE
        /// </summary>
        public static DateTime yyyyMMdd2DateTime(string pDate)
        {
            // Blank input returns the current local time instead of failing.
            DateTime rDate = DateTime.Now;

            if (IsNullOrEmptyString(pDate))
                return rDate;

            // Non-digit or too-short input throws here. Characters after the eighth are ignored,
            // and the time is always midnight.
            int y = int.Parse(pDate.Substring(0, 4));
            int m = int.Parse(pDate.Substring(4, 2));
            int d = int.Parse(pDate.Substring(6, 2));
            int hh = 0;
            int mm = 0;

            rDate = new DateTime(y, m, d, hh, mm, 0);

            return rDate;
        }


        /// <summary>
        /// Path of a file in this user's data folder for the app, the folder created when missing.
        /// </summary>
        public static string UserDataPath(string fileName)
        {
            // The folder is "TrayIcon" under the roaming application data folder. CreateDirectory
            // does nothing when the folder already exists.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "TrayIcon");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }

        /// <summary>
        /// Keeps the value under the key in this user's settings file; callers pass values that are
        /// already encrypted where they are secret.
        /// </summary>
        public static void SecureSave(string key, string? value)
        {
            // Read, modify, then write the whole file. An existing key is overwritten, a null
            // value is stored as JSON null, and a file holding JSON null starts from an empty
            // dictionary.
            var path = UserDataPath("settings.json");
            var values = File.Exists(path)
                ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string?>>(File.ReadAllText(path)) ?? new()
                : new Dictionary<string, string?>();
            values[key] = value;
            File.WriteAllText(path, Newtonsoft.Json.JsonConvert.SerializeObject(values, Newtonsoft.Json.Formatting.Indented));
        }

        /// <summary>
        /// Null when nothing was saved under the key.
        /// </summary>
        public static string? SecureLoad(string key)
        {
            // Null comes back for a missing file, a missing key, or a stored null. Malformed JSON
            // throws from DeserializeObject.
            var path = UserDataPath("settings.json");
            if (!File.Exists(path)) return null;
            var values = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string?>>(File.ReadAllText(path));
            return values != null && values.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>
        /// AES with a key made from pKey by SHA-256 and a fresh IV, given as Base64 of IV and cipher.
        /// </summary>
        public static string? Encrypt(string pText, string pKey)
        {
            // Aes.Create supplies a random IV, and the 32-byte SHA-256 digest makes this AES-256.
            // The output is the 16-byte IV followed by the CBC ciphertext with PKCS7 padding. For
            // example, 5 bytes of text pad to one 16-byte block, giving 32 bytes and 44 Base64
            // characters.
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(pKey));
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(pText), aes.IV);
            return Convert.ToBase64String([.. aes.IV, .. cipher]);
        }

        /// <summary>
        /// "" for "", and null for text that Encrypt did not make with this key.
        /// </summary>
        public static string? Decrypt(string pText, string pKey)
        {
            // The first 16 bytes are taken as the IV and the rest as ciphertext. Bad Base64 gives
            // a FormatException, data shorter than 16 bytes gives an ArgumentOutOfRangeException
            // (an ArgumentException), and bad padding gives a CryptographicException. Each of
            // these returns null.
            if (pText == "") return "";
            try
            {
                var data = Convert.FromBase64String(pText);
                using var aes = Aes.Create();
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(pKey));
                return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
            }
            catch (Exception ex) when (ex is FormatException or CryptographicException or ArgumentException)
            {
                return null;
            }
        }

        public static string GetVersion()
        {
            // Returns "" when the assembly carries no version.
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "";
        }

        /// <summary>
        /// A blank pAPIURL falls back to Constants.APIURL. A new client with a 120-second timeout
        /// is built per call. The dictionary is sent as the JSON body, or "" when it is null, and
        /// the body is also written to the console. Any reply that is empty, looks like markup, or
        /// fails to deserialize comes back as default(T), which is null for reference types.
        /// </summary>
        public static async Task<T> Request<T>(string EndPoint, Method pMethod, Dictionary<string, object> pDic, string pAPIURL = "")
        {
            Constants mConstants = new Constants();
            string mURL = "";
            if (IsNullOrEmptyString(pAPIURL))
            {
                mURL = mConstants.APIURL;
            }
            else
            {
                mURL = pAPIURL;
            }

            RestClientOptions mClientOptions = new RestClientOptions(mURL)
            {
                Timeout = TimeSpan.FromSeconds(120)
            };
            RestClient mClient = new RestClient(mClientOptions);
            RestRequest mRequest = new RestRequest(EndPoint, pMethod);
            mRequest.AddHeader("Content-Type", "application/json");

            // The test looks at pAPIURL, not the resolved mURL. A call relying on the default URL
            // therefore always gets Constants.Authorization, and only an explicit URL containing
            // that text gets the alternate header.
            if ((pAPIURL ?? "").Contains("sophiaoffice"))
            {
                mRequest.AddHeader("Authorization", Constants.AuthorizationSydeza);
            }
            else
            {
                mRequest.AddHeader("Authorization", Constants.Authorization);
            }


            string pJSON = "";
            if (pDic != null) pJSON = Newtonsoft.Json.JsonConvert.SerializeObject(pDic);
            Console.WriteLine("===================================================");
            Console.WriteLine(pJSON);
            Console.WriteLine("===================================================");
            mRequest.AddStringBody(pJSON, DataFormat.Json);


            var mResponse = await mClient.ExecuteAsync(mRequest);
            // A null Content is treated as "", so it takes the non-JSON branch below.
            string mRawContent = mResponse.Content ?? "";

            // Guard against non-JSON responses (empty body, HTML error pages, etc.)
            try
            {
                if (string.IsNullOrWhiteSpace(mRawContent) || mRawContent.TrimStart().StartsWith("<"))
                {
                    // Math.Min keeps the logged slice within a body shorter than 300 characters.
                    Console.WriteLine($"[API] Non-JSON response from {EndPoint}: {mRawContent[..Math.Min(300, mRawContent.Length)]}");
                    return default(T);
                }

                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(mRawContent);
                
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[API] Error deserializing response from {EndPoint}: {ex.Message}");
                Console.WriteLine($"[API] Response was: {mRawContent[..Math.Min(300, mRawContent.Length)]}");
                return default(T);
            }

        }

    }
}
