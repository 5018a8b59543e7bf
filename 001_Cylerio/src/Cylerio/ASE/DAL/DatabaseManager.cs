/*
 * Manages one database for the program: it builds a set of table adapters, gives each the
 * connection string and retry count, and drives table creation, deletion, version upgrades and a
 * few transactional updates that span several tables. Callers set DatabaseType, ConnectionString
 * and MaxNumOfTries, then call Initialize, which must run before any method that walks the adapter
 * list or uses an adapter field. TestDbConnection, ValidateDatabase and CreateDb move the shared
 * DbStatus between NotConnected, Busy and Ready and announce each change through DbStatusChanged.
 * Several adapter properties return null unless the status is Ready. Every connection this class
 * opens itself comes from CreateNewConnection, which retries opening only on MySQL error number
 * 1040.
 */
using System;
using System.Collections.Generic;

using System.Threading;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

using System.Data;
using System.Data.Common;
using Cylerio.ASE.DAL.TableAdapters;
using Cylerio.ASE.DataModel.DataObject;



namespace Cylerio.ASE.DAL
{
    /// <summary>
    /// Each instance owns its adapters and one status value, and every caller that shares the
    /// instance sees the same status.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DatabaseManager
    {
        #region data tables
        /// <summary>
        /// Every adapter field is null until Initialize constructs it for the current database type
        /// and registers it in _dataTableAdapters.
        /// </summary>
        private EmailsTableAdapter _emailsTableAdapter;
        private GroupsTableAdapter _groupsTableAdapter;
        private SitesGroupsTableAdapter _sitesGroupsTableAdapter;
        private SitesTableAdapter _sitesTableAdapter;
        private SmsTableAdapter _smsTableAdapter;
        private SmtpServerTableAdapter _smtpServerTableAdapter;
        private SmtpServers_SitesTableAdapter _smtpServersSitesTableAdapter;
        private AlertsTableAdapter _alertsTableAdapter;
        private EventsTableAdapter _eventsTableAdapter;
        private SmsAccountsTableAdapter _smsAccountsTableAdapter;
        private SmsLoggingTableAdapter _smsLoggingTableAdapter;
        private EmailConfirmationsTableAdapter _emailConfirmationsTableAdapter;
        private SmsConfirmationsTableAdapter _smsConfirmationsTableAdapter;
        private AseConfigurationTableAdapter _aseConfigurationTableAdapter;
        private ASETaskTableAdapter _aseTaskTableAdapter;
        private ActiveOutputTableAdapter _activeOutputTableAdapter;
        private DomainsTableAdapter _domainsTableAdapter;
        private AseServersTableAdapter _aseServersTableAdapter;
        private TemplatesTableAdapter _templatesTableAdapter;
        private MsServersTableAdapter _msServersTableAdapter;
        private BackupAseServersTableAdapter _backupAseServersTableAdapter;
        private AseServersTemplatesTableAdapter _aseServersTemplatesTableAdapter;
        private AseServersMsServersTableAdapter _aseServersMsServersTableAdapter;
        private SmartphoneAppsTableAdapter _smartphoneAppsTableAdapter;
        private SmartphoneTableAdapter _smartphoneTableAdapter;
        private SmartphonesGroupsTableAdapter _smartphonesGroupsTableAdapter;
        private SmartphoneLocationHistoryDataTableAdapter _smartphoneLocationHistoryDataTableAdapter;
        private SocialMediaAppsTableAdapter _socialMediaAppsTableAdapter;
        private SocialMediaAccountsTableAdapter _socialMediaAccountsTableAdapter;
        private SocialMediaAccountsGroupsTableAdapter _socialMediaAccountsGroupsTableAdapter;
        private GisInformationTableAdapter _gisInformationTableAdapter;
        private DomainEmailSettingsTableAdapter _domainEmailSettingsTableAdapter;
        private EmailSettings_DomainsTableAdapter _emailSettingsDomainsTableAdapter;
        private Alerts_GisInformationTableAdapter _alerts_GisInformationTableAdapter;
        /// <summary>
        /// Holds the adapters in the order Initialize adds them. CreateTables, DeleteAllTables and
        /// PrintTables visit them in exactly this order, so changing the order of the Add calls
        /// changes the order in which tables are created, dropped and printed.
        /// </summary>
        private readonly List<IDataTableAdapter> _dataTableAdapters;
        #endregion

        #region public fields
        /// <summary>
        /// Starts as NotConnected. Only TestDbConnection, ValidateDatabase and CreateDb change it,
        /// and the gated adapter getters and CreateDb's early return read it.
        /// </summary>
        private DbStatus _dbStatus;

        /// <summary>
        /// Holds the message of the last caught exception. The status methods and Initialize reset
        /// it to null before they do their work.
        /// </summary>
        private string _errorInfo;

        private DatabaseType _databaseType;
        private string _connectionString;

        /// <summary>
        /// Read by CreateNewConnection on every open, and copied into each adapter once per
        /// Initialize. If it is never set it stays at zero, and CreateNewConnection then rethrows
        /// on the first 1040 error because a count of 1 already reaches the limit.
        /// </summary>
        private int _maxNumOfTries;
        #endregion

        #region public properties
        /// <summary>
        /// Write-only. Initialize passes this type to every adapter constructor, and
        /// CreateNewConnection reads it for each new connection, so set it before Initialize to
        /// keep both in step.
        /// </summary>
        public DatabaseType DatabaseType
        {
            set
            {
                _databaseType = value;
            }
        }
        /// <summary>
        /// Write-only. CreateNewConnection reads the field fresh on each call, but adapters receive
        /// a copy only inside Initialize, so a value set afterwards does not reach them until
        /// Initialize runs again.
        /// </summary>
        public string ConnectionString
        {
            set
            {
                _connectionString = value;
            }
        }

        /// <summary>
        /// Write-only, and copied into adapters only during Initialize, like ConnectionString.
        /// </summary>
        public int MaxNumOfTries
        {
            set
            {
                _maxNumOfTries = value;
            }
        }

        public DbStatus DbStatus
        {
            get
            {
                return _dbStatus;
            }
        }

        public string ErrorInfo
        {
            get
            {
                return _errorInfo;
            }
        }
        /// <summary>
        /// The ungated getters return the field as it is, which is null before Initialize succeeds.
        /// </summary>
        public AseConfigurationTableAdapter AseConfigurationTableAdapter
        {
            get
            {
                return _aseConfigurationTableAdapter;
            }
        }

        public SmsTableAdapter SmsTableAdapter
        {
            get
            {
                return _smsTableAdapter;
            }
        }

        public EmailsTableAdapter EmailsTableAdapter
        {
            get
            {
                return _emailsTableAdapter;
            }
        }

        public AlertsTableAdapter AlertsTableAdapter
        {
            get
            {
                return _alertsTableAdapter;
            }
        }
        public EventsTableAdapter EventsTableAdapter
        {
            get
            {
                return _eventsTableAdapter;
            }
        }
        public GroupsTableAdapter GroupsTableAdapter
        {
            get
            {
                return _groupsTableAdapter;
            }
        }
        public SitesTableAdapter SitesTableAdapter
        {
            get
            {
                return _sitesTableAdapter;
            }
        }
        public SitesGroupsTableAdapter SitesGroupsTableAdapter
        {
            get
            {
                return _sitesGroupsTableAdapter;
            }
        }
        public SmtpServerTableAdapter SmtpServerTableAdapter
        {
            get
            {
                return _smtpServerTableAdapter;
            }
        }
        public SmtpServers_SitesTableAdapter SmtpServersSitesTableAdapter
        {
            get
            {
                return _smtpServersSitesTableAdapter;
            }
        }
        public SmsAccountsTableAdapter SmsAccountsTableAdapter
        {
            get
            {
                return _smsAccountsTableAdapter;
            }
        }
        public SmsLoggingTableAdapter SmsLoggingTableAdapter
        {
            get
            {
                return _smsLoggingTableAdapter;
            }
        }
        public EmailConfirmationsTableAdapter EmailConfirmationsTableAdapter
        {
            get
            {
                return _emailConfirmationsTableAdapter;
            }
        }
        public SmsConfirmationsTableAdapter SmsConfirmationsTableAdapter
        {
            get
            {
                return _smsConfirmationsTableAdapter;
            }
        }
        /// <summary>
        /// Unlike most getters, this returns null unless the status is Ready, even after a
        /// successful Initialize. ChangeFromInitiateToRunning reaches the task adapter through this
        /// property.
        /// </summary>
        public ASETaskTableAdapter AseTaskTableAdapter
        {
            get { return _dbStatus == DbStatus.Ready ? _aseTaskTableAdapter : null; }
        }

        public ActiveOutputTableAdapter ActiveOutputTableAdapter
        {
            get
            {
                return _activeOutputTableAdapter;
            }
        }
        public DomainsTableAdapter DomainsTableAdapter
        {
            get
            {
                return _domainsTableAdapter;
            }
        }
        public AseServersTableAdapter AseServersTableAdapter
        {
            get
            {
                return _aseServersTableAdapter;
            }
        }
        public TemplatesTableAdapter TemplatesTableAdapter
        {
            get
            {
                return _templatesTableAdapter;
            }
        }
        public AseServersTemplatesTableAdapter AseServersTemplatesTableAdapter
        {
            get
            {
                return _aseServersTemplatesTableAdapter;
            }
        }
        public BackupAseServersTableAdapter BackupAseServersTableAdapter
        {
            get
            {
                return _backupAseServersTableAdapter;
            }
        }
        public MsServersTableAdapter MsServersTableAdapter
        {
            get
            {
                return _msServersTableAdapter;
            }
        }
        public AseServersMsServersTableAdapter AseServersMsServersTableAdapter
        {
            get
            {
                return _aseServersMsServersTableAdapter;
            }
        }
        public SmartphoneAppsTableAdapter SmartphoneAppsTableAdapter
        {
            get
            {
                return _smartphoneAppsTableAdapter;
            }
        }
        public SmartphoneTableAdapter SmartphoneTableAdapter
        {
            get
            {
                return _smartphoneTableAdapter;
            }
        }
        public SmartphonesGroupsTableAdapter SmartphonesGroupsTableAdapter
        {
            get
            {
                return _smartphonesGroupsTableAdapter;
            }
        }
        public SmartphoneLocationHistoryDataTableAdapter SmartphoneLocationHistoryDataTableAdapter
        {
            get
            {
                return _smartphoneLocationHistoryDataTableAdapter;
            }
        }
        /// <summary>
        /// The social media, GIS, email-settings and alert GIS getters below are gated on Ready in
        /// the same way.
        /// </summary>
        public SocialMediaAppsTableAdapter SocialMediaAppsTableAdapter
        {
            get { return _dbStatus == DbStatus.Ready ? _socialMediaAppsTableAdapter : null; }
        }
        public SocialMediaAccountsTableAdapter SocialMediaAccountsTableAdapter
        {
            get { return _dbStatus == DbStatus.Ready ? _socialMediaAccountsTableAdapter : null; }
        }
        public SocialMediaAccountsGroupsTableAdapter SocialMediaAccountsGroupsTableAdapter
        {
            get { return _dbStatus == DbStatus.Ready ? _socialMediaAccountsGroupsTableAdapter : null; }
        }
        public GisInformationTableAdapter GisInformationTableAdapter
        {
            get { return _dbStatus == DbStatus.Ready ? _gisInformationTableAdapter : null; }
        }

        public EmailSettings_DomainsTableAdapter EmailSettingsDomainsTableAdapter
        {
            get { return _dbStatus == DbStatus.Ready ? _emailSettingsDomainsTableAdapter : null; }
        }

        public DomainEmailSettingsTableAdapter DomainEmailSettingsTableAdapter
        {
            get
            {
                return _dbStatus == DbStatus.Ready ? _domainEmailSettingsTableAdapter : null;
            }
        }
        public Alerts_GisInformationTableAdapter Alerts_GisInformationTableAdapter
        {
            get { return _dbStatus == DbStatus.Ready ? _alerts_GisInformationTableAdapter : null; }
        }
        #endregion

        #region public members
        #region events
        /// <summary>
        /// Raised synchronously by OnDbStatusChanged on the caller's thread, carrying the new
        /// status and the current error text.
        /// </summary>
        public event EventHandler<DbStatusEventArgs> DbStatusChanged;
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves the connection string null and the type set to Access; set the properties before
        /// calling Initialize.
        /// </summary>
        public DatabaseManager()
            : this(null, DatabaseType.Access)
        {
        }
        /// <summary>
        /// Creates only the empty adapter list and the NotConnected status. No adapter exists until
        /// Initialize runs.
        /// </summary>
        public DatabaseManager(string connectionString, DatabaseType databaseType)
        {
            _connectionString = connectionString;
            _databaseType = databaseType;
            _dataTableAdapters = new List<IDataTableAdapter>();
            _dbStatus = DbStatus.NotConnected;
        }
        #endregion

        public void Dispose()
        {
       
        }

        /// <summary>
        /// Opens a connection through CreateNewConnection and disposes it at once, so nothing stays
        /// open. Success sets Ready and clears the error. Any exception, including one rethrown
        /// after the 1040 retries run out, sets NotConnected and stores its message.
        /// DbStatusChanged fires exactly once on either path.
        /// </summary>
        public bool TestDbConnection()
        {
            var result = false;
            try
            {
                using (CreateNewConnection())
                {
                    _dbStatus = DbStatus.Ready;
                    _errorInfo = null;
                    result = true;
                }
            }
            catch(Exception ex)
            {
                _dbStatus = DbStatus.NotConnected;
                _errorInfo = ex.Message;
            }
            // Raised after both the success and the failure path so listeners always receive the
            // outcome.
            OnDbStatusChanged(this, new DbStatusEventArgs(_dbStatus, _errorInfo));
            return result;
        }


        /// <summary>
        /// Announces Busy, creates tables through every adapter, optionally runs the version
        /// upgrade chain, then announces Ready. The return value reflects only UpgradeDatabase, so
        /// it is true when performUpgrade is false. The status becomes Ready even when the upgrade
        /// returns false. CreateTables is outside any try here, so an exception from it reaches the
        /// caller with the status still Busy.
        /// </summary>
        public bool ValidateDatabase(bool performUpgrade = true)
        {
            _dbStatus = DbStatus.Busy;
            _errorInfo = null;
            OnDbStatusChanged(this, new DbStatusEventArgs(_dbStatus, _errorInfo));
            var returnValue = true;
            // Runs before the upgrade, so the configuration table that UpgradeDatabase reads the
            // stored version from exists by then.
            CreateTables();

            if(performUpgrade)
            {
                returnValue = UpgradeDatabase();
            }
           
            
            // Set regardless of returnValue; callers must check the boolean to learn whether the
            // upgrade succeeded.
            _dbStatus = DbStatus.Ready;
            _errorInfo = null;
            OnDbStatusChanged(this, new DbStatusEventArgs(_dbStatus, _errorInfo));

            return returnValue;
        }

        /// <summary>
        /// Rebuilds the schema from scratch: it drops every adapter's table, recreates them all and
        /// stores the current version under GlobalSettings. That stored version is the value
        /// UpgradeDatabase compares against. The method does nothing when the status is already
        /// Ready, which includes the state after a successful TestDbConnection or ValidateDatabase.
        /// An exception from CreateTables or the insert propagates with the status left at Busy.
        /// </summary>
        public void CreateDb()
        {
            if (_dbStatus == DbStatus.Ready)
                return;
            _dbStatus = DbStatus.Busy;
            _errorInfo = null;
            OnDbStatusChanged(this, new DbStatusEventArgs(_dbStatus, _errorInfo));
            // DeleteAllTables only logs its failures, so creation still goes ahead after a failed
            // drop.
            DeleteAllTables();

            CreateTables();

            // register current version
            _aseConfigurationTableAdapter.InsertQuery(
                "Version",
                Constants.CurrentVersion.ToString(),
                "GlobalSettings");
            
            // _errorInfo is already null from the start of the method, so listeners receive Ready
            // with no error.
            _dbStatus = DbStatus.Ready;
            OnDbStatusChanged(this, new DbStatusEventArgs(_dbStatus, _errorInfo));
        }


        /// <summary>
        /// Rebuilds every adapter for the current database type and links the email-settings link
        /// adapter into the domains adapter. It then registers all adapters in the list and copies
        /// the retry count and connection string into each. It returns false with _errorInfo set
        /// when any step throws. It never changes DbStatus, so the gated properties still need a
        /// later TestDbConnection, ValidateDatabase or CreateDb.
        /// </summary>
        public bool Initialize()
        {
            _errorInfo = null;
            try
            {
                // Clearing the list first lets Initialize run again without old adapters lingering
                // in it; the explicit nulls cover the fields assigned in the block below.
                _dataTableAdapters.Clear();
                _aseConfigurationTableAdapter = null;
                _sitesGroupsTableAdapter = null;
                _groupsTableAdapter = null;
                _sitesTableAdapter = null;
                _domainsTableAdapter = null;
                _emailsTableAdapter = null;
                _smsTableAdapter = null;
                _smtpServerTableAdapter = null;
                _smtpServersSitesTableAdapter = null;
                _alertsTableAdapter = null;
                _eventsTableAdapter = null;
                _smsAccountsTableAdapter = null;
                _smsLoggingTableAdapter = null;
                _emailConfirmationsTableAdapter = null;
                _smsConfirmationsTableAdapter = null;
                _aseTaskTableAdapter = null;
                _activeOutputTableAdapter = null;
                _aseServersTableAdapter = null;
                _msServersTableAdapter = null;
                _templatesTableAdapter = null;
                _backupAseServersTableAdapter = null;
                _aseServersMsServersTableAdapter = null;
                _aseServersTemplatesTableAdapter = null;
                _smartphoneAppsTableAdapter = null;
                _smartphoneTableAdapter = null;
                _smartphonesGroupsTableAdapter = null;
                _smartphoneLocationHistoryDataTableAdapter = null;

                try
                {
                    _aseConfigurationTableAdapter = new AseConfigurationTableAdapter(_databaseType);
                    _sitesGroupsTableAdapter = new SitesGroupsTableAdapter(_databaseType);
                    _groupsTableAdapter = new GroupsTableAdapter(_databaseType);
                    _sitesTableAdapter = new SitesTableAdapter(_databaseType);
                    _emailsTableAdapter = new EmailsTableAdapter(_databaseType);
                    _smsTableAdapter = new SmsTableAdapter(_databaseType);
                    _smtpServerTableAdapter = new SmtpServerTableAdapter(_databaseType);
                    _smtpServersSitesTableAdapter = new SmtpServers_SitesTableAdapter(_databaseType);
                    _alertsTableAdapter = new AlertsTableAdapter(_databaseType);
                    _eventsTableAdapter = new EventsTableAdapter(_databaseType);
                    _smsAccountsTableAdapter = new SmsAccountsTableAdapter(_databaseType);
                    _smsLoggingTableAdapter = new SmsLoggingTableAdapter(_databaseType);
                    _emailConfirmationsTableAdapter = new EmailConfirmationsTableAdapter(_databaseType);
                    _smsConfirmationsTableAdapter = new SmsConfirmationsTableAdapter(_databaseType);
                    _aseTaskTableAdapter = new ASETaskTableAdapter(_databaseType);
                    _activeOutputTableAdapter = new ActiveOutputTableAdapter(_databaseType);
                    _domainsTableAdapter = new DomainsTableAdapter(_databaseType);
                    _aseServersTableAdapter = new AseServersTableAdapter(_databaseType);
                    _msServersTableAdapter = new MsServersTableAdapter(_databaseType);

                    _templatesTableAdapter = new TemplatesTableAdapter(_databaseType);
                    _backupAseServersTableAdapter = new BackupAseServersTableAdapter(_databaseType);
                    _aseServersMsServersTableAdapter = new AseServersMsServersTableAdapter(_databaseType);
                    _aseServersTemplatesTableAdapter = new AseServersTemplatesTableAdapter(_databaseType);
                    _smartphoneAppsTableAdapter = new SmartphoneAppsTableAdapter(_databaseType);
                    _smartphoneTableAdapter = new SmartphoneTableAdapter(_databaseType);
                    _smartphonesGroupsTableAdapter = new SmartphonesGroupsTableAdapter(_databaseType);
                    _smartphoneLocationHistoryDataTableAdapter = new SmartphoneLocationHistoryDataTableAdapter(_databaseType);
                    _socialMediaAppsTableAdapter = new SocialMediaAppsTableAdapter(_databaseType);
                    _socialMediaAccountsTableAdapter = new SocialMediaAccountsTableAdapter(_databaseType);
                    _socialMediaAccountsGroupsTableAdapter = new SocialMediaAccountsGroupsTableAdapter(_databaseType);
                    _gisInformationTableAdapter = new GisInformationTableAdapter(_databaseType);
                    _domainEmailSettingsTableAdapter = new DomainEmailSettingsTableAdapter(_databaseType);
                    _emailSettingsDomainsTableAdapter = new EmailSettings_DomainsTableAdapter(_databaseType);
                    _alerts_GisInformationTableAdapter = new Alerts_GisInformationTableAdapter(_databaseType);


                    // Must come after both adapters are constructed, because it hands the domains
                    // adapter the instance created just above.
                    _domainsTableAdapter.EmailSettingsDomainsTableAdapter = _emailSettingsDomainsTableAdapter;

                    _dataTableAdapters.Add(_aseConfigurationTableAdapter);
                    _dataTableAdapters.Add(_sitesGroupsTableAdapter);
                    _dataTableAdapters.Add(_groupsTableAdapter);
                    _dataTableAdapters.Add(_sitesTableAdapter);
                    _dataTableAdapters.Add(_emailsTableAdapter);
                    _dataTableAdapters.Add(_smsTableAdapter);
                    _dataTableAdapters.Add(_smtpServerTableAdapter);
                    _dataTableAdapters.Add(_smtpServersSitesTableAdapter);
                    _dataTableAdapters.Add(_alertsTableAdapter);
                    _dataTableAdapters.Add(_eventsTableAdapter);
                    _dataTableAdapters.Add(_smsAccountsTableAdapter);
                    _dataTableAdapters.Add(_smsLoggingTableAdapter);
                    _dataTableAdapters.Add(_emailConfirmationsTableAdapter);
                    _dataTableAdapters.Add(_smsConfirmationsTableAdapter);
                    _dataTableAdapters.Add(_aseTaskTableAdapter);
                    _dataTableAdapters.Add(_activeOutputTableAdapter);
                    _dataTableAdapters.Add(_domainsTableAdapter);
                    _dataTableAdapters.Add(_aseServersTableAdapter);
                    _dataTableAdapters.Add(_msServersTableAdapter);
                    _dataTableAdapters.Add(_templatesTableAdapter);
                    _dataTableAdapters.Add(_backupAseServersTableAdapter);
                    _dataTableAdapters.Add(_aseServersMsServersTableAdapter);
                    _dataTableAdapters.Add(_aseServersTemplatesTableAdapter);
                    _dataTableAdapters.Add(_smartphoneAppsTableAdapter);
                    _dataTableAdapters.Add(_smartphoneTableAdapter);
                    _dataTableAdapters.Add(_smartphonesGroupsTableAdapter);
                    _dataTableAdapters.Add(_smartphoneLocationHistoryDataTableAdapter);
                    _dataTableAdapters.Add(_socialMediaAppsTableAdapter);
                    _dataTableAdapters.Add(_socialMediaAccountsTableAdapter);
                    _dataTableAdapters.Add(_socialMediaAccountsGroupsTableAdapter);
                    _dataTableAdapters.Add(_gisInformationTableAdapter);
                    _dataTableAdapters.Add(_emailSettingsDomainsTableAdapter);
                    _dataTableAdapters.Add(_domainEmailSettingsTableAdapter);
                    _dataTableAdapters.Add(_alerts_GisInformationTableAdapter);
                    // Copies the values current at this moment; later changes to MaxNumOfTries or
                    // ConnectionString reach the adapters only through another Initialize.
                    foreach (IDataTableAdapter dataTableAdapter in _dataTableAdapters)
                    {
                        dataTableAdapter.MaxNumberOfTries = _maxNumOfTries;
                        dataTableAdapter.ConnectionString = _connectionString;
                    }
                }
                catch (Exception ex)
                {
                    // On failure, fields assigned before the exception keep their new adapters,
                    // while the list holds only those added before it.
                    Logger.LogException(ex);
                    _errorInfo = ex.Message;
                    return false;
                }
            }
            catch(Exception ex)
            {
                Logger.LogException(ex);
                _errorInfo = ex.Message;
                return false;
            }
            return true;

        }

        /// <summary>
        /// Drops the fractional second while keeping Kind; for example, 10:20:30.750 becomes
        /// 10:20:30.000 on the same day. Any value whose year is 1900 or earlier, such as
        /// DateTime.MinValue, gives null.
        /// </summary>
        public static DateTime? DateTimeInSeconds(DateTime dateTime)
        {
            if (dateTime.Year > 1900)
                return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Kind);
            return null;
        }

