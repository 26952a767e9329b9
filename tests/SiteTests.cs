/*
 * Drives the running site over HTTP as a browser would, fetching Default.aspx with a query and a
 * user agent and reading the HTML that comes back. Save first fetches the editor page and then
 * posts its form back, so the server gets the hidden fields it expects. The tests share the site's
 * saved code and its config file. Some of them delete or rewrite that file so the site falls back
 * to its two default sets, and the asserts on indexes 0 and 1 rely on those defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using SPOnlineDevelopTool.Model;
using Xunit;

namespace SPOnlineDevelopTool.Tests
{
    /// <summary>
    /// The jobs through the running site (example/run test starts it), as a browser uses the page.
    /// </summary>
    public class SiteTests
    {
        /// <summary>
        /// If SITE_URL or SITE_DIR is unset, the Path.Combine on the next line gets null and the
        /// type fails to initialize.
        /// </summary>
        private static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") + "/Default.aspx";
        private static readonly string ConfigFile = Path.Combine(Environment.GetEnvironmentVariable("SITE_DIR"), "_layouts/SPOnlineDevelopTool/Configs/EmbeddedInScripts.xml");
        /// <summary>
        /// ControlMode=Edit asks for the editor, and user=system makes the request the site's
        /// system account.
        /// </summary>
        private const string EditQuery = "?ControlMode=Edit&user=system";
        private const string Chrome = "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/156.0.0.0 Safari/537.36";
        private static readonly XmlSerializer ConfigSerializer = new XmlSerializer(typeof(List<EmbeddedInScripts>));

        private static WebClient Client(string userAgent)
        {
            // UTF-8 decoding keeps the Chinese display texts intact for the asserts.
            WebClient client = new WebClient { Encoding = Encoding.UTF8 };
            client.Headers[HttpRequestHeader.UserAgent] = userAgent;
            return client;
        }

        private static string Get(string query, string userAgent = Chrome)
        {
            using (WebClient client = Client(userAgent))
                return client.DownloadString(Url + query);
        }

        /// <summary>Posts the editor's form with the check boxes at the given indexes ticked, and returns the answer.</summary>
        private static string Save(string code, params int[] ticked)
        {
            string page = Get(EditQuery);
            NameValueCollection form = new NameValueCollection();
            // The pattern expects the attributes in the order name, id, value. Values are
            // HTML-decoded because the page encodes them.
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            // Sets the code to post, overriding whatever the page held.
            form["WebPart1$hfHtml"] = code;
            // Check boxes are counted in page order. Unticked ones are left out of the form, as a
            // browser does, and an index past the end throws.
            MatchCollection boxes = Regex.Matches(page, "type=\"checkbox\" name=\"([^\"]+)\"[^>]* value=\"([^\"]*)\"");
            foreach (int i in ticked)
                form[boxes[i].Groups[1].Value] = boxes[i].Groups[2].Value;
            // Only the first submit button is posted; its name and value tell the server which
            // button was pressed.
            Match button = Regex.Match(page, "<input type=\"submit\" name=\"([^\"]+)\" value=\"([^\"]*)\"");
            form[button.Groups[1].Value] = button.Groups[2].Value;
            using (WebClient client = Client(Chrome))
                return Encoding.UTF8.GetString(client.UploadValues(Url + EditQuery, form));
        }

        private static List<EmbeddedInScripts> ReadConfig()
        {
            using (StreamReader reader = File.OpenText(ConfigFile))
                return (List<EmbeddedInScripts>)ConfigSerializer.Deserialize(reader);
        }

        [Fact]
        public void SaveStoresCodeAndChosenSetForTheVisitorView()
        {
            // With no config file the site writes its defaults, so index 0 is the first default
            // set.
            File.Delete(ConfigFile);
            string code = "<p>" + Guid.NewGuid() + "</p>";

            string answer = Save(code, 0);

            // The answer lists the ticked set's display text followed by a semicolon, and leaves
            // the unticked set out.
            Assert.Contains("ACE编辑器;", answer);
            Assert.DoesNotContain("jquery.SPServices;", answer);
            string page = Get("");
            string tags = "<link rel=\"stylesheet\" href=\"/_layouts/ace-builds-master/MyEditor.css\" type=\"text/css\" />\n"
                + "<script type=\"text/javascript\" src=\"/_layouts/ace-builds-master/src/ace.js\"></script>\n"
                + "<script type=\"text/javascript\" src=\"/_layouts/ace-builds-master/MyEditor.js\"></script>\n";
            Assert.Contains(tags + code, page);
            // Exactly three /_layouts/ paths means only the ticked set's three tags were emitted.
            Assert.Equal(3, Regex.Matches(page, "/_layouts/").Count);
        }

        [Fact]
        public void EditorViewHoldsSavedCodeTickedSetsAndResolvedEditorUrls()
        {
            string code = "<b>" + Guid.NewGuid() + "</b>";
            Save(code, 1);

            string page = Get(EditQuery);

            string held = Regex.Match(page, "name=\"WebPart1\\$hfHtml\" value=\"([^\"]*)\"").Groups[1].Value;
            Assert.Equal(code, WebUtility.HtmlDecode(held));
            List<Match> boxes = Regex.Matches(page, "type=\"checkbox\" name=\"[^\"]+\"( checked=\"checked\")? value=\"([^\"]*)\"").Cast<Match>().ToList();
            // The check box values are the config IDs, in file order.
            Assert.Equal(ReadConfig().Select(c => c.ID), boxes.Select(b => b.Groups[2].Value));
            // Only the second of the two boxes is checked, matching the tick at index 1.
            Assert.Equal(new[] { false, true }, boxes.Select(b => b.Groups[1].Success));
            Assert.Contains("href=\"/_layouts/SPOnlineDevelopTool/Script/ace-builds-master/MyEditor.css\"", page);
            Assert.Contains("src=\"/_layouts/SPOnlineDevelopTool/Script/ace-builds-master/src/ace.js\"", page);
            Assert.Contains("src=\"/_layouts/SPOnlineDevelopTool/Script/ace-builds-master/MyEditor.js\"", page);
            // Editor URLs must come out resolved, with no ~/ left in them.
            Assert.DoesNotContain("~/", page);
        }

        [Fact]
        public void ConfigIsReadOrWrittenWithTheDefaults()
        {
            using (StreamWriter writer = new StreamWriter(ConfigFile))
                ConfigSerializer.Serialize(writer, new List<EmbeddedInScripts> { new EmbeddedInScripts { ID = "t1", DisplayText = "测试脚本", LstScript = new List<ScriptInfo>() } });

            // The labels show only the set that was just written, so the page reads the file as it
            // stands.
            Assert.Equal(new[] { "测试脚本" }, Regex.Matches(Get(EditQuery), "<label for=\"[^\"]*\">([^<]*)</label>").Cast<Match>().Select(m => m.Groups[1].Value));

            File.Delete(ConfigFile);
            // Any editor request on a missing file makes the site write the defaults back, in this
            // order.
            Get(EditQuery);
            Assert.Equal(new[] { "ACE编辑器", "jquery.SPServices" }, ReadConfig().Select(c => c.DisplayText));
        }

        [Fact]
        public void OnlyTheSystemAccountInChromeEditsAndASaveWithNoSetHasNoScripts()
        {
            string code = "<i>" + Guid.NewGuid() + "</i>";
            Save(code, 0);
            // Saving again with nothing ticked clears the set chosen by the first save.
            Save(code);

            Assert.Contains("LstEmbeddedInScripts为0", Get(EditQuery));
            string visitor = Get("");
            Assert.Contains(code, visitor);
            Assert.DoesNotContain("/_layouts/", visitor);
            // An ordinary user in edit mode still sees the code but not the script choice control.
            string ordinaryUser = Get("?ControlMode=Edit");
            Assert.Contains(code, ordinaryUser);
            Assert.DoesNotContain("rblScripts", ordinaryUser);
            // Even the system account gets no editor when the user agent lacks the Chrome token.
            Assert.DoesNotContain("id=\"editor\"", Get(EditQuery, "Mozilla/5.0 (X11; Linux x86_64; rv:140.0) Gecko/20100101 Firefox/140.0"));
        }
    }
}
