namespace Cylerio.ASE.DataModel.DataObject
{
    /// <summary>
    /// Template and subject prefix of one kind of e-mail (alert, newsletter or mail).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EmailSettings
    {
        public string Template { get; set; }
        public string SubjectPrefix { get; set; }
    }

    /// <summary>
    /// The e-mail settings of a domain for one country and language.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DomainEmailSettings : IdObject
    {
        public DomainEmailSettings(int id, string name, string countryCode, string languageCode, EmailSettings alertEmailSettings, EmailSettings newsletterEmailSettings, EmailSettings mailEmailSettings)
            : base(id)
        {
            Name = name;
            CountryCode = countryCode;
            LanguageCode = languageCode;
            AlertEmailSettings = alertEmailSettings;
            NewsletterEmailSettings = newsletterEmailSettings;
            MailEmailSettings = mailEmailSettings;
        }

        public string Name { get; set; }
        public string CountryCode { get; set; }
        public string LanguageCode { get; set; }
        public EmailSettings AlertEmailSettings { get; set; }
        public EmailSettings NewsletterEmailSettings { get; set; }
        public EmailSettings MailEmailSettings { get; set; }
    }
}
