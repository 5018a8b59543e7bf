/*
 * Holds license and installation details as plain settable properties, each backed by its own
 * field with no checks or conversion.
 */
namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CompanyInfo
    {
        #region Properties

        public string Companyname
        {
            get { return companyname; }
            set { companyname = value; }
        }

        public string Licensecode
        {
            get { return licensecode; }
            set { licensecode = value; }
        }

        public string Application
        {
            get { return application; }
            set { application = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public string Servername
        {
            get { return servername; }
            set { servername = value; }
        }

        public int Numberofjobs
        {
            get { return numberofjobs; }
            set { numberofjobs = value; }
        }

        /// <summary>
        /// The expiration date is kept as a string and is neither parsed nor validated here.
        /// </summary>
        public string Expirationdate
        {
            get { return expirationdate; }
            set { expirationdate = value; }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Application starts as mediaserver; every other field starts as null, or 0 for the job
        /// count.
        /// </summary>
        private string application = "mediaserver";
        private string companyname;
        private string licensecode;
        private string expirationdate;
        private string version;
        private string servername;
        private int numberofjobs;

        #endregion
    }
}
