/*
 * Acts as a scripted browser against the site under test, keeping cookies between requests. Every
 * GET and POST goes through Take, which stores the returned HTML and the path and query of the
 * page, and throws on an error status. Fields reads the current form out of that HTML with regular
 * expressions, the way a browser would post it. Submit and Event start from those values, override
 * some of them by field id through FieldName, and hand them to Post, which posts back to the
 * current Url. The tree helpers look for postback arguments in the encoded form they take inside
 * the page's attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;

namespace Welririx.KeywordManager.Tests.Support
{
    /// <summary>A cookie-keeping client that posts what a browser posts for a click.</summary>
    public sealed class Browser
    {
        /// <summary>
        /// One client is used for the browser's whole life, so cookies set by one response are sent
        /// with the next request.
        /// </summary>
        private readonly HttpClient m_client;

        public Browser(Uri baseUri)
        {
            m_client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = baseUri };
        }

        /// <summary>
        /// Path and query of the request that produced the last page, so after a redirect it is the
        /// page actually shown; Post uses it as the form action.
        /// </summary>
        public string Url { get; private set; }
        public string Html { get; private set; }

        public Browser Get(string url)
        {
            return Take(m_client.GetAsync(url).Result);
        }

        private Browser Take(HttpResponseMessage response)
        {
            // The body is read before the status is checked, so the exception can carry the error
            // page.
            Html = response.Content.ReadAsStringAsync().Result;
            Url = response.RequestMessage.RequestUri.PathAndQuery;
            if (!response.IsSuccessStatusCode) throw new InvalidOperationException(response.StatusCode + " " + Url + "\n" + Html);
            return this;
        }

        /// <summary>The form's values as the browser would post them.</summary>
        public Dictionary<string, string> Fields()
        {
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, Tag("input")))
            {
                string tag = input.Value;
                // An input with no type attribute counts as a text box.
                string name = Attribute(tag, "name"), type = Attribute(tag, "type") ?? "text";
                if (name == null || type == "button" || type == "submit") continue;
                // The check is a plain substring test on the whole tag text.
                if ((type == "checkbox" || type == "radio") && !tag.Contains("checked")) continue;
                string value = Attribute(tag, "value") ?? "";
                // Two checked checkboxes named a with values 1 and 2 give "1\n2", which Post
                // splits back into two pairs; for other duplicate names the last one wins.
                fields[name] = fields.ContainsKey(name) && type == "checkbox" ? fields[name] + "\n" + value : value;
            }
            foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                // A selected option is only recognized in this exact attribute order; otherwise
                // the first option with a value is used, as a browser does when nothing is
                // selected.
                Match option = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                if (!option.Success) option = Regex.Match(select.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"");
                // A select with no matching option posts an empty string.
                fields[select.Groups[1].Value] = option.Success ? HttpUtility.HtmlDecode(option.Groups[1].Value) : "";
            }
            foreach (Match area in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                fields[area.Groups[1].Value] = HttpUtility.HtmlDecode(area.Groups[2].Value.TrimStart('\r', '\n'));
            return fields;
        }

        /// <summary>A start tag, whose quoted attribute values may hold '>'.</summary>
        private static string Tag(string names)
        {
            // For example, "input|select|textarea" matches a start tag of any of the three,
            // skipping over any '>' inside double-quoted values.
            return "<(" + names + ")(?:[^>\"]|\"[^\"]*\")*>";
        }

        private static string Attribute(string tag, string name)
        {
            // The leading whitespace stops "name" from matching inside a longer attribute name;
            // only double-quoted values are found.
            Match match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
        }

        /// <summary>The posted name of the field whose id (or posted name) ends with the given one.</summary>
        public string FieldName(string id)
        {
            foreach (Match input in Regex.Matches(Html, Tag("input|select|textarea")))
            {
                string tag = input.Value, fieldId = Attribute(tag, "id"), name = Attribute(tag, "name");
                // A server control's id may carry container prefixes joined by '_', so id
                // "txtName" matches "uccKeywordDetails_txtName"; the first match in page order
                // wins.
                if (name != null && fieldId != null && (fieldId == id || fieldId.EndsWith("_" + id))) return name;
                if (name != null && name.EndsWith("$" + id)) return name;
            }
            throw new InvalidOperationException("No field " + id + " on " + Url);
        }

        public string Value(string id)
        {
            string name = FieldName(id);
            string value;
            // Returns null when the field is on the page but not posted, such as an unchecked
            // checkbox.
            return Fields().TryGetValue(name, out value) ? value : null;
        }

        /// <summary>Posts the form with changed values (by field id) and a submit button.</summary>
        public Browser Submit(string button, params string[] idValues)
        {
            Dictionary<string, string> fields = Fields();
            Set(fields, idValues);
            // The button is given by its posted name and is posted with that name as its value.
            fields[button] = button;
            return Post(fields);
        }

        /// <summary>Clicks what posts "argument" back through __doPostBack, with changed values.</summary>
        public Browser Event(string argument, params string[] idValues)
        {
            // Fails early with a readable message when no link or button on the page carries the
            // argument, either fully attribute-encoded or with only apostrophes encoded.
            Assert(Html.Contains(HttpUtility.HtmlAttributeEncode(argument).Replace("'", "&#39;")) || Html.Contains(argument.Replace("'", "&#39;")),
                "No link or button posts " + argument + " on " + Url);
            Dictionary<string, string> fields = Fields();
            Set(fields, idValues);
            fields["__EVENTTARGET"] = "ev";
            fields["__EVENTARGUMENT"] = argument;
            return Post(fields);
        }

        private void Set(Dictionary<string, string> fields, string[] idValues)
        {
            // Arguments come in id and value pairs, for example ("txtName", "x"); a trailing odd
            // item is ignored.
            for (int i = 0; i + 1 < idValues.Length; i += 2) fields[FieldName(idValues[i])] = idValues[i + 1];
        }

        private Browser Post(Dictionary<string, string> fields)
        {
            var pairs = new List<KeyValuePair<string, string>>();
            // Any value holding newlines becomes one pair per line, so the same name is posted
            // repeatedly.
            foreach (KeyValuePair<string, string> field in fields)
                foreach (string value in field.Value.Split('\n'))
                    pairs.Add(new KeyValuePair<string, string>(field.Key, value));
            string action = Url;
            return Take(m_client.PostAsync(action, new FormUrlEncodedContent(pairs)).Result);
        }

        private static string Encoded(string argument)
        {
            // The argument as it appears inside an onclick or href attribute, with apostrophes
            // encoded as well.
            return HttpUtility.HtmlAttributeEncode(argument).Replace("'", "&#39;");
        }

        /// <summary>Whether the tree shows the node (its text is a link that clicks it).</summary>
        public bool HasNode(string tree, string node)
        {
            // A node counts as shown when its click argument appears followed by the encoded
            // closing "')" of the postback call.
            return Html.Contains(Encoded(tree + "~click~" + node) + "&#39;)");
        }

        /// <summary>The tooltip of a tree node, or null.</summary>
        public string ToolTip(string tree, string node)
        {
            // The title must be the anchor's first attribute.
            Match match = Regex.Match(Html, "<a title=\"([^\"]*)\"[^>]*" + Regex.Escape(Encoded(tree + "~click~" + node) + "&#39;)"));
            return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
        }

        /// <summary>Clicks the context-menu entry of a tree node.</summary>
        public Browser Menu(string tree, string node, string text)
        {
            // For tree "trKeyword", node "A" and text "Delete", this finds "trKeyword~menu~3~A')"
            // on a link whose text is "[Delete]", captures 3, and posts "trKeyword~menu~3~A".
            Match match = Regex.Match(Html, Regex.Escape(Encoded(tree + "~menu~")) + "(\\d+)~" + Regex.Escape(Encoded(node)) + "&#39;\\)\"[^>]*>\\[" + Regex.Escape(text) + "\\]");
            Assert(match.Success, "No menu " + text + " on " + node);
            return Event(tree + "~menu~" + match.Groups[1].Value + "~" + node);
        }

        /// <summary>The text of the message box shown, or null.</summary>
        public string Message
        {
            get
            {
                // Only the first message box is read, up to the first closing span.
                Match match = Regex.Match(Html, "<span class=\"messagetext\">(.*?)</span>", RegexOptions.Singleline);
                return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
            }
        }

        /// <summary>The text of the element with that id, up to the first end tag of its kind.</summary>
        public string Text(string id)
        {
            // The id matches exactly or after a prefix ending in '_', and the element's name is
            // captured so its end tag can be found.
            Match match = Regex.Match(Html, "<(\\w+)[^>]*id=\"([^\"]*_)?" + Regex.Escape(id) + "\"[^>]*>", RegexOptions.Singleline);
            if (!match.Success) return null;
            int end = Html.IndexOf("</" + match.Groups[1].Value + ">", match.Index + match.Length, StringComparison.Ordinal);
            // With no end tag, everything to the end of the page is taken; a nested element of the
            // same kind ends the text early.
            string inner = Html.Substring(match.Index + match.Length, (end < 0 ? Html.Length : end) - match.Index - match.Length);
            // Tags become spaces and whitespace runs collapse, so "<b>a</b>b" gives "a b".
            return HttpUtility.HtmlDecode(Regex.Replace(Regex.Replace(inner, "<[^>]*>", " "), "\\s+", " ")).Trim();
        }

        private static void Assert(bool condition, string message)
        {
            if (!condition) throw new InvalidOperationException(message);
        }
    }
}
