/*
 * Resolves a school code into a SchoolCodeResult. A shorthand code is answered locally; any other
 * code is posted to the app gateway, and the reply is read into SchoolCodeResult. A failed request
 * of any kind yields a result with Exists false instead of an exception. Only a null or empty code
 * throws.
 */
using Caltalia.Core.Http;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Caltalia.NET.Helpers
{
    public class SchoolCodeHelper : ISchoolCodeHelper
    {
        private IHttpHelper _httpHelper;

        public SchoolCodeHelper(IHttpHelper httpHelper)
        {
            _httpHelper = httpHelper;
        }

        public async Task<SchoolCodeResult> FetchAsync(string schoolCode)
        {
            // An empty string also throws ArgumentNullException, not ArgumentException.
            if (string.IsNullOrEmpty(schoolCode))
            {
                throw new ArgumentNullException(nameof(schoolCode));
            }

            // Codes starting with ".." skip the network and point at a staging host, e.g. "..demo"
            // gives Address "demo.staging.schools.example" and Name "Demo"; such a school exists
            // and is enabled. ".." alone names no host and is looked up like any other code.
            if (schoolCode.StartsWith("..") && schoolCode.Length > 2)
            {
                // Address keeps the code's original case, while Name is recased: first letter
                // upper, the rest lower.
                return new SchoolCodeResult()
                {
                    Exists = true,
                    Enabled = true,
                    Address = schoolCode.Substring(2) + ".staging.schools.example",
                    Name = schoolCode.Substring(2, 1).ToUpper() + schoolCode.Substring(3).ToLower()
                };
            }

            try
            {
                return await _httpHelper.Fetch<SchoolCodeResult>(
                    HttpMethod.Post,
                    "https://appgateway.schools.example/appgateway/school/" + schoolCode);
            }
            catch (Exception)
            {
                // Any exception ends here; Enabled stays false and Name, Address and
                // InstallationId stay null.
                SchoolCodeResult code = new SchoolCodeResult();
                code.Exists = false;
                return code;
            }
        }
    }

    /// <summary>
    /// Maps the reply: exists and enabled are attributes on the response root, and the other values
    /// are child elements. InstallationId is never set on the local shorthand path.
    /// </summary>
    [XmlRoot("response")]
    public class SchoolCodeResult
    {
        [XmlAttribute("exists")]
        public bool Exists
        {
            get;
            set;
        }

        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get;
            set;
        }

        [XmlElement("name")]
        public string Name
        {
            get;
            set;
        }

        [XmlElement("address")]
        public string Address
        {
            get;
            set;
        }

        [XmlElement("installationId")]
        public string InstallationId
        {
            get;
            set;
        }
    }
}
