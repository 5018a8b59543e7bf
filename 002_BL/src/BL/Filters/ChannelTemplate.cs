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
        /// Text written once at the top of the channel file, before the slides.
        /// </summary>
        public string Header { get; private set; }

        /// <summary>
        /// Reads a channel template: an xml file with one &lt;header&gt; element and one
        /// &lt;slide tag="..."&gt; element per xml element name of the source. The text of a slide
        /// holds [key] placeholders, where key is the xpath (relative to the source element) of
        /// the value to put in its place.
        /// </summary>
        public void Load(string path)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument { XmlResolver = null };
            xmlDoc.Load(path);
            System.Xml.XmlNode headerNode = xmlDoc.SelectSingleNode("/*/header");
            Header = headerNode == null ? "" : headerNode.InnerText;
            _slides.Clear();
            foreach (System.Xml.XmlElement slideNode in xmlDoc.SelectNodes("/*/slide"))
            {
                Slide slide = new Slide { OriginalContent = slideNode.InnerText };
                foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(slide.OriginalContent, @"\[([^\[\]\r\n]+)\]"))
                    slide.Tags[match.Groups[1].Value] = "";
                _slides[slideNode.GetAttribute("tag")] = slide;
            }
        }

        /// <summary>
        /// A fresh copy of the slide for the given element name (its Tags keys filled, values
        /// empty), or null when the template has no slide for it.
        /// </summary>
        public Slide GetOriginalSlide(string tag)
        {
            Slide original;
            if (!_slides.TryGetValue(tag, out original))
                return null;
            Slide slide = new Slide { OriginalContent = original.OriginalContent };
            foreach (string key in original.Tags.Keys)
                slide.Tags[key] = "";
            return slide;
        }
    }

}
