/*
 * Plain record of one embedded item, tied to a job and a source by integer ids, with a nullable
 * time of last fetch. It has no change tracking, so each setter only skips reassigning an equal
 * value. Item is the only property whose stored value can differ from what was assigned.
 */
using System;
using Cylerio.CommonLibrary.Extensions;
using System.Runtime.InteropServices;
namespace DTO
{
    /// <summary>
    /// ComVisible(false) keeps the type out of COM type libraries.
    /// </summary>
    [ComVisible(false)]
    public class EmbeddedItem
    {
        private int _id;
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (value !=_id)
                {
                    _id = value;
                }
            }
        }
        
        private int _jobId;
        public int JobId
        {
            get
            {
                return _jobId;
            }
            set
            {
                if (value !=_jobId)
                {
                    _jobId = value;
                }
            }
        }

        private int _sourceId;
        public int SourceId
        {
            get
            {
                return _sourceId;
            }
            set
            {
                if (value !=_sourceId)
                {
                    _sourceId = value;
                }
            }
        }

        private string _item;
        [MaxLength(65535)]
        public string Item
        {
            get
            {
                return _item;
            }
            set
            {
                // Null is turned into "" before going through WithMaxLength(65535). The guard
                // compares the raw value, so assigning null over an existing "" still runs the
                // assignment.
                if (value != _item)
                    _item = (value ?? "").WithMaxLength(65535);
            }
        }

        private DateTime? _lastFetched;
        public DateTime? LastFetched
        {
            get
            {
                return _lastFetched;
            }
            set
            {
                if (value != _lastFetched)
                    _lastFetched = value;
            }
        }
    }
}
