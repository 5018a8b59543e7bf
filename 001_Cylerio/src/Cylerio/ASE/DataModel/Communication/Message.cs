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
    /// Sender and receiver, when given, are attributes of the XML element.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Message
    {
        public Message(string sender, string receiver, string command, AnswerResult answerResult = AnswerResult.Ok, List<string> parameterList = null, params XElement[] content)
        {
            Sender = sender;
            Receiver = receiver;
            Command = command;
            AnswerResult = answerResult;
            ParameterList = parameterList ?? new List<string>();
            Content = content.ToList();
        }

        public string Sender { get; private set; }
        public string Receiver { get; private set; }
        public string Command { get; private set; }
        public AnswerResult AnswerResult { get; private set; }
        /// <summary>The errors (or other text) that come with the answer.</summary>
        public List<string> ParameterList { get; private set; }
        public List<XElement> Content { get; private set; }

        public string XmlMessage
        {
            get
            {
                var xml = new XElement("XML",
                    Sender == null ? null : new XAttribute("Sender", Sender),
                    Receiver == null ? null : new XAttribute("Receiver", Receiver),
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
