/*
 * Static definition of a transformation type: its media type, source and destination types with
 * their default extensions, flags for which kinds of sources are allowed, a description and Tag
 * text. TransformationDefNameAsEnum parses the name string, and
 * Transformation.AutoLinkAllowedAsDestination relies on it.
 */
using System;
using DTO.Enums;
using System.Runtime.InteropServices;
namespace DTO
{
    [ComVisible(false)]
    public class TransformationDef
    {
        public TransformationDef()
        { }

        public string TransformationDefName { get; set; }

        public MediaType MediaType { get; set; }

        public string Label { get; set; }

        public bool MustHaveSource { get; set; }

        public string SourceType { get; set; }

        public string DefaultSourceExtension { get; set; }

        public string DestinationType { get; set; }

        public string DefaultDestinationExtension { get; set; }

        public bool MultipleSourcesAllowed { get; set; }

        public bool DirectSourcesAllowed { get; set; }

        public bool IndirectSourcesAllowed { get; set; }

        public bool IndirectSourcesDbAllowed { get; set; }

        public string Description { get; set; }

        public string Tag { get; set; }

        public TransformationDefName TransformationDefNameAsEnum
        {
            get
            {
                // The parse is case-sensitive and throws if TransformationDefName is null or is
                // not a defined enum name.
                return (TransformationDefName)Enum.Parse(typeof(TransformationDefName), TransformationDefName);
            }
        }
    }
}
