/*
 * Loads and stores Filter rows, the ordered entries of a transformation, and hands each filter's
 * Property rows to the Property class. ReaderToDto maps each row and always attaches the FilterDef
 * for the row's name. When childLevel is above zero it also loads and sorts the properties one
 * level down. Save inserts or updates one filter and then saves its property list. SaveList saves
 * every filter of a transformation and then deletes that transformation's rows left out of the
 * list. Each command's errors are rethrown as ApplicationException with the original message and
 * inner exception.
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
	public static partial class Filter
	{
		/// <summary>
		/// Opens a context of its own and disposes it once the list is built; internal callers pass
		/// a shared context to the overload below instead.
		/// </summary>
		public static List<DTO.Filter> GetByTransformationId(int transformationId, int childLevel, ChangeDetector changeLog)
		{
			using (DbContext dbContext = DataBaseSupport.CreateDbContext())
			{
				return GetByTransformationId(transformationId, dbContext, childLevel, changeLog);
			}
		}

		internal static List<DTO.Filter> GetByTransformationId(int transformationId, DbContext dbContext, int childLevel, ChangeDetector changeLog)
		{
			var dtoList = new List<DTO.Filter>();
			// ORDER BY SequenceNumber keeps the list in stored order; no matching row gives an
			// empty list, not null.
			string sqlCommand = "SELECT [ID], [TransformationId], [FilterDefName], [SequenceNumber]" +
				"   FROM [Filter]" +
				"   WHERE [TransformationID] = @par1" +
				"   ORDER BY SequenceNumber ";

			using (DbCommand dbCommand = dbContext.CreateDbCommand(sqlCommand))
			{
				dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, transformationId));
				try
				{
					using (DbDataReader reader = dbCommand.ExecuteReader())
					{
						while (reader.Read())
						{
							dtoList.Add(ReaderToDto(reader, dbContext, childLevel, changeLog));
						}

						return dtoList;
					}
				}
				catch (Exception e)
				{
					throw new ApplicationException(e.Message, e);
				}
			}
		}

		internal static void Save(DTO.Filter filter, DbContext dbContext)
		{
			// Ids of zero or less are inserted without a lookup. A positive Id with no stored row
			// is inserted too, and its Id is replaced by the new identity. The lookup passes
			// childLevel 0, so it loads no properties.
			if (filter.Id <= 0 || GetById(filter.Id, dbContext, 0, null) == null)
			{
				Insert(filter, dbContext);
			}
			else
			{
				Update(filter, dbContext);
			}
			Property.SaveList(filter, dbContext);
		}

		private static void Update(DTO.Filter filter, DbContext dbContext)
		{
			string sqlCommand = "UPDATE [Filter] " +
"SET [TransformationId] = @par1, [FilterDefName] = @par2, [SequenceNumber] = @par3 " +
"WHERE [ID] = @par4;";

			using (DbCommand dbCommand = dbContext.CreateDbCommand(sqlCommand))
			{
				dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, filter.TransformationId));
				dbCommand.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, false, filter.FilterDefName));
				dbCommand.Parameters.Add(dbContext.CreateParameter("par3", DbType.Int32, false, filter.SequenceNumber));
				dbCommand.Parameters.Add(dbContext.CreateParameter("par4", DbType.Int32, false, filter.Id));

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

		private static void Insert(DTO.Filter filter, DbContext dbContext)
		{
			string sqlCommand = "INSERT INTO [Filter] ([TransformationId], [FilterDefName], [SequenceNumber])" +
"VALUES (@par1, @par2, @par3) ";

			using (DbCommand dbCommand = dbContext.CreateDbCommand(sqlCommand))
			{
				dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, filter.TransformationId));
				dbCommand.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, false, filter.FilterDefName));
				dbCommand.Parameters.Add(dbContext.CreateParameter("par3", DbType.Int32, false, filter.SequenceNumber));
				try
				{
					dbCommand.ExecuteNonQuery();
					filter.Id = dbContext.GetIdentity();
				}
				catch (Exception e)
				{
					throw new ApplicationException(e.Message, e);
				}
			}

			// Points each property at the new Id, so a filter inserted as Id 42 hands FilterId 42
			// to all its properties.
			filter.Properties.ForEach(jp => jp.FilterId = filter.Id);
		}

		private static DTO.Filter GetById(int id, DbContext dbContext, int childLevel, ChangeDetector changeLog)
		{
			string sqlCommand = "SELECT [ID], [TransformationId], [FilterDefName], [SequenceNumber]" +
				"   FROM [Filter]" +
				"   WHERE [ID] = @par1";

			using (DbCommand dbCommand = dbContext.CreateDbCommand(sqlCommand))
			{
				dbCommand.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, id));
				try
				{
					using (DbDataReader reader = dbCommand.ExecuteReader())
					{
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

		internal static void DeleteByTransformationId(int transformationId, DbContext dbContext)
		{
			// Touches Filter rows only; Property.DeleteByTransformationId finds its rows through
			// Filter, so it has to run before this.
			const string SQL_COMMAND = "DELETE FROM [Filter] WHERE [TransformationID] = @par1";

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

		/// <summary>
		/// One lock for all SaveList calls in the process, so their save and prune steps do not
		/// interleave.
		/// </summary>
		private static readonly object Locker = new object();
		internal static void SaveList(DTO.Transformation dtoTransformation, DbContext dbContext)
		{
			lock (Locker)
			{
				foreach (DTO.Filter f in dtoTransformation.Filters)
				{
					Save(f, dbContext);
				}

				// Saving comes first because new filters only get their Ids in Save; a keep list
				// built earlier would miss them and delete them. With Ids 5 and 7 the text ends in
				// NOT IN (5, 7, 0). The trailing 0 closes the list, and an empty Filters list
				// leaves NOT IN (0), deleting all of the transformation's filters.
				const string SQL_COMMAND = "DELETE FROM [Filter] WHERE [TransformationID] = " + "{0}" + " AND [ID] NOT IN (";

				StringBuilder sb = new StringBuilder(String.Format(SQL_COMMAND, dtoTransformation.Id));
				foreach (DTO.Filter f in dtoTransformation.Filters)
				{
					sb.Append(f.Id + ", ");
				}

				sb.Append("0)");

				using (DbCommand dbCommand = dbContext.CreateDbCommand(sb.ToString()))
				{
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
		private static DTO.Filter ReaderToDto(DbDataReader reader, DbContext dbContext, int childLevel, ChangeDetector changeLog)
		{

			DTO.Filter dtoFilter = new DTO.Filter(changeLog)
									{
										Id = dbContext.GetInt(reader["ID"]),
										FilterDefName = dbContext.GetString(reader["FilterDefName"]),
										SequenceNumber = dbContext.GetInt(reader["SequenceNumber"]),
										TransformationId = dbContext.GetInt(reader["TransformationID"])
									};

			// At childLevel 0 no properties are loaded; deeper levels pass childLevel - 1 on to
			// Property.
			if (childLevel > 0)
			{
				// Do not move this if-statement: An unexpected behaviour can occur
				// when using Mysql since both context can't be handle simultaniously
				if (dbContext.CurrentDatabaseType == Cylerio.CommonLibrary.Database.DatabaseType.MySql || dbContext.CurrentDatabaseType == Cylerio.CommonLibrary.Database.DatabaseType.MsSql)
				{
					// The outer reader is still open on dbContext here, so for these two database
					// types the properties come through a fresh context that is disposed right
					// after.
					using (DbContext db = DataBaseSupport.CreateDbContext())
					{
						dtoFilter.Properties = Property.GetByFilterId(dtoFilter.Id, db, childLevel - 1, changeLog);
					}
				}
				else
				{
					dtoFilter.Properties =
						Property.GetByFilterId(dtoFilter.Id, dbContext, childLevel - 1, changeLog);
				}

				// Orders by the definition's SequenceNumber. A property without a known definition
				// carries 999 from Property.ReaderToDto, so numbers 2, 999 and 1 end up as 1, 2,
				// 999. List.Sort is not stable, so ties may come out in any order.
				dtoFilter.Properties.Sort((p1, p2) => p1.PropertyDef.SequenceNumber.CompareTo(p2.PropertyDef.SequenceNumber));
			}
			// Runs at every childLevel, including the existence check in Save.
			dtoFilter.FilterDef = FilterDef.GetByFilterDefName(dtoFilter.FilterDefName);

			return dtoFilter;
		}
	}
}
