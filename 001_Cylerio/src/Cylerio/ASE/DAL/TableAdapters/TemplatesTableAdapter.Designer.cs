#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Cylerio.ASE.DAL.TableAdapters {
    
    /// <summary>
    ///Represents the connection and commands used to retrieve and save data.
    ///</summary>
    [global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class TemplatesTableAdapter:  Cylerio.CommonLibrary.Database.DataTableAdapter<DataSetEAS.TemplatesDataTable>
    {
        public readonly string IdColumnName;
        public readonly string IdentifierColumnName;
        public readonly string PathColumnName;
        public readonly string KindColumnName;
        private readonly string _countryCodeColumnName;
        private readonly string _languageCodeColumnName;
        private readonly string[] _columnNames;


        public TemplatesTableAdapter(Cylerio.CommonLibrary.Database.DatabaseType databaseType)
            : base(databaseType)
        {
            var dataSet = new DataSetEAS.TemplatesDataTable();
            IdColumnName = dataSet.IdColumn.ColumnName;
            IdentifierColumnName = dataSet.IdentifierColumn.ColumnName;
            PathColumnName = dataSet.PathColumn.ColumnName;
            KindColumnName = dataSet.KindColumn.ColumnName;
            _countryCodeColumnName = dataSet.CountryCodeColumn.ColumnName;
            _languageCodeColumnName = dataSet.LanguageCodeColumn.ColumnName;
            _columnNames = new[] {IdColumnName, IdentifierColumnName, PathColumnName, KindColumnName, _countryCodeColumnName, _languageCodeColumnName};
            KeepConnectionOpen = true;
        }

        public virtual int? InsertAndReturnId(ASE.DataModel.Configuration.Template template)
        {
            string fromTable = tableName;
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                string[] columnNames = { IdentifierColumnName, PathColumnName, KindColumnName, _countryCodeColumnName, _languageCodeColumnName };
                var queryWithParameter = queryBuilder.CreateInsertQueryWithParameters(fromTable, columnNames);
                command.CommandText = queryWithParameter;
                CreateParameter(command, template.Identifier, "@" + IdentifierColumnName);
                CreateParameter(command, template.Path ?? "", "@" + PathColumnName, DbType.String);
                CreateParameter(command, template.Kind + "" ?? "", "@" + KindColumnName, DbType.String);
                CreateParameter(command, template.CountryCode, "@" + _countryCodeColumnName);
                CreateParameter(command, template.LanguageCode, "@" + _languageCodeColumnName);

                return InsertAndReturnId(command, connection);
            }
        }

        public virtual int Delete (IList<int> idList)
        {
            if (idList == null || idList.Count == 0)
                return 0;
            string fromTable = tableName;
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                string whereCondition = CreateConditionWithInWithParametersFromList(command, fromTable, IdColumnName, idList);
                var deleteQueryWithParameters = queryBuilder.CreateDeleteQuery(fromTable, whereCondition);
                command.CommandText = deleteQueryWithParameters;

                return command.ExecuteNonQuery();
            }
        }

        public virtual int Update(ASE.DataModel.Configuration.Template template)
        {
            string fromTable = tableName;
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                string whereCondition = queryBuilder.CreateEqualsConditionWithParameter(IdColumnName, null);                
                string[] columnNames = { IdentifierColumnName, PathColumnName, KindColumnName, _countryCodeColumnName, _languageCodeColumnName };
                var queryWithParameter = queryBuilder.CreateUpdateQueryWithParameters(fromTable, columnNames, whereCondition);
                command.CommandText = queryWithParameter;
                CreateParameter(command, template.Identifier, "@" + IdentifierColumnName);
                CreateParameter(command, template.Path, "@" + PathColumnName, DbType.String);
                CreateParameter(command, template.Kind + "", "@" + KindColumnName, DbType.String);
                CreateParameter(command, template.CountryCode, "@" + _countryCodeColumnName, DbType.String);
                CreateParameter(command, template.LanguageCode, "@" + _languageCodeColumnName, DbType.String);
                CreateParameter(command, template.Id, "@" + IdColumnName);

                return command.ExecuteNonQuery();
            }
        }

        public List<ASE.DataModel.Configuration.Template> GetTemplates(IList<int> idList = null)
        {
            return CreateTemplateList(GetTemplates(tableName, IdColumnName, idList, IdentifierColumnName));
        }

        public List<ASE.DataModel.Configuration.Template> GetAvailableTemplates(IList<int> serverNameIdList)
        {
            if (Adapter == null) return null;
            if (serverNameIdList == null || serverNameIdList.Count <= 0)
                return GetTemplates();

            var kpTable = new DataSetEAS.KP_ASEServers_TemplatesDataTable();
            var resultTable = new DataTable();

            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
              
                string whereCondition = CreateConditionWithInWithParametersFromList(command, kpTable.TableName, kpTable.ServerNameIdColumn.ColumnName, serverNameIdList);
                string selectWithCond = queryBuilder.CreateSelectQuery(new[] { kpTable.TableName + "." + kpTable.TemplateIdColumn.ColumnName }, kpTable.TableName, whereCondition, null, false, false);

                whereCondition = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, selectWithCond, true, true);

                selectWithCond =
                    queryBuilder.CreateSelectQuery(_columnNames, tableName,
                                                   whereCondition, null, true, false);

                command.CommandText = selectWithCond;
             
                using (var adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(resultTable);
                }

                return CreateTemplateList(resultTable);
            }
        }

        public List<ASE.DataModel.Configuration.Template> GetTemplatesByAseServers(IList<int> serverNameIdList)
        {
            if (Adapter == null) return null;
            if (serverNameIdList == null || serverNameIdList.Count <= 0)
                return GetTemplates();

            var aseTable = new DataSetEAS.ASEServersDataTable();
            var kpTable = new DataSetEAS.KP_ASEServers_TemplatesDataTable();
            var resultTable = new DataTable();

            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                string whereCondition = CreateConditionWithInWithParametersFromList(command, aseTable.TableName, aseTable.IdColumn.ColumnName, serverNameIdList);

                string joinToTable = string.Format("{0} LEFT JOIN {1} ON {0}.{2}={1}.{3}",
                                                   kpTable.TableName, aseTable.TableName, kpTable.ServerNameIdColumn.ColumnName, aseTable.IdColumn.ColumnName);
                string selectWithCond = queryBuilder.CreateSelectQuery(new[] { kpTable.TableName + "." + kpTable.TemplateIdColumn.ColumnName }, joinToTable, whereCondition, null, false, false);

                whereCondition = queryBuilder.CreateConditionWithIn(tableName + "." + IdColumnName, selectWithCond, false, true);

                var orderBy = " ORDER BY " + tableName + "." + IdentifierColumnName;
                selectWithCond = queryBuilder.CreateSelectQuery(_columnNames, tableName, whereCondition, orderBy);

                command.CommandText = selectWithCond;
               
                using (var adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(resultTable);
                }

                return CreateTemplateList(resultTable);
            }
        }

        public List<ASE.DataModel.Configuration.Template> GetTemplatesByAseServerId(int aseServerId, DbConnection dbConnection)
        {
            if (Adapter == null) return null;

            var kpTable = new DataSetEAS.KP_ASEServers_TemplatesDataTable();
            var resultTable = new DataTable();
            var command = dbConnection.CreateCommand();
            string query = string.Format("SELECT * FROM {0} WHERE {1} IN (SELECT {2} FROM {3} WHERE {4}=@{4})",
                                         tableName, IdColumnName, kpTable.TemplateIdColumn.ColumnName,
                                         kpTable.TableName, kpTable.ServerNameIdColumn.ColumnName);

            if(databaseType == Cylerio.CommonLibrary.Database.DatabaseType.MSSQL) query += " ORDER BY CAST(" + KindColumnName + " AS NVARCHAR(4000));";
            else query += " ORDER BY " + KindColumnName + ";";     
 
            CreateParameter(command, aseServerId, "@" + kpTable.ServerNameIdColumn);
            command.CommandText = query;

            using (var adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(resultTable);
            }

            return CreateTemplateList(resultTable);
        }

        #region private methods

        private DataTable GetTemplates(string fromTableName, string conditionColumnName, IList<int> conditionList, string orderByColumnName = null)
        {
            if (Adapter == null) return null;
            
            var resultTable = new DataTable();
            
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                string whereCondition = CreateConditionWithInWithParametersFromList(command, fromTableName, conditionColumnName, conditionList);
                
                if(orderByColumnName == null) 
                    orderByColumnName = conditionColumnName;
                string orderBy = " ORDER BY " + fromTableName + "." + orderByColumnName;
                var queryWithParameter = queryBuilder.CreateSelectQuery(_columnNames, fromTableName, whereCondition, orderBy);
                command.CommandText = queryWithParameter;
                
                using (var adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(resultTable);
                }
            }

            return resultTable;
        }

        private string CreateConditionWithInWithParametersFromList(DbCommand command, string conditionTableName, string conditionColumnName, IList<int> list)
        {
            if (list == null || list.Count <= 0) return string.Empty;
            var parameterNames = new string[list.Count];

            for (int i = 0; i < list.Count; i++)
            {
                parameterNames[i] = "@" + conditionColumnName + (i + 1);
                CreateParameter(command, list[i], parameterNames[i]);
            }

            return queryBuilder.CreateConditionWithInWithParameters(conditionTableName + "." + conditionColumnName, parameterNames, false, true);
        }

        private List<ASE.DataModel.Configuration.Template> CreateTemplateList(DataTable table)
        {
            var list = new List<ASE.DataModel.Configuration.Template>();
            
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                list.AddRange(table.Rows.Cast<DataRow>().Select(CreateTemplate).Where(template => template != null));
            }

            return list;
        }

        private ASE.DataModel.Configuration.Template CreateTemplate(DataRow row)
        {
            try
            {
                int id = (int)row[IdColumnName];
                int identifier = (int)row[IdentifierColumnName];
                string path = row[PathColumnName] as string;
                var kind = row[KindColumnName] as string;
                var kindEnum = (DataModel.Configuration.TemplateType)Enum.Parse(typeof(ASE.DataModel.Configuration.TemplateType), kind);
                var template = new ASE.DataModel.Configuration.Template(id, identifier, path, kindEnum, row[_countryCodeColumnName] as string, row[_languageCodeColumnName] as string, null);
                
                return template;
            }
            catch (Exception ex)
            {
                Cylerio.CommonLibrary.Logging.Logger.LogException(ex);
            }

            return null;
        }
        #endregion
    }
    
    
}

#pragma warning restore 1591
