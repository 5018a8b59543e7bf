/*
 * Reads and writes Property rows, each tied to one filter by FilterId and holding a text value.
 * Mapping a row also resolves its PropertyDef from the filter and property definition names, and
 * falls back to a placeholder definition when none is known. Save inserts or updates a single row.
 * SaveList saves a filter's whole list and then deletes that filter's rows left out of it. The job
 * and transformation deletes reach Property rows through subqueries on Filter and Transformation,
 * so they need those parent rows still present. Each command's errors are rethrown as
 * ApplicationException with the original message and inner exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Text;
using Cylerio.CommonLibrary.Database;
using DTO;
using DTO.Enums;

namespace DAL
{
	[ComVisible(false)]
	public static class Property
	{
		/// <summary>
		/// Uses a context of its own for this one lookup; returns null when no row has the Id.
		/// </summary>
		public static DTO.Property GetById(int id, int childLevel, DTO.ChangeDetector changeLog)
		{
			using (DbContext dbContext = DataBaseSupport.CreateDbContext())
			{
				return GetById(id, dbContext, childLevel, changeLog);
			}
		}

		/// <summary>
		/// Gets an instance of DTO Property by primary key
		/// </summary>
		/// <param name="id">primary key</param>
		/// <param name="dbContext">Database connection context</param>
		/// <param name="childLevel">Indicates level of child objects to fetch</param>
		/// <param name="changeLog">.</param>
		/// <returns></returns>
		internal static DTO.Property GetById(int id, DbContext dbContext, int childLevel, DTO.ChangeDetector changeLog)
		{
			string sqlCommand = "SELECT [ID],        [FilterDefName],        [PropertyDefName],        [FilterID],        [PropertyValue]" +
				"   FROM [Property]" +
				"  WHERE [ID] = @par1";

			using (DbCommand dbCommand = dbContext.CreateDbCommand(sqlCommand))
			{
				dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, id));
				try
				{
					using (DbDataReader reader = dbCommand.ExecuteReader())
					{
						// No row gives null rather than an exception, which Save relies on to
						// choose Insert.
						if (reader.Read() == false)
						{
							return null;
						}
						return ReaderToDto(reader, dbContext, childLevel, changeLog);
					}
				}
				catch (Exception e)
				{
					throw new ApplicationException(e.Message, e);
				}
			}
		}

		/// <summary>
		/// Indicates Property by FilterId
		/// </summary>
		/// <param name="filterId">The filter id</param>
		/// <param name="dbContext">The database context</param>
		/// <param name="childLevel">. </param>
		/// <param name="changeLog">.</param>
		/// <returns></returns>
		internal static List<DTO.Property> GetByFilterId(int filterId, DbContext dbContext, int childLevel, DTO.ChangeDetector changeLog)
		{
			List<DTO.Property> dtos = new List<DTO.Property>();

			// There is no ORDER BY, so rows come in whatever order the database returns;
			// Filter.ReaderToDto sorts them by definition afterwards. An unknown filterId gives an
			// empty list.
			string sqlCommand = "SELECT [ID],        [FilterDefName],        [PropertyDefName],        [FilterId],        [PropertyValue]" +
				"   FROM [Property]" +
				"  WHERE [FilterID] = @par1 ";

			using (DbCommand dbCommand = dbContext.CreateDbCommand(sqlCommand))
			{
				dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, filterId));
				try
				{
					using (DbDataReader reader = dbCommand.ExecuteReader())
					{
						while (reader.Read())
						{
							dtos.Add(ReaderToDto(reader, dbContext, childLevel, changeLog));
						}

						return dtos;
					}
				}
				catch (Exception e)
				{
					throw new ApplicationException(e.Message, e);
				}
			}
		}

		public static void Save(DTO.Property property, DbContext dbContext)
		{
			DTO.Property existingProperty = null;
			// Ids of zero or less skip the lookup and are inserted. For example, Id 12 with a
			// stored row is updated, while Id 12 with no row is inserted and its Id becomes the
			// new identity.
			if (property.Id > 0)
			{
				existingProperty = GetById(property.Id, dbContext, 0, null);
			}

			if (existingProperty == null)
			{
				Insert(property, dbContext);
			}
			else
			{
				Update(property, dbContext);
			}
		}

		private static void Update(DTO.Property property, DbContext dbContext)
		{
			// Writes every column, FilterId included, so an update can move a row to another
			// filter.
			string sqlCommand = "UPDATE [Property]" +
				"    SET [FilterDefName] = @par1,        [PropertyDefName] = @par2,        [FilterId] = @par3,        [PropertyValue] = @par4" +
				"  WHERE [ID] = @par5;";

			using (DbCommand dbCommand = dbContext.CreateDbCommand(sqlCommand))
			{
				dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.String, false, property.FilterDefName));
				dbCommand.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, false, property.PropertyDefName));
				dbCommand.Parameters.Add(dbContext.CreateParameter("par3", DbType.Int32, false, property.FilterId));
				dbCommand.Parameters.Add(dbContext.CreateParameter("par4", DbType.String, false, property.PropertyValue));
				dbCommand.Parameters.Add(dbContext.CreateParameter("par5", DbType.Int32, false, property.Id));
				try
				{
					dbCommand.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					throw new ApplicationException(e.Message, e);
				}
			}
		}

		private static void Insert(DTO.Property property, DbContext dbContext)
		{
			string sqlCommand = "INSERT INTO [Property]" +
				"       ([FilterDefName],        [PropertyDefName],        [FilterId],        [PropertyValue])" +
				" VALUES (@par1, @par2, @par3, @par4) ";

			using (DbCommand dbCommand = dbContext.CreateDbCommand(sqlCommand))
			{
				dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.String, false, property.FilterDefName));
				dbCommand.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, false, property.PropertyDefName));
				dbCommand.Parameters.Add(dbContext.CreateParameter("par3", DbType.Int32, false, property.FilterId));
				dbCommand.Parameters.Add(dbContext.CreateParameter("par4", DbType.String, false, property.PropertyValue));
				try
				{
					dbCommand.ExecuteNonQuery();
					// The new identity is read on the same context straight after the insert; Id
					// stays unchanged if the insert throws.
					property.Id = dbContext.GetIdentity();
				}
				catch (Exception e)
				{
					throw new ApplicationException(e.Message, e);
				}
			}
		}

		public static void DeleteByJobId(int jobId, DbContext dbContext)
		{
			// Walks from Job to Transformation to Filter to Property. It must run before the job's
			// Filter and Transformation rows are deleted, or the subqueries match nothing and the
			// properties stay.
			const string SQL_COMMAND = "DELETE FROM [Property] WHERE [Property].[FilterID] "
				+ " IN (SELECT [Filter].[ID] FROM [Filter]"
				+ "       WHERE [Filter].[TransformationID] "
				+ "       IN (SELECT [Transformation].[ID] FROM [Transformation]"
				+ "            WHERE [Transformation].[JobID] = @par1))";

			using (DbCommand dbCommand = dbContext.CreateDbCommand(SQL_COMMAND))
			{
				dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, jobId));
				try
				{
					dbCommand.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					throw new ApplicationException(e.Message, e);
				}
			}
		}

		public static void DeleteByTransformationId(int transformationId, DbContext dbContext)
		{
			// Same rule one level down: run it before Filter.DeleteByTransformationId.
			const string SQL_COMMAND = "DELETE FROM [Property] WHERE [Property].[FilterID] "
				+ " IN (SELECT [Filter].[ID] FROM [Filter]"
				+ "       WHERE [Filter].[TransformationID] = @par1)";

			using (DbCommand dbCommand = dbContext.CreateDbCommand(SQL_COMMAND))
			{
				dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, transformationId));
				try
				{
					dbCommand.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					throw new ApplicationException(e.Message, e);
				}
			}
		}

		public static void DeleteByFilterId(int filterId, DbContext dbContext)
		{
			const string SQL_COMMAND = "DELETE FROM [Property] WHERE [Property].[FilterID] = @par1";

			using (DbCommand dbCommand = dbContext.CreateDbCommand(SQL_COMMAND))
			{
				dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, filterId));
				try
				{
					dbCommand.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					throw new ApplicationException(e.Message, e);
				}
			}
		}

		/// <summary>
		/// Serialises the save and prune steps of all SaveList calls in the process; the empty-list
		/// delete above runs outside it.
		/// </summary>
		private static readonly object DummyObjectForLocking = new object();

		/// <summary>
		/// Save list of properties to database. Removes 
		/// existing rows not included within list.
		/// </summary>
		/// <param name="filter">DTO-object</param>
		/// <param name="dbContext">Database connection context</param>
		internal static void SaveList(DTO.Filter filter, DbContext dbContext)
		{
			// An empty list removes all stored properties of the filter and returns without
			// running the save loop.
			if (filter.Properties.Count == 0)
			{
				DeleteByFilterId(filter.Id, dbContext);
				return;
			}
			lock (DummyObjectForLocking)
			{
				foreach (DTO.Property p in filter.Properties)
				{
					// Setting FilterId first makes each row belong to this filter even if it came
					// from another one. New rows get their Ids in Save before the keep list below
					// is built, so they are not pruned.
					p.FilterId = filter.Id;
					Save(p, dbContext);
				}

				StringBuilder propertyKeyList = new StringBuilder();
				foreach (DTO.Property p in filter.Properties)
				{
					propertyKeyList.Append(p.Id.ToString() + ", ");
				}

				// The trailing 0 closes the comma list; with Ids 3 and 8 the statement becomes
				// WHERE [FilterID] = @par1 AND [ID] NOT IN (3, 8, 0). The filter Id is bound as a
				// parameter, while the kept Ids are formatted into the text.
				propertyKeyList.Append("0");

				const string SQL_COMMAND = "DELETE FROM [Property] WHERE [FilterID] = "
					+ "@par1 AND [ID] NOT IN ({0})";

				using (
					DbCommand dbCommand = dbContext.CreateDbCommand(String.Format(SQL_COMMAND, propertyKeyList)))
				{
					dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, filter.Id));
					try
					{
						dbCommand.ExecuteNonQuery();
					}
					catch (Exception e)
					{
						throw new ApplicationException(e.Message, e);
					}
				}
			}
		}

		/// <summary>
		/// Remap the database row to DTO object
		/// </summary>
		/// <param name="reader">Database row</param>
		/// <param name="dbContext">database context</param>
		/// <param name="childLevel">. </param>
		/// <param name="changeLog">.</param>
		/// <returns>DTO object</returns>
		private static DTO.Property ReaderToDto(DbDataReader reader, DbContext dbContext, int childLevel, DTO.ChangeDetector changeLog)
		{

			// PropertyValue is read with GetMemo, while the name columns use GetString.
			DTO.Property dtoProperty = new DTO.Property(changeLog)
			{
				Id = dbContext.GetInt(reader["ID"]),
				FilterDefName = dbContext.GetString(reader["FilterDefName"]),
				PropertyDefName = dbContext.GetString(reader["PropertyDefName"]),
				FilterId = dbContext.GetInt(reader["FilterId"]),
				PropertyValue = dbContext.GetMemo(reader["PropertyValue"])
			};

			DTO.PropertyDef propertyDef = PropertyDef.GetByDefNames(dtoProperty.FilterDefName, dtoProperty.PropertyDefName);
			// With no definition for this name pair, a placeholder is built so callers always get
			// a PropertyDef. It has a String data type, an empty default, the label "Unknown
			// property" and SequenceNumber 999, which makes the filter's sort place it after any
			// definition with a lower number.
			if (propertyDef == null)
			{
				propertyDef = new DTO.PropertyDef() { DataType = DataType.String.ToString(),
					DefaultValue = String.Empty,
					FilterDefName = dtoProperty.FilterDefName,
					PropertyDefName = dtoProperty.PropertyDefName,
					Label = "Unknown property",
					SequenceNumber = 999 };
			}

			dtoProperty.PropertyDef = propertyDef;            

			return dtoProperty;
		}
	}
}
