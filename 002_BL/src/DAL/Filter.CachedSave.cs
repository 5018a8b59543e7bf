/*
 * Saves a filter into in-memory caches: it is matched by Id in GetList, added to the
 * "FilterNotifierList" binding list when new or copied field by field onto the cached instance
 * when present, and a copy of its property list replaces the cached PropertyList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DalteRixNetUtils;
using DTO;
using System.Transactions;

using System.Web;
using System.Data;
using System.Runtime.InteropServices;


namespace DAL
{
    [ComVisible(false)]
    public static partial class Filter
    {
        public static void Save(DTO.Filter filter)
        {
            filter.Properties.ForEach((f) => f.FilterId = filter.Id);

            // Every property needs a non-null PropertyDef; order follows
            // PropertyDef.SequenceNumber.
            filter.Properties.Sort((p1, p2) => p1.PropertyDef.SequenceNumber.CompareTo(p2.PropertyDef.SequenceNumber));

            // FilterDefinitionName not unique !!
            List<DTO.Filter> tfilters = GetList();
            DTO.Filter founded = tfilters.FirstOrDefault(f => f.Id == filter.Id);

            bool insert = (founded == null);

            List<DTO.Property> properties = new List<DTO.Property>();
            properties.AddRange(filter.Properties);

            using (var scope = new TransactionScope(
                TransactionScopeOption.Required,
                new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.Serializable }))
            {
                if (insert)
                {
                    System.ComponentModel.IBindingList extendedBlogsOfBlogger = InternalCachersByName["FilterNotifierList"].GetList();
                    extendedBlogsOfBlogger.Add(filter);
                }
                else
                {
                    founded.Valid = filter.Valid;
                    founded.FilterDef = filter.FilterDef;
                    founded.FilterDefName = filter.FilterDefName;
                    founded.IsActive = filter.IsActive;
                    founded.Properties = filter.Properties;

                    // Raised for index 0 whatever position the updated filter holds in the list.
                    InternalCachersByName["FilterNotifierList"].GetList().ResetItem(0);
                }

                // properties is a new list holding the same Property objects, while
                // founded.Properties points to the caller's own list.
                InternalCachersByType[typeof(DTO.PropertyList)] = properties;

            }
        }
    }
}
