/*
 * Holds per-session values that other code assigns (user, node, file, GUID and similar) alongside
 * lazily read appSettings entries, all as static members shared across the process. Each settings
 * getter checks its private backing field, reads ConfigurationManager.AppSettings once on first
 * use and caches the result. Two access-key values are stored encrypted in the config and are
 * decrypted with Sm2Crypto when first read. UploadSuCaiKu reads the user id, unit id, Word file
 * name and several URLs from here when it builds its signed requests.
 */
using System.Configuration;
using LitJson;
using WpfWord.SM2;

namespace WpfWord
{
    class LoginInfo
    {

        /// <summary>
        /// These session properties have no defaults or checks, so each holds null until some other
        /// code assigns it; every reader sees the same value because they are static.
        /// </summary>
        public static string userId { get; set; }
        public static string realName { get; set; }
        public static string nodeCode { get; set; }
        public static string fileToUpload { get; set; }
        public static string GUID { get; set; }
        public static string ymd { get; set; }
        /// <summary>
        /// grade and padLogin hold parsed LitJson data; padLogin is a plain public field, not a
        /// property, so it can be assigned directly.
        /// </summary>
        public static JsonData grade { get; set; }
        public static JsonData padLogin;
        public static string unitId { get; set; }
        public static string wordFileName { get; set; }

        /// <summary>
        /// Public static int that starts at 0; any code can read or overwrite it without going
        /// through a setter.
        /// </summary>
        public static int success = 0;

        /// <summary>
        /// Every settings getter below uses one caching rule: "" in the backing field means not yet
        /// read. If the key is missing, AppSettings returns null, which is stored, and because null
        /// != "" later calls return null without rereading. If the configured value is itself
        /// empty, the config is reread on every access.
        /// </summary>
        public static string URL_padLogin
        {
            get {
                if (_padLogin != "")
                    return _padLogin;
                _padLogin = ConfigurationManager.AppSettings["padLogin"];
                return _padLogin;
            }
        }

        /// <summary>
        /// Must start as "" for the first-read check in URL_padLogin to reach the config; any other
        /// initial value would be returned as the URL.
        /// </summary>
        private static string _padLogin = ""; //看看是否已经读出来了  

        public static string URL_courseList
        {
            get
            {
                if (courseList != "")
                    return courseList;
                courseList = ConfigurationManager.AppSettings["courseList"];
                return courseList;
            }
        }

        private static string courseList = "";//看看是否已经读出来了  


        public static string URL_courseCatalog
        {
            get
            {
                if (courseCatalog != "")
                    return courseCatalog;
                courseCatalog = ConfigurationManager.AppSettings["courseCatalog"];
                return courseCatalog;
            }
        }

        private static string courseCatalog = "";//看看是否已经读出来了  

        public static string URL_xmlAccess
        {
            get {
                if (xmlAccess != "")
                    return xmlAccess;
                xmlAccess = ConfigurationManager.AppSettings["xmlAccess"];
                return xmlAccess;
            }
        }

        private static string xmlAccess = "";//看看是否已经读出来了  


        public static string URL_xmlAccessForMaterial
        {
            get {
                if (xmlAccessForMaterial != "")
                    return xmlAccessForMaterial;
                xmlAccessForMaterial = ConfigurationManager.AppSettings["xmlAccessForMaterial"];
                return xmlAccessForMaterial;
            }
        }
        private static string xmlAccessForMaterial = "";//看看是否已经读出来了  

        /// <summary>
        /// Same caching pattern as the URL getters, though this property's name does not carry the
        /// URL_ prefix.
        /// </summary>
        public static string wordDownload
        {
            get
            {
                if (wordDownloadUrl != "")
                    return wordDownloadUrl;
                wordDownloadUrl = ConfigurationManager.AppSettings["wordDownload"];
                return wordDownloadUrl;
            }
        }
        private static string wordDownloadUrl = "";//看看是否已经读出来了  


        /// <summary>
        /// Read as plain text, unlike the two access-key getters that follow.
        /// </summary>
        public static string Aliyunregionid
        {
            get
            {
                if (aliyunregionid != "")
                    return aliyunregionid;
                aliyunregionid = ConfigurationManager.AppSettings["aliyunregionid"];
                return aliyunregionid;
            }
        }
        private static string aliyunregionid = "";

