/*
 * Builds SQL statement text as plain strings for the engine chosen at construction, covering
 * SELECT, INSERT, UPDATE, DELETE, joins, WHERE conditions, ORDER BY and table definitions. Small
 * builders feed the larger ones. Conditions from CreateCondition, its wrappers or
 * CombineConditions, and clauses from OrderBy or CreateJoinQuery, come back as raw text that the
 * query methods splice in after a single space. Object values are turned into quoted, escaped
 * literals by ConvertValueToString. The WithParameters variants instead emit @name placeholders,
 * which the caller must bind on the command. DatabaseType is the only state, and it selects the
 * dialect-specific words.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.InteropServices;
using MySql.Data.MySqlClient;

namespace Cylerio.CommonLibrary.Database
{
	[ComVisible(false)]
	public partial class QueryBuilder
	{
		#region Constructors
		/// <summary>
		/// Every engine-specific choice below reads the DatabaseType set here, so one builder
		/// produces text for one dialect only.
		/// </summary>
		public QueryBuilder(DatabaseType databaseType)
		{
			DatabaseType = databaseType;
		}
		#endregion

		#region Properties
		public DatabaseType DatabaseType { get; private set; }
		#endregion

		#region Programming interface

		#region Delete queries
		/// <summary>
		/// Without a condition the statement removes every row, e.g. "Log" gives "DELETE FROM
		/// Log;".
		/// </summary>
		public string CreateDeleteQuery(string tableName)
		{
			return CreateDeleteQuery(tableName, null);
		}

		/// <summary>
		/// The condition is spliced in raw after a space, so it must carry its own WHERE, as
		/// CreateCondition and CombineConditions produce. A null or empty condition adds nothing.
		/// </summary>
		public string CreateDeleteQuery(string tableName, string condition)
		{
			string query = string.Format("DELETE FROM {0}", tableName);
			if (!string.IsNullOrEmpty(condition))
				query = string.Concat(query, " ", condition);
			query += ";";
			return query;
		}
		#endregion

		#region Select queries
		public string CreateSelectDistinctQuery(string[] columnNames, string from, string condition, string orderBy, bool closeQuery)
		{
			return CreateSelectQuery(columnNames, from, condition, orderBy, closeQuery, true);
		}

		public string CreateSelectQuery(string[] columnNames, string from)
		{
			return CreateSelectQuery(columnNames, from, null);
		}

		public string CreateSelectQuery(string[] columnNames, string from, string condition)
		{
			return CreateSelectQuery(columnNames, from, condition, null);
		}

		public string CreateSelectQuery(string[] columnNames, string from, string condition, string orderBy)
		{
			return CreateSelectQuery(columnNames, from, condition, orderBy, true, false);
		}

		/// <summary>
		/// Worked example: columns {"Id","Name"}, table "Users", condition "WHERE Id  =  5" and
		/// orderBy "ORDER BY Name ASC " give "SELECT Id, Name FROM Users WHERE Id  =  5 ORDER BY
		/// Name ASC ;". The table text goes in unquoted, so it may also be a join expression from
		/// CreateJoinQuery. With closeQuery false no ';' is added, which lets the text be nested in
		/// IN (…) or passed to CreateInsertSelectQuery.
		/// </summary>
		public string CreateSelectQuery(string[] columnNames = null, string rawTableName = null, string condition = null, string orderBy = null, bool closeQuery = true, bool distinct = false)
		{
			string query = "SELECT ";
			if (distinct)
				query += "DISTINCT ";
			// A null column list selects every column with *.
			if (columnNames == null)
				query += "*";
			else
			{
				for (int i = 0; i < columnNames.Length; i++)
				{
					query += columnNames[i];
					if (i < columnNames.Length - 1)
						query += ", ";
				}
			}
			query += string.Format(" FROM {0}", rawTableName);

			if (!string.IsNullOrEmpty(condition))
				query = string.Concat(query, " ", condition);
			if (!string.IsNullOrEmpty(orderBy))
				query = string.Concat(query, " ", orderBy);
			if (closeQuery)
				query += ";";
			return query;
		}

		public string CreateSelectIdentityQuery()
		{
			return "SELECT @@IDENTITY;";
		}
		#endregion

		#region Insert queries
		public string CreateInsertQueryWithParameters(string tableName, params string[] parameters)
		{
			return CreateInsertQueryWithParameters(tableName, parameters, null); ;
		}

		public String CreateInsertQueryWithParameters(string tableName, string[] parameters, int numberOfRows)
		{
			return CreateInsertQueryWithParameters(tableName, parameters, numberOfRows, false);
		}

		public string CreateInsertQueryWithParameters(string tableName, string[] parameters, int numberOfRows, bool ignore)
		{
			return CreateInsertQueryWithParameters(tableName, parameters, null, numberOfRows, ignore);
		}

		public string CreateInsertQueryWithParameters(string tableName, string[] parameters, string condition, int numberOfRows, bool ignore)
		{
			string[][] pars = new string[numberOfRows][];
			for (int j = 0; j < numberOfRows; j++)
			{
				pars[j] = new string[parameters.Length];
				for (int i = 0; i < parameters.Length; i++)
					pars[j][i] = String.Concat("@", parameters[i], j.ToString());
			}
			return CreateInsertBaseQuery(tableName, parameters, pars, condition, ignore);
		}


		/// <summary>
		/// In this single-row form each placeholder is @ plus the column name with no index, unlike
		/// the multi-row overload.
		/// </summary>
		public String CreateInsertQueryWithParameters(string tableName, string[] parameters, string condition)
		{
			string[] pars = new string[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
				pars[i] = String.Concat("@", parameters[i]);
			return CreateInsertBaseQuery(tableName, parameters, pars, condition, false);
		}

		public string CreateInsertQuery(string tableName, string[] columnNames, object[] values)
		{
			return CreateInsertQuery(tableName, columnNames, values, null, false);
		}
		public string CreateInsertQuery(string tableName, string[] columnNames, object[] values, bool ignore)
		{
			return CreateInsertQuery(tableName, columnNames, values, null, ignore);
		}

		public string CreateInsertQuery(string tableName, string[] columnNames, object[] values, string condition)
		{
			return CreateInsertQuery(tableName, columnNames, values, condition, false);
		}
		/// <summary>
		/// Values are rendered one by one through ConvertValueToString, so strings arrive quoted
		/// and escaped and null becomes NULL. The columnNames and values arrays pair up by
		/// position.
		/// </summary>
		public String CreateInsertQuery(string tableName, string[] columnNames, object[] values, string condition, bool ignore)
		{
			string[] valueStrings = new string[values.Length];
			for (int i = 0; i < values.Length; i++)
				valueStrings[i] = ConvertValueToString(values[i]);
			return CreateInsertBaseQuery(tableName, columnNames, valueStrings, condition, ignore);
		}

		/// <summary>
		/// Wraps the single row in a jagged array so single-row and multi-row inserts share one
		/// builder.
		/// </summary>
		public string CreateInsertBaseQuery(String tableName, string[] columnNames, string[] values, string condition, bool ignore)
		{
			
			return CreateInsertBaseQuery(tableName, columnNames, new[]{values}, condition, ignore);
		}

		public string CreateInsertBaseQuery(string tableName, string[] columnNames, string[][] values, string condition, bool ignore)
		{
			string query = "INSERT ";
			// IGNORE is emitted only for MySQL; on other engines the ignore flag has no effect on
			// the text.
			if (ignore && DatabaseType == DatabaseType.MySql)
				query += "IGNORE ";
			query += string.Format("INTO {0} (", tableName);
			for (int i = 0; i < columnNames.Length; i++)
			{
				query += columnNames[i];
				if (i < columnNames.Length - 1)
					query += ", ";
			}
			query += ") VALUES ";

			// Each inner array becomes one parenthesised tuple, and tuples are separated by ", ".
			// Any condition text goes after the last tuple, just before the ';'.
			for (int j=0; j< values.Length; j++)
			{
				query += "(";
				for (int i = 0; i < values[j].Length; i++)
				{
					query += values[j][i];
					if (i < values[j].Length - 1)
						query += ", ";
				}
				query += ")";
				if (j < values.Length - 1)
					query += ", ";
			}

			if (!string.IsNullOrEmpty(condition))
				query = string.Concat(query, " ", condition);
			query += ";";
			return query;
		}

		/// <summary>
		/// This method adds its own ';' after selectQuery, so build the inner select with
		/// closeQuery false. For example, ("T", {"A"}, "SELECT A FROM S") gives "INSERT INTO T (A)
		/// SELECT A FROM S;".
		/// </summary>
		public string CreateInsertSelectQuery(string tableName, string[] parameters, string selectQuery)
		{
			string query = string.Format("INSERT INTO {0} (", tableName);
			for (int i = 0; i < parameters.Length; i++)
			{
				query += parameters[i];
				if (i < parameters.Length - 1)
					query += ", ";
			}
			query += ")";
			if (!string.IsNullOrEmpty(selectQuery))
				query = string.Concat(query, " ", selectQuery);
			query += ";";
			return query;
		}
		#endregion

		#region Update queries
		public string CreateUpdateQueryWithParameters(string tableName, KeyValuePair<string, string>[] columnNames_Parameters)
		{
			return CreateUpdateQueryWithParameters(tableName, columnNames_Parameters, null);
		}

		public string CreateUpdateQueryWithParameters(string tableName, KeyValuePair<string, string>[] columnNames_Parameters, string condition)
		{
			List<KeyValuePair<String, String>> columnNames_Values = new List<KeyValuePair<string, string>>();
			for (int i = 0; i < columnNames_Parameters.Length; i++)
			{
				// A null value means the parameter named after the column. So ("Age", null) gives
				// Age=@Age, while ("Age", "@newAge") gives Age=@newAge.
				string value = columnNames_Parameters[i].Value ?? "@" + columnNames_Parameters[i].Key;
				columnNames_Values.Add(new KeyValuePair<string, string>(columnNames_Parameters[i].Key, value));
			}
			return CreateUpdateBaseQuery(tableName, columnNames_Values.ToArray(), condition);
		}

		public string CreateUpdateQueryWithParameters(string tableName, string[] columnNames, string condition)
		{
			// Each column gets the parameter named after it: {"Age"} gives Age=@Age.
			List<KeyValuePair<string, string>> columnNames_Parameters = new List<KeyValuePair<string, string>>();
			foreach (string columnName in columnNames)
				columnNames_Parameters.Add(new KeyValuePair<string, string>(columnName, null));
			return CreateUpdateQueryWithParameters(tableName, columnNames_Parameters.ToArray(), condition);
		}

		/// <summary>
		/// Each object becomes a literal through ConvertValueToString. For example, ("Name",
		/// "O'Hara") on SQL Server becomes Name='O''Hara'.
		/// </summary>
		public string CreateUpdateQuery(string tableName, KeyValuePair<string, object>[] columnNames_Values, string condition)
		{
			List<KeyValuePair<String, String>> _columnNames_Values = new List<KeyValuePair<string, string>>();
			for (int i = 0; i < columnNames_Values.Length; i++)
				_columnNames_Values.Add(new KeyValuePair<string, string>(columnNames_Values[i].Key, ConvertValueToString(columnNames_Values[i].Value)));
			return CreateUpdateBaseQuery(tableName, _columnNames_Values.ToArray(), condition);
		}

		public string CreateUpdateQuery(string tableName, KeyValuePair<string, object>[] columnNames_Values)
		{
			return CreateUpdateQuery(tableName, columnNames_Values, null);
		}

		public String CreateUpdateQuery(string tableName, string[] columnNames, object[] values, string condition)
		{
			string[] valueStrings = new string[values.Length];
			for (int i = 0; i < values.Length; i++)
				valueStrings[i] = ConvertValueToString(values[i]);
			return CreateUpdateBaseQuery(tableName, columnNames, valueStrings, condition);
		}

		public String CreateUpdateQuery(string tableName, string[] columnNames, object[] values)
		{
			return CreateUpdateQuery(tableName, columnNames, values, null);
		}

		public string CreateUpdateBaseQuery(string tableName, KeyValuePair<String, String>[] columnNames_Values, string condition)
		{
			string query = string.Format("UPDATE {0} SET ", tableName);
			for (int i = 0; i < columnNames_Values.Length; i++)
			{
				query = query + columnNames_Values[i].Key + "=" + columnNames_Values[i].Value;
				if (i < columnNames_Values.Length - 1)
					query += ", ";
			}
			if (!string.IsNullOrEmpty(condition))
				query = string.Concat(query, " ", condition);
			query += ";";
			return query;
		}

		/// <summary>
		/// The loop runs over columnNames, so values needs at least as many entries, matched by
		/// position; extra values are ignored.
		/// </summary>
		public string CreateUpdateBaseQuery(string tableName, string[] columnNames, string[] values, string condition)
		{
			List<KeyValuePair<String, String>> columnNames_Values = new List<KeyValuePair<string, string>>();
			for (int i = 0; i < columnNames.Length; i++)
				columnNames_Values.Add(new KeyValuePair<string, string>(columnNames[i], values[i]));
			return CreateUpdateBaseQuery(tableName, columnNames_Values.ToArray(), condition);
		}
		#endregion

		#region Join queries
		public string CreateFullJoinQuery(string tableName1, string tableName2, string onField)
		{
			return CreateJoinQuery(tableName1, "FULL JOIN", tableName2, onField);
		}
		public string CreateRightJoinQuery(string tableName1, string tableName2, string onField)
		{
			return CreateJoinQuery(tableName1, "RIGHT JOIN", tableName2, onField);
		}
		public string CreateLeftJoinQuery(string tableName1, string tableName2, string onField)
		{
			return CreateJoinQuery(tableName1, "LEFT JOIN", tableName2, onField);
		}
		public string CreateInnerJoinQuery(string tableName1, string tableName2, string onField)
		{
			return CreateJoinQuery(tableName1, "INNER JOIN", tableName2, onField);
		}

		/// <summary>
		/// Returns a bare table expression, e.g. ("A", "LEFT JOIN", "B", "A.Id = B.AId") gives "A
		/// LEFT JOIN B ON A.Id = B.AId", which can be used as the table argument of
		/// CreateSelectQuery. onField is the whole ON expression, not a single column.
		/// </summary>
		public string CreateJoinQuery(string tableName1, string joinField, string tableName2, string onField)
		{
			return tableName1 + " " + joinField + " " + tableName2 + " ON " + onField;
		}
		#endregion

		#region Conditions
		[Obsolete("Too limited. Use equals conditions with parameter and combine them with CombineConditions.")]
		public string CreateCondition(string[] parameters)
		{
			// Every name is compared to the parameter of the same name, all inside one pair of
			// parentheses, e.g. {"A","B"} gives "WHERE (A = @A AND B = @B)".
			string condition = "WHERE (";
			for (int i = 0; i < parameters.Length; i++)
			{
				condition = condition + parameters[i] + " = @" + parameters[i];

				if (i < parameters.Length - 1)
					condition += " AND ";
			}
			condition += ")";
			return condition;
		}

		public string CreateConditionWithInWithParameters(string columnName, string[] parameterNames)
		{
			return CreateConditionWithInWithParameters(columnName, parameterNames, false, true);
		}

		public string CreateConditionWithInWithParameters(string columnName, int numberOfParameters, bool isNot = false, bool addCondition = true)
		{
			// Parameters @column0 … @column(n-1), as CreateParameterList names them.
			return CreateConditionWithInWithParameters(columnName, new string[numberOfParameters], isNot, addCondition);
		}

		public string CreateConditionWithInWithParameters(string tableName, string columnName, string[] parameterNames, bool isNot, bool addCondition)
		{
			// The column is qualified with the table; the generated parameter names are not.
			string[] names = new string[parameterNames.Length];
			for (int i = 0; i < parameterNames.Length; i++)
				names[i] = parameterNames[i] ?? ("@" + columnName + i);
			return CreateConditionWithInWithParameters(tableName + "." + columnName, names, isNot, addCondition);
		}

		public string CreateConditionWithInWithParameters(string columnName, string[] parameterNames, bool isNot = false, bool addCondition = true)
		{
			string valuesString = "";
			for (int i = 0; i < parameterNames.Length; i++)
			{
				if (parameterNames[i] == null)
					valuesString += ("@" + columnName + i);
				else
					valuesString += parameterNames[i];
				if (i < parameterNames.Length - 1)
					valuesString += " , ";

			}
			return CreateConditionWithIn(columnName, valuesString, isNot, addCondition);
		}

		public string CreateConditionWithIn(String columnName, object[] values)
		{
			return CreateConditionWithIn(columnName, values, false, true);
		}

		public string CreateConditionWithIn(String columnName, object[] values, bool isNot)
		{
			return CreateConditionWithIn(columnName, values, isNot, true);
		}

		/// <summary>
		/// Null or empty values return null instead of an IN clause, and CombineConditions then
		/// skips it. Each value goes through ConvertValueToString, so on SQL Server "Id" with {1,
		/// "a"} gives "WHERE Id  IN  (1 , 'a')".
		/// </summary>
		public string CreateConditionWithIn(string columnName, object[] values, bool isNot, bool includeWhere)
		{
			if (values == null || values.Length == 0)
				return null;
			string condition = "";
			for (int i = 0; i < values.Length; i++)
			{
				condition += ConvertValueToString(values[i]);
				if (i < values.Length - 1)
					condition += " , ";
			}
			return CreateConditionWithIn(columnName, condition, isNot, includeWhere);
		}

		/// <summary>
		/// A call with a column, a string and at most isNot binds here, not to the four-argument
		/// overload that takes raw value text.
		/// </summary>
		public string CreateConditionWithIn(string columnName, string subquery, bool isNot = false)
		{
			// A subquery inside IN (…) must not end in ';'.
			return CreateConditionWithIn(columnName, subquery == null ? null : subquery.Trim().TrimEnd(';'), isNot, true);
		}

		public string CreateConditionWithIn(String columnName, string values, bool isNot, bool includeWhere)
		{
			string condition = null;
			// A null list yields null, so the result can go straight into CombineConditions and be
			// skipped there.
			if (values == null)
				return condition;
			string conditionValue = "(" + values + ")";
			condition = CreateCondition(columnName, " IN ", conditionValue, isNot, includeWhere);
			return condition;
		}

		public String CreateEqualsConditionWithParameter(String columnName, String parameter, bool isNot, bool includeWhere)
		{
			return CreateConditionWithParameter(columnName, " = ", parameter, isNot, includeWhere);
		}
		/// <summary>
		/// ignoreNull false compares null-safe, so a null parameter matches a NULL column.
		/// forceUsingNamedParameters keeps the named parameter; every form here uses named ones.
		/// </summary>
		public String CreateEqualsConditionWithParameter(String columnName, String parameter = null, bool isNot = false, bool addCondition = true, bool ignoreNull = true, bool forceUsingNamedParameters = false)
		{
			if (ignoreNull)
				return CreateEqualsConditionWithParameter(columnName, parameter, isNot, addCondition);
			string parameterName = parameter ?? ("@" + columnName);
			// Example: column "Name" with a null parameter gives "Name <=> @Name" on MySQL and
			// "(Name = @Name OR (Name IS NULL AND @Name IS NULL))" elsewhere. The outer
			// parentheses keep a leading NOT covering the whole OR.
			string nullSafe = DatabaseType == DatabaseType.MySql
				? string.Format("{0} <=> {1}", columnName, parameterName)
				: string.Format("({0} = {1} OR ({0} IS NULL AND {1} IS NULL))", columnName, parameterName);
			return (addCondition ? "WHERE " : "") + (isNot ? "NOT " : "") + nullSafe;
		}
		public String CreateEqualsConditionWithParameter(String columnName, String parameter, bool isNot)
		{
			return CreateEqualsConditionWithParameter(columnName, parameter, isNot, true);
		}
		public String CreateEqualsConditionWithParameter(String columnName, String parameter)
		{
			return CreateEqualsConditionWithParameter(columnName, parameter, false, true);
		}

		/// <summary>
		/// The value is rendered as a literal, e.g. ("Active", true) on SQL Server gives "WHERE
		/// Active  =  1".
		/// </summary>
		public String CreateEqualsCondition(String columnName, object value, bool isNot, bool includeWhere)
		{
			return CreateConditionWithObject(columnName, " = ", value, isNot, includeWhere);
		}
		public String CreateEqualsCondition(String columnName, object value, bool isNot)
		{
			return CreateEqualsCondition(columnName, value, isNot, true);
		}
		public String CreateEqualsCondition(String columnName, object value)
		{
			return CreateEqualsCondition(columnName, value, false);
		}

		public String CreateIsSmallerConditionWithParameter(String columnName, String parameter, bool isNot, bool includeWhere)
		{
			return CreateConditionWithParameter(columnName, " < ", parameter, isNot, includeWhere);
		}
		public String CreateIsSmallerConditionWithParameter(String columnName, String parameter, bool isNot)
		{
			return CreateIsSmallerConditionWithParameter(columnName, parameter, isNot, true);
		}
		public String CreateIsSmallerConditionWithParameter(String columnName, String parameter)
		{
			return CreateIsSmallerConditionWithParameter(columnName, parameter, false, true);
		}

		public String CreateIsSmallerCondition(String columnName, object value, bool isNot, bool includeWhere)
		{
			return CreateConditionWithObject(columnName, " < ", value, isNot, includeWhere);
		}
		public String CreateIsSmallerCondition(String columnName, object value, bool isNot)
		{
			return CreateIsSmallerCondition(columnName, value, isNot, true);
		}
		public String CreateIsSmallerCondition(String columnName, object value)
		{
			return CreateIsSmallerCondition(columnName, value, false);
		}

		public string CreateConditionWithParameter(string columnName, string _operator, string parameter, bool isNot, bool includeWhere)
		{
			string parameterName = parameter ?? ("@" + columnName);

			return CreateCondition(columnName, _operator, parameterName, isNot, includeWhere);
		}

		public string CreateConditionWithObject(string columnName, string _operator, object value, bool isNot, bool includeWhere)
		{
			string valueString = ConvertValueToString(value);

			return CreateCondition(columnName, _operator, valueString, isNot, includeWhere);
		}

		/// <summary>
		/// condition starts as null, and += on null yields only the appended text, so with both
		/// flags false the result starts at the column. The operators arrive already padded (" =
		/// "), so the output has two spaces on each side, e.g. isNot and includeWhere with "Age", "
		/// &lt; ", "18" give "WHERE NOT Age  &lt;  18".
		/// </summary>
		public string CreateCondition(string columnName, string _operator, string value, bool isNot, bool includeWhere)
		{
			string condition = null;
			if (includeWhere)
				condition += "WHERE ";
			if (isNot)
				condition += "NOT ";
			condition = condition + columnName + " " + _operator + " " + value;
			return condition;
		}

		/// <summary>
		/// Null and empty entries are skipped without leaving a dangling AND/OR. If every entry is
		/// empty, the result is null. Entries may or may not carry WHERE; the result has one WHERE
		/// in front.
		/// </summary>
		public string CombineConditions(List<string> conditions, bool isAnd = true)
		{
			string condition = null;
			if (conditions == null || conditions.Count == 0)
				return condition;
			bool first = true;
			foreach (string newCondition in conditions)
			{
				if (!String.IsNullOrEmpty(newCondition))
				{
					if (first)
					{
						first = false;
					}
					else
					{
						if (isAnd)
							condition = condition + " AND ";
						else
							condition = condition + " OR ";
					}
					// Each part may carry its own WHERE; the combined condition has one in front.
					string part = newCondition.Trim();
					// Trimming happens before the check so leading spaces do not hide a WHERE;
					// Substring(6) removes exactly "WHERE ".
					if (part.StartsWith("WHERE ", StringComparison.OrdinalIgnoreCase))
						part = part.Substring(6);
					condition = condition + part;
				}
			}
			// Example: {"WHERE A  =  1", null, "B  =  2"} with isAnd gives "WHERE A  =  1 AND B  =
			// 2". Parts are joined without added parentheses, so a part holding its own OR needs
			// them before it is ANDed with others.
			return condition == null ? null : "WHERE " + condition;
		}
		#endregion

		#region Other queries
		/// <summary>
		/// A Value of true means ascending. For example, {("Name", true), ("Id", false)} gives
		/// "ORDER BY Name ASC , Id DESC ", ready for the orderBy argument of CreateSelectQuery. A
		/// null or empty list returns null, so no ORDER BY is added.
		/// </summary>
		public string OrderBy(List<KeyValuePair<string, bool>> columnNames)
		{
			if (columnNames == null || columnNames.Count == 0)
				return null;

			string query = "ORDER BY ";
			for (int i = 0; i < columnNames.Count; i++)
			{
				query += columnNames[i].Key;
				if (columnNames[i].Value)
					query += " ASC ";
				else
					query += " DESC ";
				if (i != columnNames.Count - 1)
					query += ", ";
			}
			return query;
		}

		public String CreateIsNullQuery(String parameter)
		{
			if (DatabaseType == DatabaseType.MySql)
				return string.Format("IFNULL({0})", parameter);
			else
				return string.Format("ISNULL({0})", parameter);

		}
		#endregion

		#region Create tables
		public String CreateDropTableQuery(string tableName)
		{
			String query = null;
			// SQL Server first looks the name up in INFORMATION_SCHEMA.TABLES, and MySQL uses IF
			// EXISTS, so both pass over a missing table; the Access form is a plain DROP. A
			// DatabaseType not listed here returns null.
			switch (DatabaseType)
			{
				case DatabaseType.Access:
				case DatabaseType.Access2007:
					query = string.Format("drop table {0};", tableName);
					break;
				case DatabaseType.MsSql:
					query = string.Format("IF EXISTS(SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = '{0}') DROP TABLE {0};", tableName);
					break;
				case DatabaseType.MySql:
					query = string.Format("drop table if exists {0};", tableName);
					break;
			}

			return query;
		}
		public string CreateTableQuery(string tableName, string[] columns)
		{
			return CreateTableQuery(tableName, columns, null);
		}

		public string CreateTableQuery(string tableName, string[] columns, string[] constraints)
		{
			string query = null;
			// Null or empty columns return null instead of a statement.
			if (columns == null || columns.Length == 0)
				return query;

			switch (DatabaseType)
			{
				case DatabaseType.Access:
				case DatabaseType.Access2007:
					query = string.Format("CREATE TABLE {0} (", tableName);
					break;
				case DatabaseType.MsSql:
					query = string.Format("CREATE TABLE {0} (", tableName);
					break;
				case DatabaseType.MySql:
					query = string.Format("create table if not exists {0} (", tableName);
					break;
			}
			// Columns come first, then each constraint after ", ". For example, on MySQL {"Id
			// int"} with {"CONSTRAINT uq UNIQUE(Id)"} gives "create table if not exists T (Id int,
			// CONSTRAINT uq UNIQUE(Id));".
			for (int i = 0; i < columns.Length; i++)
			{
				query = query + columns[i];
				if (i < columns.Length - 1)
					query = query + ", ";
			}
			if (constraints != null)
				for (int i = 0; i < constraints.Length; i++)
				{
					query = query + ", ";
					query = query + constraints[i];
				}
			query = query + ");";
			return query;
		}

		public string AlterTableConstraintQuery(string tableName, string constraint, AlterTableType alterTableType)
		{
			// With a null constraint, or a type other than Add or Drop, only "ALTER TABLE name;"
			// is returned. Otherwise the constraint text follows ADD or DROP verbatim.
			string query = string.Format("ALTER TABLE {0}", tableName);
			if (constraint != null)
				switch (alterTableType)
				{
					case AlterTableType.Add:
						query = query + " ADD " + constraint;
						break;
					case AlterTableType.Drop:
						query = query + " DROP " + constraint;
						break;
				}
			query += ";";
			return query;
		}

		public string AlterTableColumnQuery(string tableName, string column, AlterTableType alterTableType)
		{
			// Each AlterTableType adds one keyword, followed by the column text verbatim, so for
			// Add the text carries the full definition, e.g. from CreateColumn. A null column
			// leaves just "ALTER TABLE name;".
			string query = string.Format("ALTER TABLE {0}", tableName);
			if (column != null)
				switch (alterTableType)
				{
					case AlterTableType.Add:
						query = query + " ADD " + column;
						break;
					case AlterTableType.Drop:
						query = query + " DROP COLUMN " + column;
						break;
					case AlterTableType.Alter:
						query = query + " ALTER COLUMN " + column;
						break;
					case AlterTableType.Modify:
						query = query + " MODIFY COLUMN " + column;
						break;
					case AlterTableType.Change:
						query = query + " CHANGE COLUMN " + column;
						break;
				}
			query += ";";
			return query;
		}

		public string CreateColumn(System.Data.DbType type, string name, bool isNullable, string foreignKey, string foreignKeyTable)
		{
			return CreateColumn(type, name, isNullable, 0, false, false, foreignKey, foreignKeyTable);
		}
		public string CreateColumn(System.Data.DbType type, string name, bool isNullable)
		{
			return CreateColumn(type, name, isNullable, 0, false, false, null, null);
		}

		public string CreateColumn(System.Data.DbType type, string name, bool isNullable, bool autoIncrement)
		{
			return CreateColumn(type, name, isNullable, 0, autoIncrement, false, null, null);
		}

		public string CreateColumn(System.Data.DbType type, string name, bool isNullable, bool autoIncrement, bool isPrimaryKey)
		{
			return CreateColumn(type, name, isNullable, 0, autoIncrement, isPrimaryKey, null, null);
		}

		public string CreateColumn(System.Data.DbType type, string name, bool isNullable, int length)
		{
			return CreateColumn(type, name, isNullable, length, false, false, null, null);
		}
		public string CreateColumn(System.Data.DataColumn dataColumn)
		{
			return CreateColumn(dataColumn, false);
		}
		public string CreateColumn(System.Data.DataColumn dataColumn, bool isPrimaryKey)
		{
			return CreateColumn(dataColumn, isPrimaryKey, null, null);
		}
		/// <summary>
		/// The type comes from TypeToDbType, so a string column maps to StringFixedLength and its
		/// MaxLength chooses varchar or the long-text type; a DataColumn's default MaxLength of -1
		/// gives the long-text type. AllowDBNull becomes isNullable and AutoIncrement is copied.
		/// </summary>
		public string CreateColumn(System.Data.DataColumn dataColumn, bool isPrimaryKey, string foreignKey, string foreignKeyTable)
		{
			System.Data.DbType dbType = TypeToDbType(dataColumn.DataType);
			return CreateColumn(dbType, dataColumn.ColumnName, dataColumn.AllowDBNull, dataColumn.MaxLength, dataColumn.AutoIncrement, isPrimaryKey, foreignKey, foreignKeyTable);
		}
		/// <summary>
		/// Example: (Int32, "Id", false, 0, true, true, null, null) on MySQL gives "Id int
		/// AUTO_INCREMENT NOT NULL PRIMARY KEY". length is read only for the string types.
		/// REFERENCES is added only when foreignKey and foreignKeyTable are both non-empty, e.g.
		/// nullable ("CustomerId", "Id", "Customer") gives "CustomerId int REFERENCES
		/// Customer(Id)".
		/// </summary>
		public string CreateColumn(System.Data.DbType type, string name, bool isNullable, int length, bool autoIncrement, bool isPrimaryKey, string foreignKey, string foreignKeyTable)
		{
			string query = "";
			switch (type)
			{
				case DbType.Int32:
					query = "int";
					break;
				case DbType.Int64:
					switch (DatabaseType)
					{
						case DatabaseType.Access:
						case DatabaseType.Access2007:
							query = "Double";
							break;

						case DatabaseType.MsSql:
							query = "bigint";
							break;
						case DatabaseType.MySql:
							query = "BIGINT";
							break;
					}
					break;
				case DbType.String:
				case DbType.StringFixedLength:
					// Lengths from 1 to 255 become varchar(length); 0 or -1 (unlimited) or anything
					// over 255 maps to the engine's long-text type. For example, length 100 gives
					// varchar(100) and length 1000 gives text on SQL Server.
					if (length <= 0 || length > 255)
						switch (DatabaseType)
						{
							case DatabaseType.Access:
							case DatabaseType.Access2007:
								query = "memo";
								break;
							case DatabaseType.MsSql:
								query = "text";
								break;
							case DatabaseType.MySql:
								query = "mediumtext";
								break;
						}
					else
						query = String.Format("varchar({0})", length);
					break;
				case DbType.Boolean:
					switch (DatabaseType)
					{
						case DatabaseType.Access:
						case DatabaseType.Access2007:
							query = "yesno";
							break;
						case DatabaseType.MsSql:
							query = "bit";
							break;
						case DatabaseType.MySql:
							query = "tinyint";
							break;
					}
					break;
				case System.Data.DbType.DateTime:
					query = "DateTime";
					break;
				case DbType.Int16:
					query = "smallint";
					break;
				case DbType.Double:
					query = DatabaseType == DatabaseType.MsSql ? "float" : "Double";
					break;
				case DbType.Decimal:
					// Decimals get precision 18 and scale 4 on the two server engines, so stored
					// values keep four decimal places; Access uses currency.
					query = DatabaseType == DatabaseType.MySql || DatabaseType == DatabaseType.MsSql ? "decimal(18,4)" : "currency";
					break;
			}
			string returnQuery = String.Format("{0} {1}", name, query);
			if (autoIncrement)

				switch (DatabaseType)
				{
					case DatabaseType.Access:
					case DatabaseType.Access2007:
						returnQuery = returnQuery + " identity(1,1)";
						break;
					case DatabaseType.MsSql:
						returnQuery = returnQuery + " identity(1,1)";
						break;
					case DatabaseType.MySql:
						returnQuery = returnQuery + " AUTO_INCREMENT";
						break;
				}
			// Modifier order is fixed as type, then auto-increment, then NOT NULL, then PRIMARY
			// KEY, then REFERENCES.
			if (!isNullable)
				returnQuery = returnQuery + " NOT NULL";
			if (isPrimaryKey)
				returnQuery = returnQuery + " PRIMARY KEY";
			if (!String.IsNullOrEmpty(foreignKey) && !String.IsNullOrEmpty(foreignKeyTable))
				returnQuery = returnQuery + String.Format(" REFERENCES {0}({1})", foreignKeyTable, foreignKey);
			return returnQuery;
		}

		/// <summary>
		/// Example: ("uq_user", "Email", "Tenant") gives "CONSTRAINT uq_user UNIQUE(Email,
		/// Tenant)", usable in the constraints of CreateTableQuery or with
		/// AlterTableConstraintQuery and Add.
		/// </summary>
		public string CreateUniqueConstraintQuery(string constraintName, params string[] columns)
		{
			return CreateConstraintQuery(constraintName, "UNIQUE", columns);
		}

		public string CreateNotNullConstraintQuery(string constraintName, string[] columns)
		{
			return CreateConstraintQuery(constraintName, "NOT NULL", columns);
		}

		public string CreateConstraintQuery(string constraintName, string constraintType, string[] columns)
		{
			string query = "CONSTRAINT " + constraintName + " " + constraintType;
			// Null columns omit the parentheses entirely and return just "CONSTRAINT name TYPE".
			if (columns != null)
			{
				query = query + "(";
				for (int i = 0; i < columns.Length; i++)
				{
					query = query + columns[i];
					if (i < columns.Length - 1)
						query = query + ", ";
				}
				query = query + ")";
			}
			return query;
		}
		#endregion

		#endregion

		#region private


		/// <summary>
		/// Matches on the type's full name; a type not listed here returns DbType.Object. String
		/// maps to StringFixedLength, which takes the same branch in CreateColumn as String.
		/// </summary>
		private static System.Data.DbType TypeToDbType(System.Type T)
		{
			switch (T.FullName)
			{
				case "System.Int64":
					return System.Data.DbType.Int64;
				case "System.Int32":
					return System.Data.DbType.Int32;
				case "System.Int16":
					return System.Data.DbType.Int16;
				case "System.Decimal":
					return System.Data.DbType.Decimal;
				case "System.Double":
					return System.Data.DbType.Double;
				case "System.Boolean":
					return System.Data.DbType.Boolean;
				case "System.String":
					return System.Data.DbType.StringFixedLength;
				case "System.DateTime":
					return System.Data.DbType.DateTime;
				default:
					return System.Data.DbType.Object;
			}
		}


		/// <summary>
		/// Turns a value into literal SQL text for the current engine. On MySQL strings are escaped
		/// by MySqlHelper.EscapeString; on other engines each single quote is doubled. Booleans
		/// become 1 or 0 only on SQL Server. Other values use Convert.ToString with the invariant
		/// culture, so 3.5 is "3.5" in every locale, and null becomes the bare word NULL.
		/// </summary>
		private string ConvertValueToString(object value)
		{
			string ret;
			if (value is String)
			{
				if (DatabaseType == DatabaseType.MySql)
					ret = "'" + MySqlHelper.EscapeString(value as String) + "'";
				else
					ret = "'" + ((string)value).Replace("'", "''") + "'";
			}
			else if (value is DateTime)
			{
				DateTime valueDate = (DateTime)value;
				// SQL Server gets ISO 8601 text, which does not depend on the session's date
				// format. Elsewhere date parts are not zero-padded, so 5 March 2021 09:07:03 becomes '2021-3-5
				// 9:7:3'. Access wraps dates in # instead of quotes, and milliseconds are dropped.
				if (DatabaseType == DatabaseType.MsSql)
					ret = "'" + valueDate.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss", CultureInfo.InvariantCulture) + "'";
				else if (DatabaseType == DatabaseType.MySql)
					ret = String.Format("'{0}-{1}-{2} {3}:{4}:{5}'", valueDate.Year, valueDate.Month, valueDate.Day, valueDate.Hour, valueDate.Minute, valueDate.Second);
				else
					ret = String.Format("#{0}-{1}-{2} {3}:{4}:{5}#", valueDate.Year, valueDate.Month, valueDate.Day, valueDate.Hour, valueDate.Minute, valueDate.Second);
			}
			else if (value is bool && DatabaseType == DatabaseType.MsSql)
				ret = (bool)value ? "1" : "0";
			else
				ret = value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : "NULL";

			return ret;
		}

		#endregion
	}
}
