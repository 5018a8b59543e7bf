#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Cylerio.ASE.DAL.TableAdapters {
    /// <summary>
    ///Represents the connection and commands used to retrieve and save data.
    ///</summary>
    [global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class Alerts_GisInformationTableAdapter : Cylerio.CommonLibrary.Database.DataTableAdapter<DataSetAseB.Alerts_GisinformationDataTable>
    {
        private readonly string _idColumnName;
        private readonly string _alertIdColumnName;
        private readonly string _gisInformationColumnName;


        public Alerts_GisInformationTableAdapter(Cylerio.CommonLibrary.Database.DatabaseType databaseType)
            : base(databaseType)
        {
            var dataSet = new DataSetAseB.Alerts_GisinformationDataTable();
            _idColumnName = dataSet.IdColumn.ColumnName;
            _alertIdColumnName = dataSet.AlertIdColumn.ColumnName;
            _gisInformationColumnName = dataSet.GisInformationColumn.ColumnName;
            KeepConnectionOpen = true;
        }

        public int InsertAndReturnIdQuery(int alertId, string gisInformation)
        {
            string fromTable = tableName;
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                string[] columnNames = { _alertIdColumnName, _gisInformationColumnName };
                var queryWithParameter = queryBuilder.CreateInsertQueryWithParameters(fromTable, columnNames);
                command.CommandText = queryWithParameter;
                CreateParameter(command, alertId, "@" + _alertIdColumnName);
                CreateParameter(command, gisInformation, "@" + _gisInformationColumnName);

                return InsertAndReturnId(command, connection) ?? 0;
            }
        }

        public List<ASE.DataModel.Alerts.Location.ExtendedAreaInfo> GetInfoByAlertId_(int alertId)
        {
            using (var connection = CreateNewConnection(true))
            {
                return GetInfoByAlertId(alertId, connection, null);
            }
        }

        public List<ASE.DataModel.Alerts.Location.ExtendedAreaInfo> GetInfoByAlertId(int alertId, DbConnection connection, DbTransaction transaction)
        {
            var resultDataSet = new DataSetAseB.Alerts_GisinformationDataTable();
            var command = connection.CreateCommand();
            if (transaction != null) command.Transaction = transaction;

            string whereCondition = queryBuilder.CreateEqualsConditionWithParameter(_alertIdColumnName, null);
            var selectWithCond = queryBuilder.CreateSelectQuery(null, tableName, whereCondition);
            command.CommandText = selectWithCond;
            CreateParameter(command, alertId, "@" + _alertIdColumnName);

            using (var adapter = CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(resultDataSet);
            }

            if (resultDataSet.Rows != null && resultDataSet.Rows.Count > 0)
            {
                var newList = new List<ASE.DataModel.Alerts.Location.ExtendedAreaInfo>();
                foreach (DataSetAseB.Alerts_GisinformationRow row in resultDataSet.Rows)
                {
                    newList.Add(CreateAlert(row));
                }
                return newList;
            }

            return null;
        }

        public List<ASE.DataModel.Alerts.Location.ExtendedAreaInfo> GetAllInfo()
        {
            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();
                var selectWithCond = queryBuilder.CreateSelectQuery(null, tableName, null);
                command.CommandText = selectWithCond;

                var resultDataSet = new DataSetAseB.Alerts_GisinformationDataTable();
                using (var adapter = CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(resultDataSet);
                }

                if (resultDataSet.Rows != null && resultDataSet.Rows.Count > 0)
                {
                    var newList = new List<ASE.DataModel.Alerts.Location.ExtendedAreaInfo>();
                    foreach (DataSetAseB.Alerts_GisinformationRow row in resultDataSet.Rows)
                    {
                        newList.Add(CreateAlert(row));
                    }
                    return newList;
                }
            }

            return null;
        }

        public int DeleteGisInfoById(List<int> idList)
        {
            if (idList == null || idList.Count == 0) return -1;

            using (var connection = CreateNewConnection(true))
            {
                var command = connection.CreateCommand();

                string whereCondition = queryBuilder.CreateConditionWithInWithParameters(_idColumnName, new string[idList.Count], false, true);
                var selectWithCond = queryBuilder.CreateDeleteQuery(tableName, whereCondition);
                command.CommandText = selectWithCond;
                CreateParameterList(idList, command, _idColumnName);

                return command.ExecuteNonQuery();
            }
        }

        #region private methods

        private static ASE.DataModel.Alerts.Location.ExtendedAreaInfo CreateAlert(DataSetAseB.Alerts_GisinformationRow row)
        {
            var alertGisInfo = new ASE.DataModel.Alerts.Location.ExtendedAreaInfo();

            try
            {
                alertGisInfo.AlertId = row.AlertId;
                alertGisInfo.GisInformation = row.GisInformation;
                alertGisInfo.Id = row.Id;

                return alertGisInfo;
            }
            catch (Exception ex)
            {
                global::Cylerio.CommonLibrary.Logging.Logger.LogException(ex);
            }
            return null;
        }

        #endregion
    }
    
    
}

#pragma warning restore 1591
