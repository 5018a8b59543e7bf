/*
 * Fills a text template by replacing tags made of beginTag, a variable name and endTag (by default
 * "##name##") with that variable's value. A tag may also be "##name:format##", where the text
 * after the colon is a composite format string given to string.Format with the value. The template
 * comes from a file or the Template property, and the variables from a dictionary or
 * AddTemplateVariable; Parse returns the result and ParseToFile writes it. The Modificator
 * subclasses are separate string transforms that change the value passed by ref to Apply.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Cylerio.CommonLibrary.Logging;
using System.Collections.Generic;
using System.IO;

namespace Cylerio.CommonLibrary.Parsers
{
    [ComVisible(false)]
    public abstract partial class Modificator
    {
        public Hashtable Parameters
        {
            get { return _parameters; }
        }

        protected Modificator()
        {
            // The protected constructor runs for every subclass, so Parameters is never null.
            _parameters = new Hashtable();
        }
    }

    internal class NL2BR: Modificator
    {
        public override void Apply(ref string Value, params string[] Params)
        {
            // Only "\n" is replaced, so "\r\n" becomes "\r<br>".
            Value = Value.Replace("\n", "<br>");
        }
    }

    internal class HTMLENCODE : Modificator
    {
        public override void Apply(ref string Value, params string[] Params)
        {
            // The ampersand must be escaped first; otherwise the ampersands inside &lt; and &gt;
            // would be escaped again into &amp;lt; and &amp;gt;.
            Value = Value.Replace("&", "&amp;");
            Value = Value.Replace("<", "&lt;");
            Value = Value.Replace(">", "&gt;");
        }
    }

    internal class UPPER: Modificator
    {
        public override void Apply(ref string Value, params string[] Params)
        {
            // ToUpper without arguments uses the current culture; LOWER does the same with
            // ToLower.
            Value = Value.ToUpper();
        }
    }

    internal class LOWER: Modificator
    {
        public override void Apply(ref string Value, params string[] Params)
        {
            Value = Value.ToLower();
        }
    }

    internal class TRIM: Modificator
    {
        public override void Apply(ref string Value, params string[] Params)
        {
            Value = Value.Trim();
        }
    }

    internal class TRIMEND: Modificator
    {
        public override void Apply(ref string Value, params string[] Params)
        {
            Value = Value.TrimEnd();
        }
    }

    internal class TRIMSTART: Modificator
    {
        public override void Apply(ref string Value, params string[] Params)
        {
            Value = Value.TrimStart();
        }
    }

    internal class DEFAULT: Modificator
    {
        public override void Apply(ref string Value, params string[] Params)
        {
            // A null or whitespace value becomes Params[0]; at least one parameter is needed, or
            // the index throws.
            if (Value == null || Value.Trim() == string.Empty)
            {
                Value = Params[0];
            }
        }
    }

    [ComVisible(false)]
    public class TemplateParser
    {
        private string beginTag = "##";
        private string endTag = "##";
        private string template;
        private Dictionary<string, object> templateVariables = new Dictionary<string, object>();

        public string EndTag
        {
            get
            {
                return endTag;
            }
            set
            {
                endTag = value;
            }
        }

        public string BeginTag
        {
            get
            {
                return beginTag;
            }
            set
            {
                beginTag = value;
            }
        }

        public string Template
        {
            get
            {
                return template;
            }
            set
            {
                template = value;
            }
        }

        public TemplateParser() : this(null, null, null, null)
        {
        }

        public TemplateParser(string filePath) : this(filePath, null, null, null)
        {
        }

        public TemplateParser(Dictionary<string, object> dictionary) : this(null, dictionary, null, null)
        {
        }

        public TemplateParser(string filePath, Dictionary<string, object> dictionary) : this(filePath, dictionary, null, null)
        {
        }

        public TemplateParser(string filePath, Dictionary<string, object> dictionary, string beginTag, string endTag)
        {
            // A null or empty tag keeps the "##" default, so begin and end tag may be the same
            // string.
            if (!string.IsNullOrEmpty(beginTag))
            {
                this.beginTag = beginTag;
            }

            if (!string.IsNullOrEmpty(endTag))
            {
                this.endTag = endTag;
            }
            SetTemplateFromFile(filePath);
            AddListOfTemplateVariable(dictionary);
        }

        public void AddTemplateVariable(string tag, object value)
        {
            // Dictionary.Add throws on a tag already added, here and in AddListOfTemplateVariable,
            // where the items before the duplicate stay added.
            templateVariables.Add(tag, value);
        }

        public void AddListOfTemplateVariable(Dictionary<string, object> list)
        {

            if (list == null)
            {
                return;
            }

            foreach (KeyValuePair<string, object> Item in list)
            {
                templateVariables.Add(Item.Key, Item.Value);
            }
        }

        public void SetTemplateFromFile(string filePath)
        {
            string fileContent = null;
            // File.Exists is false for a missing or null path, so Template becomes null and
            // replaces any earlier template.
            if (File.Exists(filePath))
            {
                StreamReader reader = new StreamReader(filePath);
                fileContent = reader.ReadToEnd();
                reader.Close();
            }
            Template = fileContent;
        }

        public string Parse()
        {
            return ParseVariables();
        }

        /// <summary>
        /// Parse your template into a file.
        /// </summary>
        /// <param name="FilePath">File destination</param>
        /// <param name="ReplaceIfExists">if true will replace file if exists</param>
        public bool ParseToFile(string FilePath, bool ReplaceIfExists)
        {
            // Returns false without touching an existing file; otherwise File.CreateText creates
            // or overwrites it.
            if (File.Exists(FilePath) && !ReplaceIfExists)
            {
                return false;
            }

            StreamWriter result = File.CreateText(FilePath);
            result.Write(Parse());
            result.Close();
            return true;
        }

        private bool IsWholeTag(string text, int indexBeginTag, string key)
        {
            // The key must be followed by endTag or ':', so searching "##name" does not stop at
            // "##nameX##".
            int indexAfterKey = indexBeginTag + beginTag.Length + key.Length;
            return string.CompareOrdinal(text, indexAfterKey, endTag, 0, endTag.Length) == 0
                || (indexAfterKey < text.Length && text[indexAfterKey] == ':');
        }

        /// <summary>
        /// Parse all variables in your template
        /// </summary>
        private string ParseVariables()
        {
            // A null or empty template is returned as is, without any replacement.
            if (string.IsNullOrEmpty(template))
            {
                return template;
            }

            string resopnse = template;

            // Variables are applied in dictionary order on the growing result, so a tag inside an
            // inserted value can be replaced by a later variable.
            foreach (KeyValuePair<string, object> Item in templateVariables)
            {
                try
                {
                    // Variables with an empty name or null value are skipped and their tags stay
                    // in the text.
                    if (string.IsNullOrEmpty(Item.Key) || Item.Value == null)
                    {
                        continue;
                    }

                    int indexBeginTag = resopnse.IndexOf(beginTag + Item.Key);
                    // Matches that are only prefixes of longer names are passed over until a whole
                    // tag is found.
                    while (indexBeginTag >= 0 && !IsWholeTag(resopnse, indexBeginTag, Item.Key))
                    {
                        indexBeginTag = resopnse.IndexOf(beginTag + Item.Key, indexBeginTag + 1);
                    }
                    if (indexBeginTag < 0)
                    {
                        continue;
                    }

                    // Searching after the begin tag keeps an end tag equal to it from matching the
                    // begin tag itself.
                    int indexEndTag = resopnse.IndexOf(endTag, indexBeginTag + beginTag.Length);
                    if (indexEndTag < 0)
                    {
                        continue;
                    }

                    string varTag = resopnse.Substring(indexBeginTag, (indexEndTag - indexBeginTag + endTag.Length));

                    string format = null;
                    // The first colon inside the tag starts the format; "##total:{0:N2}##" yields
                    // format "{0:N2}", which shows the value with two decimals in the current
                    // culture.
                    int indexFormatTag = (varTag.IndexOf(':') + 1);
                    if (indexFormatTag > 0)
                    {
                        format = varTag.Substring(indexFormatTag, (indexEndTag - (indexBeginTag + indexFormatTag)));
                    }

                    if (!string.IsNullOrEmpty(format))
                    {
                        // Replace changes every occurrence of this exact tag text, but a
                        // differently formatted tag for the same variable stays untouched.
                        resopnse = resopnse.Replace(varTag, string.Format(format, Item.Value));
                    }
                    else
                    {
						resopnse = resopnse.Replace(varTag, Item.Value.ToString());
                    }
                }
                catch (Exception exc)
                {                    
                    // A failure such as a bad format string is logged, and the loop goes on with
                    // the next variable.
                    Logger.LogException(exc);
                }
            }

            return resopnse;
        }
    }
}