        /// <summary>
        /// Writes a summary of an alert's delivery counts into its Global event within one
        /// transaction. It inserts the event when none exists and updates only the description
        /// otherwise. It returns the adapter's result on commit, or -1 after a rollback when
        /// anything inside the try throws, including when no alert matches the id. Exceptions from
        /// opening the connection or beginning the transaction are not caught here.
        /// </summary>
        public int UpdateEvent(string alertId)
        {
            // update event in db
            using (var connection = CreateNewConnection())
            {
                Logger.LogInformation("Begin Transaction");
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // The alert and event are read on the same connection and transaction as
                        // the write, so the lookup and the insert or update form one unit.
                        var alert = _alertsTableAdapter.GetAlertByMessageId(alertId, connection, transaction);
                        var eventDb = _eventsTableAdapter.GetEvent(alertId, "Global", connection, transaction);
                        Logger.LogInformation("Got event from db.");
                        var description = string.Format(@"Alert Finished: Emails: {0}  Sms: {1}  Iphone: {2}  Android: {3}  WindowsPhone: {4}  WindowsApp {5}  Social Media: {6}",
                                alert.CountOfEmails, alert.CountOfSms, alert.CountOfIphones, alert.CountOfAndroids, alert.CountOfWindowsPhones, alert.CountOfWindowsApps, alert.CountOfSocialMedia);
                        var result = -1;
                        if (eventDb == null)
                        {
                            Logger.LogInformation("Insert Event");
                            // A new event is built with id 0 and the description computed above;
                            // the adapter's insert result becomes the return value.
                            result = _eventsTableAdapter.Insert(new Event(0,alertId, "Global",description),connection, transaction);
                        }
                        else
                        {
                            Logger.LogInformation("Update Event");
                            eventDb.Description = description;
                            result = _eventsTableAdapter.UpdateDescription(eventDb,connection, transaction);
                        }
                            
                        Logger.LogInformation("Commit Transaction");
                        transaction.Commit();
                        return result;
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                        transaction.Rollback();
                    }
                }
            }
            // Reached only when the try block threw and the transaction was rolled back.
            return -1;
        }

        #endregion
        #region Private members
        /// <summary>
        /// Builds a connection for the current database type and connection string, and opens it
        /// unless open is false. Opening is retried only for a MySqlException with number 1040.
        /// Each such failure is logged, counted and followed by a 100 ms pause, and when the count
        /// reaches _maxNumOfTries the exception is rethrown. With _maxNumOfTries set to 3, there
        /// are at most three attempts and two pauses. Any other exception propagates at once. The
        /// caller owns the returned connection and must dispose it.
        /// </summary>
        public DbConnection CreateNewConnection(bool open = true)
        {
            var dbFactory = new DatabaseFactory(_databaseType);
            var retConn = dbFactory.CreateDbConnection();
            retConn.ConnectionString = _connectionString;
            if (open)
            {
                var retry = true;
                int count = 0;
                // try to connect
                while (retry)
                {
                    try
                    {
                        
                        retConn.Open();
                        retry = false;
                    }
                    catch (MySql.Data.MySqlClient.MySqlException ex)
                    {
                        // Only this error number loops; every other MySQL error is rethrown on the
                        // first attempt.
                        if (ex.Number == 1040)
                        {
                            Logger.LogError(ex.Message);
                            count++;
                            if (count >= _maxNumOfTries)
                            {
                                Logger.LogInformation("Stop retrying");
                                throw;
                               
                            }
                            // Fixed pause, so the total wait before giving up is about 100 ms
                            // times one less than _maxNumOfTries.
                            Thread.Sleep(100);
                        }
                        else
                            throw;
                    }
                }

            }
            return retConn;
        }

        /// <summary>
        /// Shares one open connection across every adapter's CreateTable call, in list order. An
        /// exception stops the loop, leaves later tables uncreated and propagates to the caller.
        /// With an empty list, as before Initialize, a connection is still opened but nothing is
        /// created.
        /// </summary>
        public void CreateTables()
        {
            using (var connection = CreateNewConnection())
            {
                foreach (var dataTableAdapter in _dataTableAdapters)
                {
                    dataTableAdapter.CreateTable(connection);
                }
            }

        }

        /// <summary>
        /// Drops every adapter's table on one connection. The first exception, including a failed
        /// open, ends the loop and is only logged, so CreateDb carries on.
        /// </summary>
        private void DeleteAllTables()
        {
            try
            {
                using (var connection = CreateNewConnection())
                {
                    foreach (var dataTableAdapter in _dataTableAdapters)
                    {
                        dataTableAdapter.DeleteTable(connection);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Calls each adapter's PrintToXml with the same file name in list order; no connection is
        /// opened here.
        /// </summary>
        public void PrintTables(string fileName)
        {
            foreach (var dataTableAdapter in _dataTableAdapters)
            {
                dataTableAdapter.PrintToXml(fileName);
            }
            
        }

        /// <summary>
        /// Stores an alert's totals and GIS information and updates its primary task within one
        /// transaction. On any failure it rolls back and logs, without rethrowing, and returns
        /// nothing either way. It reaches the task adapter through the AseTaskTableAdapter
        /// property, which is null unless the status is Ready. In that case the second call throws
        /// inside the try and the alert update is rolled back with it.
        /// </summary>
        public void ChangeFromInitiateToRunning(AlertMessageBase alert, ASETask primaryAseTask)
        {
            using (var connection = CreateNewConnection())
            {
                Logger.LogInformation("Begin Transaction");
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        AlertsTableAdapter.UpdateQueryTotalsAndGisInformation(alert, connection, transaction);

                        AseTaskTableAdapter.UpdateQuery(primaryAseTask, connection, transaction);
                        Logger.LogInformation("Commit Transaction");
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                        transaction.Rollback();
                    }
                }
            }
        }

        /// <summary>
        /// Invokes subscribers directly on the current thread; nothing happens when no handler is
        /// attached.
        /// </summary>
        private void OnDbStatusChanged(object sender, DbStatusEventArgs args)
        {
            if (DbStatusChanged != null)
                DbStatusChanged(sender, args);
        }
        #endregion

        /// <summary>
        /// Reads the stored version and steps the schema forward one release at a time, then writes
        /// the current version. Each branch upgrades some tables and sets version to the release it
        /// reached, so the next pass through the loop picks the following branch. It returns false
        /// after logging when anything outside the two inner try blocks throws; the loop stops at
        /// the failing step.
        /// </summary>
        private bool UpgradeDatabase()
        {
            // Check Version against current version
            try
            {
                string valString = "";
                bool versionExistsInDatabase = false;
                // Looks the version up under GlobalSettings first, and falls back to a plain
                // Version key only when that lookup gives no rows.
                System.Data.DataTable dt = _aseConfigurationTableAdapter.GetConfigSettings("GlobalSettings", new string[] { "Version" });
                if (dt == null || dt.Rows == null || dt.Rows.Count <= 0)
                {
                    dt = _aseConfigurationTableAdapter.GetASEConfiguration("Version");
                }
                
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    var dr = dt.Rows[0];
                    if(dr != null)
                    { 
                        // A database NULL arrives as DBNull rather than null, so it still counts
                        // as an existing version. Its ToString gives an empty string, which leaves
                        // version null below.
                        if (dr[AseConfigurationTableAdapter.ValueColumnName] != null)
                        {
                            valString = dr[AseConfigurationTableAdapter.ValueColumnName].ToString();
                            versionExistsInDatabase = true;
                        
                        }
                    }

                }


                bool versionIsOk = true;
                Version version = null;
                try
                {
                    // An empty or unparsable string leaves version null. The parse error is only
                    // logged, and the chain then starts from its first step.
                    if (!string.IsNullOrEmpty(valString))
                        version = new Version(valString);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }

           

                // Version compares by value, so a stored value equal to CurrentVersion skips the
                // loop and nothing is written.
                if (version != Constants.CurrentVersion)
                {
                    versionIsOk = false;
                }
                
                while (!versionIsOk)
                {
                    if (version == null)
                    {
                        _sitesTableAdapter.UpgradeTableTo1_1_0_0();
                        _groupsTableAdapter.UpgradeTableTo1_1_0_0();
                        _emailsTableAdapter.UpgradeTableTo1_1_0_0();
                        _smsTableAdapter.UpgradeTableTo1_1_0_0();
                        _smtpServerTableAdapter.UpgradeTableTo1_1_0_0();
                        _smsAccountsTableAdapter.UpgradeTableTo1_1_0_0();
                        _alertsTableAdapter.UpgradeTableTo1_1_0_0();
                        _eventsTableAdapter.UpgradeTableTo1_1_0_0();

                        version = new Version("1.1.0.0");
                    }
                    else if (version.Major == 1 && version.Minor == 1)
                    {
                        _alertsTableAdapter.UpgradeTableTo2_0_0_0();
                        _aseConfigurationTableAdapter.UpgradeTableTo2_0_0_0();
                        _aseTaskTableAdapter.UpgradeTableTo2_0_0_0();
                        _emailConfirmationsTableAdapter.UpgradeTableTo2_0_0_0();
                        _emailsTableAdapter.UpgradeTableTo2_0_0_0();
                        _eventsTableAdapter.UpgradeTableTo2_0_0_0();
                        _groupsTableAdapter.UpgradeTableTo2_0_0_0();
                        _smsAccountsTableAdapter.UpgradeTableTo2_0_0_0();
                        _smsConfirmationsTableAdapter.UpgradeTableTo2_0_0_0();
                        _smsLoggingTableAdapter.UpgradeTableTo2_0_0_0();
                        _smsTableAdapter.UpgradeTableTo2_0_0_0();

                        version = new Version("2.0.0.0");
                    }
                    else if (version.Major == 2 && version.Build < 3)
                    {
                        _aseTaskTableAdapter.UpgradeTableTo2_0_3_0();
                        version = new Version("2.0.3.0");
                    }
                    else if (version.Major < 3)
                    {
                        #region before 3.0.0
                        // Moves existing data under a default domain. Any failure here is logged
                        // and skipped, so the two table upgrades after it and the version bump
                        // still run.
                        try
                        {
                            string emailTemplate;
                            int? smsAccount; 
                            // When this returns false, no domain is looked up or created, and the
                            // sites, SMTP link and alerts upgrades below are not called.
                            if (_sitesTableAdapter.GetEmailTemplateAndSmsAccount(out emailTemplate, out smsAccount))
                            {
                                // Reuses a domain with the default MS domain id, taking the first
                                // match. Otherwise it inserts one that carries the site-level
                                // email template and SMS account read just above.
                                var domains = _domainsTableAdapter.GetDomainsByMsDomainId(new List<int>() { Constants.DefaultDomainId });
                                int? defaultDomainId;
                                if (domains.Count > 0)
                                {
                                    defaultDomainId = domains[0].Id;
                                }
                                else
                                {
                                    defaultDomainId = _domainsTableAdapter.InsertAndReturnId3_1_0_0(Constants.DefaultDomainId, Constants.DefaultDomainName, Constants.DefaultNewsletterTemplatePath, emailTemplate, Constants.DefaultEmailTemplatePath, smsAccount);
                                }

                                // The insert may yield no id; in that case the three per-table
                                // upgrades that need the domain id are skipped.
                                if (defaultDomainId.HasValue)
                                {
                                    _sitesTableAdapter.UpgradeTableTo3_0_0_0(defaultDomainId.Value);
                                    _smtpServersSitesTableAdapter.UpgradeTableTo3_0_0_0(defaultDomainId.Value);
                                    _alertsTableAdapter.UpgradeTableTo3_0_0_0(defaultDomainId.Value);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }

                        _activeOutputTableAdapter.UpgradeTableTo3_0_0_0();
                        _smtpServerTableAdapter.UpgradeTableTo3_0_0_0();
                        #endregion
                        version = new Version("3.0.0.0");
                    }
                    else if (version.Major == 3 && version.Minor == 0 && version.Build < 1)
                    {
                        // The alerts table is upgraded first. Then each alert's Id is paired with
                        // its MessageId in the task and active-output tables before those two
                        // tables get their own upgrades, so the order of these steps must stay as
                        // it is.
                        _alertsTableAdapter.UpgradeTableTo3_0_1_0();
                        var alerts = _alertsTableAdapter.GetAlerts();
                        foreach (var alert in alerts)
                        {
                            _aseTaskTableAdapter.UpdateQuery(alert.Id, alert.MessageId);
                            _activeOutputTableAdapter.ReplaceAseId(alert.Id, alert.MessageId);
                        }
                        _aseTaskTableAdapter.UpgradeTableTo3_0_1_0();
                        _activeOutputTableAdapter.UpgradeTableTo3_0_1_0();
                        version = new Version("3.0.1.0");
                    }
                    else if (version.Major == 3 && version.Minor < 1)
                    {
                        #region before 3.1.0
                        _alertsTableAdapter.UpgradeTableTo3_1_0_0();
                        _aseConfigurationTableAdapter.UpgradeTableTo3_1_0_0();
                        _emailsTableAdapter.UpgradeTableTo3_1_0_0();
                        _emailConfirmationsTableAdapter.UpgradeTableTo3_1_0_0();
                        _eventsTableAdapter.UpgradeTableTo3_1_0_0();
                        _groupsTableAdapter.UpgradeTableTo3_1_0_0();
                        _sitesTableAdapter.UpgradeTableTo3_1_0_0();
                        _smsAccountsTableAdapter.UpgradeTableTo3_1_0_0();
                        _smsConfirmationsTableAdapter.UpgradeTableTo3_1_0_0();
                        _smsLoggingTableAdapter.UpgradeTableTo3_1_0_0();
                        _smsTableAdapter.UpgradeTableTo3_1_0_0();
                        _domainsTableAdapter.UpgradeTableTo3_1_0_0();
                        
                        // From here on, the closing branch inserts a new Version row instead of
                        // updating one, even if a row was read earlier.
                        versionExistsInDatabase = false;
                        #endregion
                        version = new Version("3.1.0.0");
                    }
                    else if (version.Major == 3 && version.Minor < 3)
                    {
                        // A stored 3.1.x or 3.2.x lands here and jumps straight to 3.3.0.0.
                        _smartphoneAppsTableAdapter.UpgradeTableTo3_3_0_0();
                        version = new Version("3.3.0.0");
                    }
                    else if (version.Major == 3 && version.Minor < 4)
                    {
                        _sitesTableAdapter.UpgradeTableTo3_4_0_0();


                        var sites = _sitesTableAdapter.GetSites3_4_0_0();
                        if (sites != null)
                        {
                            // For each site without a default MS or AS group (an id of zero or
                            // below), this creates a group named after the site, links it through
                            // SitesGroups and records its id. The site row is rewritten only when
                            // at least one group was created.
                            foreach (var site in sites)
                            {
                                var createdDefaultGroup = false;
                                if (site.DefaultGroupMsId <= 0)
                                {
                                    var groupId = _groupsTableAdapter.InsertAndReturnId("Default Group Ms Of " + site.Name, "Default Group Ms For Site " + site.Name, null, null, ProgramType.MS);
                                    // A null id skips the link and leaves the site's default id
                                    // unchanged, so the site keeps an id of zero or below.
                                    if (groupId.HasValue)
                                    {
                                        createdDefaultGroup = true;
                                        _sitesGroupsTableAdapter.Insert(site.Id, groupId.Value);
                                        site.DefaultGroupMsId = groupId.Value;
                                    }
                                }
                                if (site.DefaultGroupAsId <= 0)
                                {
                                    var groupId = _groupsTableAdapter.InsertAndReturnId("Default Group As Of " + site.Name, "Default Group As For Site " + site.Name, null, null, ProgramType.AS);
                                    if (groupId.HasValue)
                                    {
                                        createdDefaultGroup = true;
                                        _sitesGroupsTableAdapter.Insert(site.Id, groupId.Value);
                                        site.DefaultGroupAsId = groupId.Value;
                                    }
                                }
                                if (createdDefaultGroup)
                                {
                                    _sitesTableAdapter.UpdateDefaultGroupIds(site.Id, site.DefaultGroupMsId, site.DefaultGroupAsId);
                                }
                            }
                        }
                        version = new Version("3.4.0.0");
                    }
                    else if (version.Major == 3 && version.Minor < 5)
                    {
                        _activeOutputTableAdapter.UpgradeTableTo3_5_0_0();
                        version = new Version("3.5.0.0");
                    }
                    else if (version.Major == 3 && version.Minor < 6)
                    {
                        _sitesTableAdapter.UpgradeTableTo3_6_0_0();
                        _alertsTableAdapter.UpgradeTableTo3_6_0_0();
                        version = new Version("3.6.0.0");
                    }
                    else if (version.Major == 3 && version.Minor < 7)
                    {
                        _smartphoneTableAdapter.UpgradeTableTo3_7_0_0();
                        _smartphonesGroupsTableAdapter.UpgradeTableTo3_7_0_0();
                        _emailsTableAdapter.UpgradeTableTo3_7_0_0();
                        _smsTableAdapter.UpgradeTableTo3_7_0_0();
                        version = new Version("3.7.0.0");
                    }
                    else if (version.Major == 3 && version.Minor < 8)
                    {
                        _smartphoneTableAdapter.UpgradeTableTo3_8_0_0(_smartphoneAppsTableAdapter);
                        _emailsTableAdapter.UpgradeTableTo3_8_0_0();
                        _smsTableAdapter.UpgradeTableTo3_8_0_0();
                        _emailConfirmationsTableAdapter.UpgradeTableTo3_8_0_0();
                        _smsConfirmationsTableAdapter.UpgradeTableTo3_8_0_0();
                        _domainsTableAdapter.UpgradeTableTo3_8_0_0(_domainEmailSettingsTableAdapter, _emailSettingsDomainsTableAdapter);
                        _alertsTableAdapter.UpgradeTableTo3_8_0_0();
                        version = new Version("3.8.0.0");
                    }
                    else
                    {
                        // Also reached when the stored version differs from CurrentVersion but
                        // matches no earlier branch, such as 3.9 or any major version of 4 or
                        // more. It then writes CurrentVersion without any table steps.
                        if (versionExistsInDatabase)
                        {
                            // Updates when a row was found and not reset by the 3.1 step;
                            // otherwise inserts.
                            _aseConfigurationTableAdapter.UpdateQuery("Version", Constants.CurrentVersion.ToString(), "GlobalSettings");
                        }
                        else // set version for the first time
                            _aseConfigurationTableAdapter.InsertQuery("Version", Constants.CurrentVersion.ToString(), "GlobalSettings");

                        versionIsOk = true;
                    }

                }
                // Also returned when the stored version matched and the loop never ran.
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }


       
    }
}
