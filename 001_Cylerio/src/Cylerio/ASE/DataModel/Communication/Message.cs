using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cylerio.ASE.DataModel.Communication
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum AnswerResult
    {
        Ok,
        NOk
    }

    /// <summary>
    /// A message of the external interface as XML: the command element with its content, the
    /// error list and the result, e.g.
    /// &lt;XML&gt;&lt;GetEmail&gt;&lt;Emails&gt;…&lt;/Emails&gt;&lt;/GetEmail&gt;&lt;Result&gt;OK&lt;/Result&gt;&lt;/XML&gt;.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Message
    {
        public Message(string sender, string receiver, string command, AnswerResult answerResult = AnswerResult.Ok, List<string> parameterList = null, params XElement[] content)
        {
            Command = command;
            AnswerResult = answerResult;
            ParameterList = parameterList ?? new List<string>();
            Content = content.ToList();
        }

        private string Command { get; set; }
        private AnswerResult AnswerResult { get; set; }
        /// <summary>The errors (or other text) that come with the answer.</summary>
        private List<string> ParameterList { get; set; }
        private List<XElement> Content { get; set; }

        public string XmlMessage
        {
            get
            {
                var xml = new XElement("XML",
                    new XElement(Command, Content),
                    ParameterList.Count == 0 ? null : new XElement("ErrorList", ParameterList.Select(p => new XElement("Error", p))),
                    new XElement("Result", AnswerResult == AnswerResult.Ok ? "OK" : "NOK"));
                return xml.ToString(SaveOptions.DisableFormatting);
            }
        }
    }

    /// <summary>
    /// An answer with no content: OK, or NOK with its reasons.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class StandardAnswerMessage : Message
    {
        public StandardAnswerMessage(string sender, string receiver, string command, AnswerResult answerResult = AnswerResult.Ok, List<string> parameterList = null)
            : base(sender, receiver, command, answerResult, parameterList)
        {
        }
    }
}
