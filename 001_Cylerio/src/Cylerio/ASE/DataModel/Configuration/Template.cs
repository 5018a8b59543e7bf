using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.Configuration
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum TemplateType
    {
        Alert,
        Newsletter,
        Email
    }

    /// <summary>
    /// A message template file for one country and language.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Template
    {
        /// <summary>
        /// Country and language codes are stored exactly as given, with no check and no change of
        /// case; Identifier is kept apart from Id.
        /// </summary>
        public Template(int id, int identifier, string path, TemplateType kind, string countryCode, string languageCode, List<int> aseServerIdList)
        {
            Id = id;
            Identifier = identifier;
            Path = path;
            Kind = kind;
            CountryCode = countryCode;
            LanguageCode = languageCode;
        }

        public int Id { get; set; }
        public int Identifier { get; set; }
        public string Path { get; set; }
        public TemplateType Kind { get; set; }
        public string CountryCode { get; set; }
        public string LanguageCode { get; set; }
    }
}
