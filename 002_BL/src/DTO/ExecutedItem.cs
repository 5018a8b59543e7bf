/*
 * Plain record of one execution of a transformation. Each setter returns early when the value is
 * unchanged and otherwise just stores it, with no change tracking or notification.
 */
using System;
using System.Runtime.InteropServices;
using Cylerio.CommonLibrary.Extensions;

namespace DTO
{
    [ComVisible(false)]
    public class ExecutedItem
    {
        private int _id;
        private int _transformationId;
        private string _uniqueId;
        
        private DateTime? _executionDateTime;

        public int Id
        {
            get { return _id; }
            set
            {
                if (value == _id)
                {
                    return;
                }

                _id = value;
            }
        }

        public int TransformationId
        {
            get { return _transformationId; }
            set
            {
                if (value == _transformationId)
                {
                    return;
                }

                _transformationId = value;
            }
        }

        [MaxLength(65535)]
        public string UniqueId
        {
            get { return _uniqueId; }
            set
            {
                // The equality check runs before null is turned into an empty string, so assigning
                // null over a stored "" passes the check and stores "" again. The 65535 limit
                // matches the attribute.
                if (value == _uniqueId)
                {
                    return;
                }

                _uniqueId = (value ?? "").WithMaxLength(65535);
            }
        }

        /// <summary>
        /// Nullable comparison: two nulls count as equal, so clearing an already empty time returns
        /// early.
        /// </summary>
        public DateTime? ExecutionDateTime
        {
            get { return _executionDateTime; }
            set
            {
                if (value == _executionDateTime)
                {
                    return;
                }

                _executionDateTime = value;
            }
        }
    }
}
