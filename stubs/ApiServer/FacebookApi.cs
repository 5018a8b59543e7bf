// Stand-in for the Facebook posts service (the FacebookUrl setting), which can't be reached from
// here (see README.md beside this file). Answers GET <base>getPosts/<graph parameter>, e.g.
// getPosts/me?fields=id,name,posts.fields(story)&AccessToken=…, from the Facebook data file:
//   "access_tokens": ["…"]          the tokens it accepts
//   "nodes": {"me": {…}, "<id>": {…}} Graph objects; a connection is {"data": [ … ]}
// The token is read from AccessToken or access_token, or "Authorization: Bearer …". A missing or
// refused token, an unknown node or field gets Facebook's error JSON.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public partial class ApiServer
    {
        private int FacebookPosts(Request request, HttpListenerResponse response)
        {
            string token = request["AccessToken"] ?? request["access_token"];
            if (token == null && request.Authorization != null && request.Authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                token = request.Authorization.Substring(7).Trim();
            if (String.IsNullOrEmpty(token))
                return FacebookError(response, 400, "An active access token must be used to query information about the current user.", "OAuthException", 2500);
            var tokens = _facebook?["access_tokens"] as JArray ?? new JArray();
            if (!tokens.Any(t => (string)t == token))
                return FacebookError(response, 400, "Invalid OAuth access token.", "OAuthException", 190);

            string nodeName = request.Path.Substring("/getPosts".Length).Trim('/');
            if (nodeName.Length == 0)
                nodeName = "me";
            if (!(_facebook.SelectToken("nodes")?[nodeName] is JObject node))
                return FacebookError(response, 400, "Unsupported get request. Object with ID '" + nodeName + "' does not exist, cannot be loaded due to missing permissions, or does not support this operation.", "GraphMethodException", 100);

            try
            {
                string fields = request["fields"];
                return AnswerJson(response, 200, fields == null ? DefaultFields(node) : Select(node, new GraphFields(fields).ReadList(), true));
            }
            catch (GraphFieldException exception)
            {
                return FacebookError(response, 400, exception.Message, "OAuthException", 100);
            }
        }

        /// <summary>Without a fields parameter a node answers its own fields, not its connections.</summary>
        private static JObject DefaultFields(JObject node)
        {
            return new JObject(node.Properties().Where(p => !IsConnection(p.Value)).Select(p => new JProperty(p.Name, p.Value.DeepClone())));
        }

        private static bool IsConnection(JToken value)
        {
            return value is JObject connection && connection["data"] is JArray;
        }

        /// <summary>
        /// The node's id and the asked fields; a connection's items get their own fields and limit.
        /// A field the node lacks is an error; one an item of a connection lacks is left out.
        /// </summary>
        private static JObject Select(JObject node, List<GraphField> fields, bool isNode)
        {
            var result = new JObject();
            if (node["id"] != null)
                result["id"] = node["id"].DeepClone();
            foreach (GraphField field in fields)
            {
                JToken value = node[field.Name];
                if (value == null && !isNode)
                    continue;
                if (value == null)
                    throw new GraphFieldException("(#100) Tried accessing nonexisting field (" + field.Name + ")");
                if (IsConnection(value))
                {
                    IEnumerable<JObject> items = ((JArray)value["data"]).OfType<JObject>();
                    if (field.Limit.HasValue)
                        items = items.Take(field.Limit.Value);
                    result[field.Name] = new JObject
                    {
                        ["data"] = new JArray(items.Select(item => field.Fields == null ? item.DeepClone() : Select(item, field.Fields, false))),
                    };
                }
                else if (value is JObject child && field.Fields != null)
                    result[field.Name] = Select(child, field.Fields, false);
                else
                    result[field.Name] = value.DeepClone();
            }
            return result;
        }

        private static int FacebookError(HttpListenerResponse response, int status, string message, string type, int code)
        {
            return AnswerJson(response, status, new JObject
            {
                ["error"] = new JObject
                {
                    ["message"] = message,
                    ["type"] = type,
                    ["code"] = code,
                    ["fbtrace_id"] = Guid.NewGuid().ToString("N").Substring(0, 11),
                },
            });
        }

        private class GraphFieldException : Exception
        {
            internal GraphFieldException(string message) : base(message)
            {
            }
        }

        private class GraphField
        {
            internal string Name;
            internal List<GraphField> Fields;
            internal int? Limit;
        }

        /// <summary>
        /// Reads a Graph fields list: "id,name,posts.fields(story,message).limit(5)" or the newer
        /// "id,name,posts.limit(5){story,message}".
        /// </summary>
        private class GraphFields
        {
            private readonly string _text;
            private int _at;

            internal GraphFields(string text)
            {
                _text = text;
            }

            internal List<GraphField> ReadList()
            {
                var fields = new List<GraphField>();
                do
                {
                    fields.Add(ReadField());
                } while (Take(','));
                if (_at < _text.Length && _text[_at] != ')' && _text[_at] != '}')
                    throw new GraphFieldException("(#100) Syntax error \"Expected end of string instead of \"" + _text[_at] + "\".\" at character " + _at + ": " + _text);
                return fields;
            }

            private GraphField ReadField()
            {
                var field = new GraphField { Name = ReadName() };
                while (Take('.'))
                {
                    string modifier = ReadName();
                    Expect('(');
                    if (modifier == "fields")
                        field.Fields = ReadList();
                    else
                    {
                        int start = _at;
                        while (_at < _text.Length && _text[_at] != ')')
                            _at++;
                        // Of the modifiers only limit is applied. Others, such as since or until,
                        // are skipped here, whereas Graph field expansion filters by them.
                        if (modifier == "limit" && Int32.TryParse(_text.Substring(start, _at - start), out int limit))
                            field.Limit = limit;
                    }
                    Expect(')');
                }
                if (Take('{'))
                {
                    field.Fields = ReadList();
                    Expect('}');
                }
                return field;
            }

            private string ReadName()
            {
                int start = _at;
                while (_at < _text.Length && (Char.IsLetterOrDigit(_text[_at]) || _text[_at] == '_'))
                    _at++;
                if (_at == start)
                    throw new GraphFieldException("(#100) Syntax error \"Expected field name.\" at character " + _at + ": " + _text);
                return _text.Substring(start, _at - start);
            }

            private bool Take(char c)
            {
                while (_at < _text.Length && _text[_at] == ' ')
                    _at++;
                if (_at < _text.Length && _text[_at] == c)
                {
                    _at++;
                    return true;
                }
                return false;
            }

            private void Expect(char c)
            {
                if (!Take(c))
                    throw new GraphFieldException("(#100) Syntax error \"Expected \"" + c + "\".\" at character " + _at + ": " + _text);
            }
        }
    }
}
