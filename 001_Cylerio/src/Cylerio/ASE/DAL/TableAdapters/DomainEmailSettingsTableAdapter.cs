/*
 * Stores and loads per-domain email settings: a template and a subject prefix for each of three
 * kinds of mail (alert, plain mail, newsletter), plus a name, a country code and a language code.
 * Inserts and updates bind those nine values as parameters named "@" plus the column name. The
 * insert obtains the new id through the inherited InsertAndReturnId. Reads fill a typed
 * EmailSettingsDataTable from a SELECT * with optional condition text, then turn each row into a
 * DomainEmailSettings and drop rows that fail to convert. Id lists for delete and select are boxed
 * by CastToObjectArray and passed to the IN builder as values, not as command parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Database;

namespace Cylerio.ASE.DAL.TableAdapters
{
    [ComVisible(false)]
    public class DomainEmailSettingsTableAdapter : DataTableAdapter<DataSetEAS.EmailSettingsDataTable>
    {
        /// <summary>
        /// Column names are filled in the constructor from the typed table; each parameter name is
        /// "@" plus one of them.
        /// </summary>
        public readonly string IdColumnName;
        public readonly string NameColumnName;
        public readonly string EmailAlertTemplateColumnName;
        /// <summary>
        /// The mail kind maps to the schema's EmailTemplate column here and to EmailSubjectPrefix
        /// at MailSubjectPrefixColumnName, so its name differs between this class and the table.
        /// </summary>
        public readonly string EmailMailTemplateColumnName;
        public readonly string EmailNewsletterTemplateColumnName;
        public readonly string AlertSubjectPrefixColumnName;
        public readonly string NewsletterSubjectPrefixColumnName;
        public readonly string MailSubjectPrefixColumnName;
        public readonly string CountryCodeColumnName;
        public readonly string LanguageCodeColumnName;

        public DomainEmailSettingsTableAdapter(DatabaseType databaseType)
            : base(databaseType)
        {
            //get all info
            DataSetEAS.EmailSettingsDataTable dummyTable = new DataSetEAS.EmailSettingsDataTable();

            IdColumnName = dummyTable.IdColumn.ColumnName;
            NameColumnName = dummyTable.NameColumn.ColumnName;
            EmailAlertTemplateColumnName = dummyTable.AlertTemplateColumn.ColumnName;
            EmailMailTemplateColumnName = dummyTable.EmailTemplateColumn.ColumnName;
            EmailNewsletterTemplateColumnName = dummyTable.NewsletterTemplateColumn.ColumnName;
            AlertSubjectPrefixColumnName = dummyTable.AlertSubjectPrefixColumn.ColumnName;
            NewsletterSubjectPrefixColumnName = dummyTable.NewsletterSubjectPrefixColumn.ColumnName;
            MailSubjectPrefixColumnName = dummyTable.EmailSubjectPrefixColumn.ColumnName;
            CountryCodeColumnName = dummyTable.CountryCodeColumn.ColumnName;
            LanguageCodeColumnName = dummyTable.LanguageCodeColumn.ColumnName;

            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Id is not among the inserted columns, so the new row's id comes from the database and is
        /// returned by the inherited helper. All three nested EmailSettings objects must be
        /// non-null, or reading their Template throws a NullReferenceException.
        /// </summary>
        public virtual int? InsertAndReturnId(DomainEmailSettings domainEmailSettings)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                // The column order here need not match the order of the CreateParameter calls,
                // because parameters are bound by name.
                string insertString = queryBuilder.CreateInsertQueryWithParameters(tableName, new string[]
                                                                                                  {
                                                                                                      EmailNewsletterTemplateColumnName,
                                                                                                      EmailAlertTemplateColumnName,
                                                                                                      EmailMailTemplateColumnName,
                                                                                                      NewsletterSubjectPrefixColumnName,
                                                                                                      AlertSubjectPrefixColumnName,
                                                                                                      MailSubjectPrefixColumnName,
                                                                                                      CountryCodeColumnName,
                                                                                                      LanguageCodeColumnName,
                                                                                                      NameColumnName,
                                                                                                  });
                command.CommandText = insertString;

                // parameters :
                CreateParameter(command, domainEmailSettings.NewsletterEmailSettings.Template, "@" + EmailNewsletterTemplateColumnName, DbType.String);
                CreateParameter(command, domainEmailSettings.AlertEmailSettings.Template, "@" + EmailAlertTemplateColumnName, DbType.String);
                CreateParameter(command, domainEmailSettings.MailEmailSettings.Template, "@" + EmailMailTemplateColumnName, DbType.String);

                // The subject prefixes, like the templates above, are bound with an explicit
                // DbType.String.
                CreateParameter(command, domainEmailSettings.NewsletterEmailSettings.SubjectPrefix, "@" + NewsletterSubjectPrefixColumnName, DbType.String);
                CreateParameter(command, domainEmailSettings.AlertEmailSettings.SubjectPrefix, "@" + AlertSubjectPrefixColumnName, DbType.String);
                CreateParameter(command, domainEmailSettings.MailEmailSettings.SubjectPrefix, "@" + MailSubjectPrefixColumnName, DbType.String);

                // Country code, language code and name use the overload without a DbType, unlike
                // the six string columns above.
                CreateParameter(command, domainEmailSettings.CountryCode, "@" + CountryCodeColumnName);
                CreateParameter(command, domainEmailSettings.LanguageCode, "@" + LanguageCodeColumnName);
                CreateParameter(command, domainEmailSettings.Name, "@" + NameColumnName);

                // The command and the connection it was created on both go to the base overload,
                // which runs the insert and reads back the id.
                return InsertAndReturnId(command, connection);
            }
        }

        /// <summary>
        /// A null or empty list returns 0 without a database call. Otherwise the ids are written
        /// into the IN condition as values on the unqualified Id column, whereas
        /// GetDomainEmailSettingsList qualifies it with the table name.
        /// </summary>
        public int DeleteQuery(List<int> idList)
        {
            if (idList == null || idList.Count == 0)
                return 0;
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                string condition = queryBuilder.CreateConditionWithIn(IdColumnName, CastToObjectArray(idList), false, true);
                string deleteString = queryBuilder.CreateDeleteQuery(tableName, condition);
                command.CommandText = deleteString;

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Overwrites all nine value columns of the row whose Id equals domainEmailSettings.Id. The
        /// id goes into the condition as a value, not a parameter, and Id itself is not updated.
        /// The return value is the affected-row count, so 0 means no row had that id. The same
        /// non-null rule for the three nested settings applies as in the insert.
        /// </summary>
        public virtual int UpdateQuery(DomainEmailSettings domainEmailSettings)
        {
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                string condition = queryBuilder.CreateEqualsCondition(IdColumnName, domainEmailSettings.Id);
                string updateString = queryBuilder.CreateUpdateQueryWithParameters(tableName, new string[]
                                                                                                  {
                                                                                                      EmailNewsletterTemplateColumnName,
                                                                                                      EmailAlertTemplateColumnName,
                                                                                                      EmailMailTemplateColumnName,
                                                                                                      NewsletterSubjectPrefixColumnName,
                                                                                                      AlertSubjectPrefixColumnName,
                                                                                                      MailSubjectPrefixColumnName,
                                                                                                      CountryCodeColumnName,
                                                                                                      LanguageCodeColumnName,
                                                                                                      NameColumnName,
                                                                                                  }, condition);
                
                
                command.CommandText = updateString;

                // parameters :
                CreateParameter(command, domainEmailSettings.NewsletterEmailSettings.Template, "@" + EmailNewsletterTemplateColumnName, DbType.String);
                CreateParameter(command, domainEmailSettings.AlertEmailSettings.Template, "@" + EmailAlertTemplateColumnName, DbType.String);
                CreateParameter(command, domainEmailSettings.MailEmailSettings.Template, "@" + EmailMailTemplateColumnName, DbType.String);

                CreateParameter(command, domainEmailSettings.NewsletterEmailSettings.SubjectPrefix, "@" + NewsletterSubjectPrefixColumnName, DbType.String);
                CreateParameter(command, domainEmailSettings.AlertEmailSettings.SubjectPrefix, "@" + AlertSubjectPrefixColumnName, DbType.String);
                CreateParameter(command, domainEmailSettings.MailEmailSettings.SubjectPrefix, "@" + MailSubjectPrefixColumnName, DbType.String);

                CreateParameter(command, domainEmailSettings.CountryCode, "@" + CountryCodeColumnName);
                CreateParameter(command, domainEmailSettings.LanguageCode, "@" + LanguageCodeColumnName);
                CreateParameter(command, domainEmailSettings.Name, "@" + NameColumnName);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A null or empty list leaves condition null. The string overload then runs "SELECT * from
        /// T ;" and returns every row of the table.
        /// </summary>
        public List<DomainEmailSettings> GetDomainEmailSettingsList(IList<int> idList)
        {
            string condition = null;

            if (idList != null && idList.Count > 0)
            {
                condition = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, CastToObjectArray(idList), false, true);
            }

            return GetDomainEmailSettingsList(condition);
        }

        /// <summary>
        /// Boxes each int into an object for the IN builder. For [3, 5] it returns an object array
        /// holding 3 and 5; a null input gives an empty array.
        /// </summary>
        private static object[] CastToObjectArray(IEnumerable<int> list)
        {
            if (list == null)
            {
                list = new List<int>();
            }

            List<object> objectList = new List<object>(list.Cast<object>());

            return objectList.ToArray();
        }

        /// <summary>
        /// The condition is appended verbatim after a space and followed by a semicolon. For table
        /// T and condition C the command is "SELECT * from T C;", and a null or empty condition
        /// loads the whole table. Any string passed here becomes part of the SQL text as is.
        /// </summary>
        public List<DomainEmailSettings> GetDomainEmailSettingsList(string condition)
        {
            //get all info
            DataSetEAS.EmailSettingsDataTable table = new DataSetEAS.EmailSettingsDataTable();

            //insert in the table
            using (DbConnection connection = CreateNewConnection(true))
            {
                DbCommand command = connection.CreateCommand();

                string selectAllQuery = string.Format("SELECT * from {0}", tableName);
                command.CommandText = selectAllQuery + " " + condition + ";";

                using (DbDataAdapter adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;

                    // Fill loads the result into the typed table, whose rows are then read through
                    // its typed row class.
                    adapter.Fill(table);
                }

                return CreateDomainEmailSettingsList(table);

            }
        }

        /// <summary>
        /// Always returns a list, never null; it is empty when the table has no rows, and rows
        /// whose conversion returns null are left out.
        /// </summary>
        private List<DomainEmailSettings> CreateDomainEmailSettingsList(DataSetEAS.EmailSettingsDataTable table)
        {
            List<DomainEmailSettings> domainEmailSettingsList = new List<DomainEmailSettings>();

            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (DataSetEAS.EmailSettingsRow row in table.Rows)
                {
                    DomainEmailSettings domainEmailSettings = CreateDomainEmailSettings(row);

                    //fill the list
                    if (domainEmailSettings != null)
                    {
                        domainEmailSettingsList.Add(domainEmailSettings);
                    }
                }
            }

            return domainEmailSettingsList;
        }

        /// <summary>
        /// The six template and prefix columns are read with "as string", so a DBNull becomes null.
        /// Id, Name, CountryCode and LanguageCode come from the typed row accessors. Any exception
        /// during conversion is logged and null is returned, so one bad row is skipped instead of
        /// failing the whole read.
        /// </summary>
        private DomainEmailSettings CreateDomainEmailSettings(DataSetEAS.EmailSettingsRow row)
        {
            try
            {
                var alertEmailSettings = new EmailSettings
                                         {
                                             Template = row[EmailAlertTemplateColumnName] as string,
                                             SubjectPrefix = row[AlertSubjectPrefixColumnName] as string
                                         };
                var mailEmailSettings = new EmailSettings
                                        {
                                            Template = row[EmailMailTemplateColumnName] as string,
                                            SubjectPrefix = row[MailSubjectPrefixColumnName] as string
                                        };
                var newsletterEmailSettings = new EmailSettings
                                              {
                                                  Template = row[EmailNewsletterTemplateColumnName] as string,
                                                  SubjectPrefix = row[NewsletterSubjectPrefixColumnName] as string
                                              };

                // The constructor takes the settings in the order alert, newsletter, mail, which
                // differs from the order of the declarations above; swapping arguments would
                // silently mix up the three kinds.
                var domainEmailSettings = new DomainEmailSettings(row.Id, row.Name, row.CountryCode, row.LanguageCode, alertEmailSettings, newsletterEmailSettings, mailEmailSettings);


                return domainEmailSettings;
            }
            catch (Exception e)
            {
                Cylerio.CommonLibrary.Logging.Logger.LogException(e);
            }

            return null;
        }

    }
}
