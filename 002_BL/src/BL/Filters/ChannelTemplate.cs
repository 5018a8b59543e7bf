using System;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using Newtonsoft.Json;
using DTO.Enums;
using DTO;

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

        private readonly Dictionary<string, Slide> _slides = new Dictionary<string, Slide>();

        /// <summary>
        /// The text written before the slides of a channel.
        /// </summary>
        public string Header { get; private set; }

        /// <summary>
        /// Reads a channeltemplate.chn file. Its format is not known yet, so nothing is read.
        /// </summary>
        public void Load(string path)
        {
            throw new NotImplementedException("Reading a channel template (.chn) is not written yet.");
        }

        /// <summary>
        /// The template slide for an XML element name, or null.
        /// </summary>
        public Slide GetOriginalSlide(string tag)
        {
            Slide slide;
            return _slides.TryGetValue(tag, out slide) ? slide : null;
        }
    }

}
