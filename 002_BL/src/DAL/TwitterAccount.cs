using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace DAL
{
    /// <summary>
    /// The Twitter accounts (with their access tokens) that Twitter sources read through.
    /// </summary>
    [ComVisible(false)]
    public static class TwitterAccount
    {
        public static List<DTO.TwitterAccount> GetAllOrderByAccountName()
        {
            // No id is passed, so GetList adds no parameter, and the text must name none.
            return GetList("SELECT [ID], [AccountName], [AccessToken], [AccessTokenSecret] FROM [TwitterAccount] ORDER BY [AccountName]", null);
        }

        /// <summary>
        /// Returns null when there is no account with this id.
        /// </summary>
        public static DTO.TwitterAccount GetById(int id)
        {
            List<DTO.TwitterAccount> list = GetList("SELECT [ID], [AccountName], [AccessToken], [AccessTokenSecret] FROM [TwitterAccount] WHERE [ID] = @par1", id);
            // ID picks out a single row, so only the first entry of the list is returned.
            return list.Count == 0 ? null : list[0];
        }

        /// <summary>
        /// Updates the account, or inserts it (and sets its new Id) when its Id is not in the table.
        /// </summary>
        public static void Save(DTO.TwitterAccount twitterAccount)
        {
            // An Id of zero or less counts as new without a query. GetById opens its own context,
            // so this lookup runs apart from the write below.
            bool exists = twitterAccount.Id > 0 && GetById(twitterAccount.Id) != null;
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                // Both texts use @par1 to @par3 for the same three columns. Only the update adds
                // @par4 for the ID.
                using (DbCommand cmd = dbContext.CreateDbCommand(exists
                    ? "UPDATE [TwitterAccount] SET [AccountName] = @par1, [AccessToken] = @par2, [AccessTokenSecret] = @par3 WHERE [ID] = @par4"
                    : "INSERT INTO [TwitterAccount] ([AccountName], [AccessToken], [AccessTokenSecret]) VALUES (@par1, @par2, @par3)"))
                {
                    cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.String, false, twitterAccount.AccountName));
                    cmd.Parameters.Add(dbContext.CreateParameter("par2", DbType.String, true, twitterAccount.AccessToken));
                    cmd.Parameters.Add(dbContext.CreateParameter("par3", DbType.String, true, twitterAccount.AccessTokenSecret));
                    if (exists)
                        cmd.Parameters.Add(dbContext.CreateParameter("par4", DbType.Int32, false, twitterAccount.Id));
                    try
                    {
                        cmd.ExecuteNonQuery();
                        // An update keeps the Id. Only an insert takes the new identity, read on
                        // the same context right after it.
                        if (!exists)
                            twitterAccount.Id = dbContext.GetIdentity();
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Only Id is used. Sources that point at the account are not changed here;
        /// GetFirstUsageInfoByTwitterAccount reports the first of them.
        /// </summary>
        public static void Delete(DTO.TwitterAccount twitterAccount)
        {
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand("DELETE FROM [TwitterAccount] WHERE [ID] = @par1"))
                {
                    cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, twitterAccount.Id));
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

        /// <summary>
        /// Names the first job and transformation whose source uses the account, e.g.
        /// "job 'News', transformation 'Tweets'"; an empty string when no source uses it.
        /// </summary>
        public static string GetFirstUsageInfoByTwitterAccount(DTO.TwitterAccount twitterAccount)
        {
            // Sorting by job name, then transformation name, makes the reported usage the
            // alphabetically first one, the same on every call.
            const string sqlCmd = "SELECT Job.JobName, Transformation.TransformationName FROM (Source INNER JOIN Transformation ON Source.TransformationID = Transformation.ID) INNER JOIN Job ON Transformation.JobID = Job.ID WHERE Source.TwitterAccountID = @par1 ORDER BY Job.JobName, Transformation.TransformationName";
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand(sqlCmd))
                {
                    cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, twitterAccount.Id));
                    try
                    {
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            // An account that no source uses gives an empty string, not null.
                            if (!reader.Read())
                                return "";
                            return "job '" + dbContext.GetString(reader["JobName"]) + "', transformation '" + dbContext.GetString(reader["TransformationName"]) + "'";
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
        }

        private static List<DTO.TwitterAccount> GetList(string sqlCmd, int? id)
        {
            List<DTO.TwitterAccount> list = new List<DTO.TwitterAccount>();
            using (DbContext dbContext = DataBaseSupport.CreateDbContext())
            {
                using (DbCommand cmd = dbContext.CreateDbCommand(sqlCmd))
                {
                    if (id.HasValue)
                        cmd.Parameters.Add(dbContext.CreateParameter("par1", DbType.Int32, false, id.Value));
                    try
                    {
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                list.Add(new DTO.TwitterAccount
                                {
                                    Id = dbContext.GetInt(reader["ID"]),
                                    AccountName = dbContext.GetString(reader["AccountName"]),
                                    AccessToken = dbContext.GetString(reader["AccessToken"]),
                                    AccessTokenSecret = dbContext.GetString(reader["AccessTokenSecret"])
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(ex.Message, ex);
                    }
                }
            }
            return list;
        }
    }
}
