/*
 * Maintains the link table between sites and groups: it inserts single site-group pairs and
 * deletes rows by a list of group ids, a list of site ids, a list of MsgServerSiteId values looked
 * up in the sites table, or one exact pair. Each method opens its own connection through the base
 * adapter's CreateNewConnection and builds its SQL with the shared queryBuilder and tableName. It
 * then binds parameters by name and returns the affected row count from ExecuteNonQuery. The group
 * id column name is read from the typed data table in the constructor, while the site id column
 * name is a fixed string.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Cylerio.CommonLibrary.Database;

namespace Cylerio.ASE.DAL.TableAdapters
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class SitesGroupsTableAdapter : DataTableAdapter<DataSetEAS.KP_Sites_GroupsDataTable>
	{
		#region ctor

		public SitesGroupsTableAdapter(DatabaseType databaseType)
			: base(databaseType)
		{
			// The typed table is created only to read the group id column's name, so the SQL uses
			// the name defined in the dataset schema.
			DataSetEAS.KP_Sites_GroupsDataTable dummyTable = new DataSetEAS.KP_Sites_GroupsDataTable();
			GroupIdColumnName = dummyTable.GroupIdColumn.ColumnName;
			
			// Verbindung immer geöffnet halten
			this.KeepConnectionOpen = true;

		}

		#endregion ctor

		#region Column Name

		/// <summary>
		/// Value = Spaltenname in KP_Sites_Groups
		/// </summary>
		public static readonly string SiteIdColumnName = "SiteId";

		/// <summary>
		/// Value = Spaltenname in KP_Sites_Groups
		/// </summary>
		public readonly string GroupIdColumnName;

		#endregion Column Name

		#region Methoden

		public virtual int Insert( int siteId, int groupId )
		{
			using ( DbConnection cn = CreateNewConnection( true ) )
			{
				DbCommand cmd = cn.CreateCommand();

				// The placeholders are bound below by name as "@" plus the column name, so they
				// must match the names the builder writes into the INSERT.
				cmd.CommandText = queryBuilder.CreateInsertQueryWithParameters( tableName, new[] { SiteIdColumnName, GroupIdColumnName } );

				CreateParameter( cmd, siteId, "@" + SiteIdColumnName );
				CreateParameter( cmd, groupId, "@" + GroupIdColumnName );

				// ExecuteNonQuery enables us to learn how many rows were affected.
				return cmd.ExecuteNonQuery();
			}
		}

		public virtual int DeleteByGroupId( List<int> groupIdList )
		{
			// A null or empty list returns 0 before any connection is opened or any IN clause with
			// no entries is built.
			if( groupIdList == null || groupIdList.Count < 1 )
			{
				return 0;
			}

			using ( DbConnection cn = CreateNewConnection( true ) )
			{
				DbCommand cmd = cn.CreateCommand();

				// Erstelle: WHERE GroupId In( @GroupId0, @GroupId1...)
				String whereQuery = queryBuilder.CreateConditionWithInWithParameters( GroupIdColumnName, new String[ groupIdList.Count ], false, true );

				// Erstelle: DELETE FROM KP_Sites_Groups WHERE GroupId In( @GroupId0, @GroupId1...)
				whereQuery = queryBuilder.CreateDeleteQuery( tableName, whereQuery );

				cmd.CommandText = whereQuery;

				// The suffix counts up from 0 in list order to match the builder's placeholders,
				// which only took the list's length from the empty string array. For example, [7,
				// 9] binds @GroupId0=7 and @GroupId1=9. Duplicate ids only repeat IN entries.
				int parameterIndex = 0;

				foreach ( int groupId in groupIdList )
				{
					// Erstelle für alle Parameter die Parameterobjekte
					DbParameter parameter = this.CreateParameter( GroupIdColumnName );
					parameter.ParameterName = "@" + GroupIdColumnName + parameterIndex;
					parameter.Value = groupId;

					cmd.Parameters.Add( parameter );

					++parameterIndex;
				}

				return cmd.ExecuteNonQuery();
			}
		}

		public virtual int DeleteBySiteId( List<int> siteIdList )
		{
			// As with groups, a null or empty list deletes nothing and returns 0.
			if( siteIdList == null || siteIdList.Count < 1 )
			{
				return 0;
			}

			using ( DbConnection cn = CreateNewConnection( true ) )
			{
				DbCommand cmd = cn.CreateCommand();

				// Erstelle: WHERE SiteId In( @SiteId0, @SiteId1...)
				String whereQuery = queryBuilder.CreateConditionWithInWithParameters( SiteIdColumnName, new String[ siteIdList.Count ], false, true );

				// Erstelle: DELETE FROM KP_Sites_Groups WHERE SiteId In( @SiteId0, @SiteId1...)
				whereQuery = queryBuilder.CreateDeleteQuery( tableName, whereQuery );

				cmd.CommandText = whereQuery;

				int parameterIndex = 0;

				foreach ( int siteId in siteIdList )
				{
					// Erstelle für alle Parameter die Parameterobjekte
					DbParameter parameter = this.CreateParameter( SiteIdColumnName );
					parameter.ParameterName = "@" + SiteIdColumnName + parameterIndex;
					parameter.Value = siteId;

					cmd.Parameters.Add( parameter );

					++parameterIndex;
				}

				return cmd.ExecuteNonQuery();
			}
		}

		public virtual int DeleteByMsSiteIds( List<int> msSiteIdList )
		{
			if( msSiteIdList == null || msSiteIdList.Count < 1 )
			{
				return 0;
			}

			using ( DbConnection cn = CreateNewConnection( true ) )
			{
				DbCommand cmd = cn.CreateCommand();
				// This instance only supplies the sites table's name and column names for the
				// subquery.
				DataSetEAS.SitesDataTable dummySites = new DataSetEAS.SitesDataTable();

				// The statement becomes DELETE FROM this table WHERE SiteId IN (SELECT id FROM
				// sites WHERE MsgServerSiteId IN (@p0, @p1...)), so links are removed for every
				// site whose message server id is listed.
				StringBuilder deleteQuery = new StringBuilder( "DELETE FROM " );
				deleteQuery.Append( tableName );
				deleteQuery.Append( " WHERE " );
				deleteQuery.Append( SiteIdColumnName );
				deleteQuery.Append( " IN (SELECT " );
				deleteQuery.Append( dummySites.IDColumn.ColumnName );
				deleteQuery.Append( " FROM " );
				deleteQuery.Append( dummySites.TableName );
				deleteQuery.Append( " " );

				String whereQuery = queryBuilder.CreateConditionWithInWithParameters( dummySites.MsgServerSiteIdColumn.ColumnName, new String[ msSiteIdList.Count ], false, true );
				deleteQuery.Append( whereQuery );
				deleteQuery.Append( ");" );

				string deleteQueryString = deleteQuery.ToString();
				cmd.CommandText = deleteQueryString;

				int parameterIndex = 0;

				// These parameter names use the sites table's column name, not this table's,
				// because the IN condition is built on that column.
				foreach ( int siteId in msSiteIdList )
				{
					// Erstelle für alle Parameter die Parameterobjekte 
					CreateParameter( cmd, siteId, "@" + dummySites.MsgServerSiteIdColumn.ColumnName + parameterIndex );

					++parameterIndex;
				}

				return cmd.ExecuteNonQuery();
			}
		}

		public virtual int DeleteQuery( int? groupId, int? siteId )
		{
			using ( DbConnection cn = CreateNewConnection( true ) )
			{
				DbCommand cmd = cn.CreateCommand();

				// Both columns must match, so exactly one site-group pair is targeted, e.g. WHERE
				// SiteId=@SiteId AND GroupId=@GroupId.
				String whereQuery = String.Format( "WHERE {0}=@{0} AND {1}=@{1}", SiteIdColumnName, GroupIdColumnName );

				cmd.CommandText = queryBuilder.CreateDeleteQuery( tableName, whereQuery );
				CreateParameter( cmd, siteId, "@" + SiteIdColumnName );
				CreateParameter( cmd, groupId, "@" + GroupIdColumnName );

				return cmd.ExecuteNonQuery();
			}
		}

		#endregion Methoden		
	}
}
