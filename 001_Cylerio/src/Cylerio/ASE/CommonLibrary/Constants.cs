using System;

namespace Cylerio.ASE.CommonLibrary
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Constants
    {
        /// <summary>
        /// The schema version this data layer creates; the last step of DatabaseManager's upgrade
        /// chain.
        /// </summary>
        public static readonly Version CurrentVersion = new Version("3.8.0.0");

        public const int DefaultDomainId = 0;
        public const string DefaultDomainName = "Default";
        public const string DefaultNewsletterTemplatePath = @"Templates\Newsletter.html";
        public const string DefaultEmailTemplatePath = @"Templates\Email.html";
    }
}
