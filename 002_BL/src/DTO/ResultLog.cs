/*
 * Result log entry linked to a transformation by TransformationId, with a timestamp, text and
 * integer Severity. All of its properties are plain.
 */
using System;
using Cylerio.CommonLibrary.Extensions;
using System.Runtime.InteropServices;
namespace DTO
{
    [ComVisible(false)]
    public class ResultLog
    {
        public int Id { get; set; }
        public int TransformationId { get; set; }
        public DateTime DateTime { get; set; }
        public string Info { get; set; }
        public int Severity { get; set; }
    }
}
