/*
 * Holds one shared, lazily built table adapter for each table of the alert database, all created
 * for the database type given to Initialize, and converts UTC times to the epoch-second integers
 * the adapters store. Initialize has to run before any adapter property is first read. Each
 * property builds its adapter on first access from the current _databaseType and then keeps
 * returning that same instance, so an adapter created earlier keeps the default database type.
 * TableAdapters walks all ten adapters in a fixed order, creating any that are not built yet.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Contacts;
using Cylerio.ASE.DAL.TableAdapters;
using Cylerio.CommonLibrary;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DAL
{
    /// <summary>
    /// Database manager class.
    /// </summary>
    public static class DatabaseManager
    {
        #region Singleton
        /// <summary>
        /// Database type handed to every adapter constructor. It is read only when an adapter is
        /// first created, so changing it later does not reach adapters already cached.
        /// </summary>
        private static DatabaseType _databaseType;
        private static bool _initialized;
        #endregion

        /// <summary>
        /// Cached adapter instances, one per table, each null until its property is first read;
        /// after that the same instance is shared by every caller.
        /// </summary>
        private static AlertsTableAdapter _alertsTableAdapter;
        private static StatisticTableAdapter _statisticTableAdapter;
        private static LogsTableAdapter _logsTableAdapter;
        private static DatabaseSettingsTableAdapter _settingsTableAdapter;
        private static EmailSettingsTableAdapter _emailSettingsTableAdapter;
        private static ReportsTableAdapter _reportsTableAdapter;
        private static ContactsTableAdapter _contactsTableAdapter;
        private static SmartphoneSettingsTableAdapter _smartphoneSettingsTableAdapter;
        private static DomainsTableAdapter _domainsTableAdapter;
        private static EmailsTableAdapter _emailsTableAdapter;

        /// <summary>
        /// Stores the type and sets the initialized flag. It neither creates nor resets adapters,
        /// so calling it again after an adapter exists leaves that adapter on the old type.
        /// </summary>
        public static void Initialize(DatabaseType databaseType)
        {
            _databaseType = databaseType;
            _initialized = true;
        }

        /// <summary>
        /// Lazy iterator: an adapter is created only when enumeration reaches it. Every call yields
        /// the same cached instances in this order, alerts first and emails last.
        /// </summary>
        public static IEnumerable<DataTableAdapter> TableAdapters
        {
            get
            {
                yield return AlertsTableAdapter;
                yield return StatisticTableAdapter;
                yield return LogsTableAdapter;
                yield return SettingsTableAdapter;
                yield return EmailSettingsTableAdapter;
                yield return ReportsTableAdapter;
                yield return ContactsTableAdapter;
                yield return SmartphoneSettingsTableAdapter;
                yield return DomainsTableAdapter;
                yield return EmailsTableAdapter;
            }
        }

        public static AlertsTableAdapter AlertsTableAdapter
        {
            get
            {
                // The first read creates the adapter from _databaseType and every later read
                // returns that instance; the other adapter properties below follow the same
                // pattern.
                if (_alertsTableAdapter == null)
                    _alertsTableAdapter = new AlertsTableAdapter(_databaseType);
                return _alertsTableAdapter;
            }
        }
        public static StatisticTableAdapter StatisticTableAdapter
        {
            get
            {
                if (_statisticTableAdapter == null)
                    _statisticTableAdapter = new StatisticTableAdapter(_databaseType);
                return _statisticTableAdapter;
            }
        }
        public static LogsTableAdapter LogsTableAdapter
        {
            get
            {
                if (_logsTableAdapter == null)
                    _logsTableAdapter = new LogsTableAdapter(_databaseType);
                return _logsTableAdapter;
            }
        }
        public static DatabaseSettingsTableAdapter SettingsTableAdapter
        {
            get
            {
                if (_settingsTableAdapter == null)
                    _settingsTableAdapter = new DatabaseSettingsTableAdapter(_databaseType);
                return _settingsTableAdapter;
            }
        }
        public static EmailSettingsTableAdapter EmailSettingsTableAdapter
        {
            get
            {
                if (_emailSettingsTableAdapter == null)
                    _emailSettingsTableAdapter = new EmailSettingsTableAdapter(_databaseType);
                return _emailSettingsTableAdapter;
            }
        }
        public static ReportsTableAdapter ReportsTableAdapter
        {
            get
            {
                if (_reportsTableAdapter == null)
                    _reportsTableAdapter = new ReportsTableAdapter(_databaseType);
                return _reportsTableAdapter;
            }
        }
        public static ContactsTableAdapter ContactsTableAdapter
        {
            get
            {
                if (_contactsTableAdapter == null)
                    _contactsTableAdapter = new ContactsTableAdapter(_databaseType);
                return _contactsTableAdapter;
            }
        }
        public static SmartphoneSettingsTableAdapter SmartphoneSettingsTableAdapter
        {
            get
            {
                if (_smartphoneSettingsTableAdapter == null)
                    _smartphoneSettingsTableAdapter = new SmartphoneSettingsTableAdapter(_databaseType);
                return _smartphoneSettingsTableAdapter;
            }
        }
        public static DomainsTableAdapter DomainsTableAdapter
        {
            get
            {
                if (_domainsTableAdapter == null)
                    _domainsTableAdapter = new DomainsTableAdapter(_databaseType);
                return _domainsTableAdapter;
            }
        }
        public static EmailsTableAdapter EmailsTableAdapter
        {
            get
            {
                if (_emailsTableAdapter == null)
                    _emailsTableAdapter = new EmailsTableAdapter(_databaseType);
                return _emailsTableAdapter;
            }
        }

        /// <summary>
        /// Converts an UTC DateTime object to a seconds since 1/1/1970 integer.
        /// </summary>
        /// <param name="dateTimeUtc">An UTC DateTime object.</param>
        /// <returns>The resulted seconds since 1/1/1970.</returns>
        public static uint DateTimeInSeconds(DateTime dateTimeUtc)
        {
            // Subtracts the Unix epoch, and the uint cast drops the fractional seconds: one day
            // and 1.7 seconds after the epoch gives 86401. DateTime subtraction ignores Kind, so a
            // local time passed here is counted as if it were UTC.
            return (uint)(dateTimeUtc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
