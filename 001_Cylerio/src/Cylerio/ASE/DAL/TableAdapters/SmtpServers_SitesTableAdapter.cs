/*
 * Maintains the link table that pairs SMTP server ids with domain ids. Links are added one at a
 * time, or in bulk with INSERT ... SELECT statements that link one domain to every default SMTP
 * server or one server to every domain. Deletions by a list of server ids, a list of domain ids or
 * a single pair each build a condition and parameters and pass them to the private DeleteQuery,
 * which owns its connection. UpgradeTableTo3_0_0_0 moves data from the older sites link table into
 * this table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using Cylerio.CommonLibrary.Logging;
using Cylerio.CommonLibrary.Database;
using static Cylerio.ASE.DAL.DataSetEAS;
using static Cylerio.ASE.DAL.DataSetEAS_2_3;

namespace Cylerio.ASE.DAL.TableAdapters
{
	[ComVisible(false)]
	public class SmtpServers_SitesTableAdapter : DataTableAdapter<KP_SmtpServers_DomainsDataTable>
	{
		/// <summary>
		/// Taken from the typed table so that query text and parameter names follow the dataset
		/// schema.
		/// </summary>
		private readonly string smtpServerIdColumnName;
		private readonly string domainIdColumnName;

		public SmtpServers_SitesTableAdapter(DatabaseType databaseType) : base(databaseType)
		{
			KP_SmtpServers_DomainsDataTable table = new KP_SmtpServers_DomainsDataTable();
			smtpServerIdColumnName = table.SmtpServerIdColumn.ColumnName;
			domainIdColumnName = table.DomainIdColumn.ColumnName;
			KeepConnectionOpen = true;
		}

		/// <summary>
		/// domainId comes first in the signature while the insert lists the server column first;
		/// each value is paired with its own DataColumn below. The return value is the affected row
		/// count from ExecuteNonQuery.
		/// </summary>
		public virtual Int32 Insert(Int32 domainId, Int32 smtpServerId)
		{
			KP_SmtpServers_DomainsDataTable table = new KP_SmtpServers_DomainsDataTable();

			using (DbConnection con = CreateNewConnection(true))
			{
				DbCommand com = con.CreateCommand();
				string query = queryBuilder.CreateInsertQueryWithParameters(tableName, smtpServerIdColumnName, domainIdColumnName);
				com.CommandText = query;

				CreateParameters(com, new KeyValuePair<DataColumn, object>(table.SmtpServerIdColumn, smtpServerId),
					new KeyValuePair<DataColumn, object>(table.DomainIdColumn, domainId));

				return com.ExecuteNonQuery();
			}
		}

		public virtual Int32 InsertWithDefaultSmtpServers(Int32 domainId)
		{
			using (DbConnection dbConnection = CreateNewConnection(true))
			{
				DbCommand command = dbConnection.CreateCommand();

				// All default servers
				SmtpServersDataTable sdt = new SmtpServersDataTable();
				string isSmtpDefault = queryBuilder.CreateEqualsConditionWithParameter(sdt.SmtpDefaultColumn.ColumnName);
				// The select returns each default server's id beside the @domainId parameter
				// aliased as a constant column, so every selected row becomes one new link; with
				// three default servers and domainId 12, three rows (server, 12) are inserted and
				// 3 is returned.
				string selectAllDefaultSmtpServersQuery = queryBuilder.CreateSelectQuery(new [] { sdt.TableName + "." + sdt.IDColumn.ColumnName, "@" + domainIdColumnName + " AS DomainId" },
																						 sdt.TableName, isSmtpDefault);
				string insertNewLinks = queryBuilder.CreateInsertSelectQuery(tableName, new[] { smtpServerIdColumnName, domainIdColumnName }, selectAllDefaultSmtpServersQuery);
				command.CommandText = insertNewLinks;

				CreateParameter(command, domainId, "@" + domainIdColumnName);
				// SmtpDefault is bound to true, which limits the select to default servers.
				CreateParameter(command, true, "@" + sdt.SmtpDefaultColumn);

				return command.ExecuteNonQuery();
			}
		}

		public virtual Int32 InsertDefaultSmtpServerWithAllDomains(Int32 smtpServerId)
		{
			using (DbConnection dbConnection = CreateNewConnection(true))
			{
				DbCommand command = dbConnection.CreateCommand();
				KP_SmtpServers_DomainsDataTable ksdt = new KP_SmtpServers_DomainsDataTable();
				DomainsDataTable domainsTable = new DomainsDataTable();

				// Mirrors the method above: the server id parameter is selected as a constant next
				// to every domain id, so each existing domain gets a link to smtpServerId, and
				// with no domains nothing is inserted and 0 is returned.
				string selectAllDomainsQuery = queryBuilder.CreateSelectQuery(new[] { "@" + smtpServerIdColumnName + " AS " + smtpServerIdColumnName, domainsTable.TableName + "." + domainsTable.IdColumn.ColumnName }, domainsTable.TableName);

				string insertNewLinks = queryBuilder.CreateInsertSelectQuery(tableName, new[] { smtpServerIdColumnName, domainIdColumnName}, selectAllDomainsQuery);

				CreateAndAddParameter(command, ksdt.SmtpServerIdColumn, smtpServerId);

				command.CommandText = insertNewLinks;

				return command.ExecuteNonQuery();
			}
		}

		public virtual Int32 DeleteBySmtpServerId(List<Int32> idList)
		{
			// One placeholder per id; the parameters below are named column name plus a running
			// index, so ids [4, 9] give parameters ending in 0 and 1 with values 4 and 9.
			string condition = queryBuilder.CreateConditionWithInWithParameters(smtpServerIdColumnName, new string[idList.Count]);

			Int32 runningNumber = 0;
			List<DbParameter> parameters = new List<DbParameter>();
			foreach (int id in idList)
			{
				DbParameter param = CreateParameter(smtpServerIdColumnName);
				param.ParameterName = "@" + smtpServerIdColumnName + runningNumber;
				param.Value = id;
				parameters.Add(param);
				runningNumber++;
			}
			return DeleteQuery(condition, parameters.ToArray());
		}

		public virtual Int32 DeleteByDomainId(List<Int32> idList)
		{
			// Null or empty input returns -1 without touching the database, which callers can tell
			// apart from a delete that matched 0 rows.
			if (idList == null || idList.Count == 0)
			{
				return -1;
			}

			string condition = queryBuilder.CreateConditionWithInWithParameters(domainIdColumnName, new string[idList.Count]);

			Int32 runningNumber = 0;
			List<DbParameter> parameters = new List<DbParameter>();
			foreach (int id in idList)
			{
				DbParameter param = CreateParameter(domainIdColumnName);
				param.ParameterName = "@" + domainIdColumnName + runningNumber;
				param.Value = id;
				parameters.Add(param);
				runningNumber++;
			}
			return DeleteQuery(condition, parameters.ToArray());
		}

		public virtual Int32 DeleteQuery(Int32? smtpServerId, Int32? domainId)
		{
			// Both equality conditions go into one combined condition, and a null argument is
			// bound as DBNull.Value rather than having its condition dropped.
			string domain = queryBuilder.CreateEqualsConditionWithParameter(domainIdColumnName);
			string smtpServer = queryBuilder.CreateEqualsConditionWithParameter(smtpServerIdColumnName);
			string combinedCondition = queryBuilder.CombineConditions(new List<string> { domain, smtpServer });

			List<DbParameter> parameters = new List<DbParameter>();
			DbParameter param = CreateParameter(domainIdColumnName);
			param.Value = (domainId.HasValue) ? domainId.Value : DBNull.Value;
			parameters.Add(param);

			param = CreateParameter(smtpServerIdColumnName);
			param.Value = (smtpServerId.HasValue) ? smtpServerId.Value : DBNull.Value;
			parameters.Add(param);

			return DeleteQuery(combinedCondition, parameters.ToArray());
		}

		public bool UpgradeTableTo3_0_0_0(Int32 domainId)
		{
			try
			{
				// The old table is read fully into memory before it is dropped, because its rows
				// are reinserted only after CreateTable has run on the same connection; any
				// exception is logged and false is returned.
				KP_SmtpServers_SitesDataTable sitesTable = new KP_SmtpServers_SitesDataTable();

				using (DbConnection dbConnection = CreateNewConnection(true))
				{
					DbCommand command = dbConnection.CreateCommand();

					string query = queryBuilder.CreateSelectQuery(null, sitesTable.TableName);
					command.CommandText = query;

					using (DbDataAdapter adapter = CreateDataAdapter())
					{
						adapter.SelectCommand = command;
						adapter.Fill(sitesTable);
					}

					command = dbConnection.CreateCommand();
					command.CommandText = queryBuilder.CreateDropTableQuery(sitesTable.TableName);
					command.ExecuteNonQuery();

					CreateTable(dbConnection);
				}

				List<int> inserted = new List<int>();
				// Each distinct server id is linked once to the given domainId, and repeats from
				// the old table are skipped through the inserted list; each Insert call opens its
				// own connection.
				foreach (KP_SmtpServers_SitesRow sitesRow in sitesTable)
				{
					int smtpServerId = (int)sitesRow[sitesTable.SmtpServerIdColumn];
					if (!inserted.Contains(smtpServerId))
					{
						Insert(domainId, smtpServerId);
						inserted.Add(smtpServerId);
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}
			return false;
		}

		/// <summary>
		/// Runs the DELETE on its own connection; AddRange adds every element of parameters to the
		/// command, so the array must hold DbParameter objects.
		/// </summary>
		private Int32 DeleteQuery(string condition, Array parameters)
		{
			using (DbConnection dbConnection = CreateNewConnection(true))
			{
				DbCommand command = dbConnection.CreateCommand();
				string query = queryBuilder.CreateDeleteQuery(tableName, condition);
				command.CommandText = query;
				command.Parameters.AddRange(parameters);
				return command.ExecuteNonQuery();
			}
		}
	}
}
