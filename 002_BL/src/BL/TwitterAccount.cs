/*
 * Business layer for Twitter accounts that hands storage to DAL.TwitterAccount. Only Delete adds
 * its own rule: it either clears references to the account or refuses while the account is in use.
 */
using System;
using System.Collections.Generic;
using DTO.Enums;

namespace BL
{
    public static class TwitterAccount
    {

        public static List<DTO.TwitterAccount> GetAllOrderByAccountName()
        {
            return DAL.TwitterAccount.GetAllOrderByAccountName();
        }

        public static void Save(DTO.TwitterAccount twitterAccount)
        {
            DAL.TwitterAccount.Save(twitterAccount);
        }

        public static void Delete(DTO.TwitterAccount twitterAccount, bool setNull)
        {
            if (setNull)
            {
                // With setNull, references held by sources are reset first, so the delete goes
                // ahead even for an account that is in use.
                Source.ResetTwitterAccount(twitterAccount);
            }
            else
            {
                string usageInfo = GetUsageInfo(twitterAccount);
                // A non-blank usage text means the account is referenced; the exception carries
                // that text and skips the delete.
                if (!Cylerio.CommonLibrary.Extensions.Extensions.IsNullOrBlanc(usageInfo))
                {
                    throw new ApplicationException("This Twitter account cannot be deleted because it is in use (" + usageInfo + ").");
                }
            }
            DAL.TwitterAccount.Delete(twitterAccount);
        }

        public static DTO.TwitterAccount GetById(int id)
        {
            return DAL.TwitterAccount.GetById(id);
        }

        public static string GetUsageInfo(DTO.TwitterAccount twitterAccount)
        {
            // Only the first usage found is described, not the full list.
            return DAL.TwitterAccount.GetFirstUsageInfoByTwitterAccount(twitterAccount);
        }
    }
}
