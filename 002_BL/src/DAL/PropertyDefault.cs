using System;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace DAL
{
    /// <summary>
    /// The saved default value of each filter property. The table has no ID column: a row is
    /// known by its FilterDefName and PropertyDefName.
    /// </summary>
    [ComVisible(false)]
    public static class PropertyDefault
    {
        /// <summary>
        /// Returns null when no default is saved for this filter and property.
        /// </summary>
        public static DTO.PropertyDefault GetByKeys(string filterDefName, string propertyDefName, DbContext dbContext)
        {
            // The caller's context is used and not disposed here, so Save can look up and write on
            // one context.
            using (DbCommand cmd = dbContext.CreateDbCommand("SELECT [FilterDefName], [PropertyDefName], [DefaultValue] FROM [PropertyDefault] WHERE [FilterDefName] = @par1 AND [PropertyDefName] = @par2"))
            {
                cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.String, false, filterDefName));
                cmd.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, false, propertyDefName));
                try
                {
                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        // Only the first row is read, because FilterDefName and PropertyDefName
                        // together act as the key.
                        if (!reader.Read())
                            return null;
                        return new DTO.PropertyDefault
                        {
                            FilterDefName = dbContext.GetString(reader["FilterDefName"]),
                            PropertyDefName = dbContext.GetString(reader["PropertyDefName"]),
                            DefaultValue = dbContext.GetMemo(reader["DefaultValue"])
                        };
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }

        public static void Save(DTO.PropertyDefault dtoPropertyDefault)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                // This overload opens its own context and disposes it when done.
                Save(dtoPropertyDefault, dbContext);
            }
        }

        /// <summary>
        /// Updates the saved default of the pair, or inserts it when there is none yet.
        /// </summary>
        public static void Save(DTO.PropertyDefault dtoPropertyDefault, DbContext dbContext)
        {
            // Both texts take DefaultValue as @par1 and the two names as @par2 and @par3. That
            // lets the same three parameters below serve either branch, so keep that order when
            // editing one of them.
            string sqlCmd = GetByKeys(dtoPropertyDefault.FilterDefName, dtoPropertyDefault.PropertyDefName, dbContext) == null
                ? "INSERT INTO [PropertyDefault] ([DefaultValue], [FilterDefName], [PropertyDefName]) VALUES (@par1, @par2, @par3)"
                : "UPDATE [PropertyDefault] SET [DefaultValue] = @par1 WHERE [FilterDefName] = @par2 AND [PropertyDefName] = @par3";
            using (DbCommand cmd = dbContext.CreateDbCommand(sqlCmd))
            {
                cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.String, true, dtoPropertyDefault.DefaultValue));
                cmd.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, false, dtoPropertyDefault.FilterDefName));
                cmd.Parameters.Add(dbContext.CreateParameter("par3", DbType.String, false, dtoPropertyDefault.PropertyDefName));
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(ex.Message, ex);
                }
            }
        }

        public static void DeleteAll()
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                // This removes the saved defaults of every filter, not of one.
                using (DbCommand cmd = dbContext.CreateDbCommand("DELETE FROM [PropertyDefault]"))
                {
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
        }
    }
}
