using System;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using Newtonsoft.Json;
using DTO.Helpers;
using DTO.Enums;
using DTO;
using ClosedXML.Excel;

namespace BL.Filters
{
    class ChannelTemplate
    {
        /// <summary>
        /// A slide template with [key] placeholders and the values to put in their place.
        /// </summary>
        public class Slide
        {
            public Dictionary<string, string> Tags = null;

            private string _originalContent;

            public string OriginalContent
            {
                get { return _originalContent; }
                set { _originalContent = value;  }
            }

            /// <summary>
            /// Builds the text again on every read and never changes OriginalContent. Tags are
            /// replaced in dictionary order, so a value that contains another [key] may itself get
            /// replaced.
            /// </summary>
            public string SubstitutedContent
            {
                get {
                    StringBuilder substitutedContent = new StringBuilder(_originalContent);
                    foreach (var keyCouple in Tags)
                        substitutedContent.Replace("[" + keyCouple.Key + "]", keyCouple.Value);
                    return substitutedContent.ToString();
                }
            }

            public Slide ()
            {
                // Tags starts empty, so SubstitutedContent returns the original text until tags
                // are added.
                Tags = new Dictionary<string, string> ();
            }

        }


    }

}