        public static string Aliyunaccesskeyid
        {
            get
            {
                if (aliyunaccesskeyid != "")
                    return aliyunaccesskeyid;
                // The config holds this value as SM2 ciphertext in C1C2C3 order; it is decrypted
                // with the embedded key, and only the plaintext is cached. An exception from
                // Decrypt is not caught here, so it reaches the caller and the next access tries
                // again.
                string str = ConfigurationManager.AppSettings["aliyunaccesskeyid"];
                string strKey = "<SM2_PRIVATE_KEY>";
                aliyunaccesskeyid = new Sm2Crypto(Sm2Crypto.Mode.C1C2C3).Decrypt(str, strKey);
                return aliyunaccesskeyid;

            }
        }
        private static string aliyunaccesskeyid = "";

        public static string Aliyunaccesskeysecre
        {
            get {
                if (aliyunaccesskeysecre != "")
                    return aliyunaccesskeysecre;
                // Decrypted the same way as Aliyunaccesskeyid, with the same key and mode, so both
                // config entries must be encrypted for that one key pair.
                string str = ConfigurationManager.AppSettings["aliyunaccesskeysecre"];
                string strKey = "<SM2_PRIVATE_KEY>";
                aliyunaccesskeysecre = new Sm2Crypto(Sm2Crypto.Mode.C1C2C3).Decrypt(str, strKey);
                return aliyunaccesskeysecre;
            }
        }
        private static string aliyunaccesskeysecre = "";

        public static string URL_xmlAccessForExerciseAndMaterial
        {
            get {
                if (xmlAccessForExerciseAndMaterial != "")
                    return xmlAccessForExerciseAndMaterial;
                xmlAccessForExerciseAndMaterial = ConfigurationManager.AppSettings["xmlAccessForExerciseAndMaterial"];
                return xmlAccessForExerciseAndMaterial;
            }
        }
        private static string xmlAccessForExerciseAndMaterial = "";

        /// <summary>
        /// Separate key from URL_xmlAccessForExerciseAndMaterial; there is no fallback between the
        /// two if one is missing.
        /// </summary>
        public static string URL_xmlAccessForExerciseAndMaterialForYK
        {
            get {
                if (xmlAccessForExerciseAndMaterialForYK != "")
                    return xmlAccessForExerciseAndMaterialForYK;
                xmlAccessForExerciseAndMaterialForYK = ConfigurationManager.AppSettings["xmlAccessForExerciseAndMaterialForYK"];
                return xmlAccessForExerciseAndMaterialForYK;
            }
        }
        private static string xmlAccessForExerciseAndMaterialForYK = "";

        public static string URL_questionTypeAlias
        {
            get
            {
                if (questionTypeAlias != "")
                    return questionTypeAlias;
                questionTypeAlias = ConfigurationManager.AppSettings["questionTypeAlias"];
                return questionTypeAlias;
            }
        }
        private static string questionTypeAlias = "";

        //素材库目录 
        public static string URL_materialCatalog
        {
            get
            {
                if (materialCatalog != "")
                    return materialCatalog;
                materialCatalog = ConfigurationManager.AppSettings["materialCatalog"];
                return materialCatalog;
            }
        }

        private static string materialCatalog = "";

        /// <summary>
        /// Returned as the raw config string; nothing here parses or compares versions.
        /// </summary>
        public static string PrivacyVersions
        {
            get
            {
                if (privacyVersions != "")
                    return privacyVersions;
                privacyVersions = ConfigurationManager.AppSettings["privacyVersions"];
                return privacyVersions;
            }
        }

        private static string privacyVersions = "";

        public static string UserVersions
        {
            get {
                if (userVersions != "")
                    return userVersions;
                userVersions= ConfigurationManager.AppSettings["userVersions"];
                return userVersions;
            }
        }

        private static string userVersions = "";

        public static string AgreementServer
        {
            get
            {
                if (agreementServer != "")
                    return agreementServer;
                agreementServer = ConfigurationManager.AppSettings["agreementServer"];
                return agreementServer;
            }
        }

        private static string agreementServer = "";

        /// <summary>
        /// Follows the same pattern as the settings getters above it, so it needs no call order
        /// beyond the config file being present.
        /// </summary>
        public static string UpdateServer
        {
            get {
                if (updateServer != "")
                    return updateServer;
                updateServer = ConfigurationManager.AppSettings["updateServer"];
                return updateServer;
            }
        }

        private static string updateServer = "";


    }



}
