// Stand-in for the search sites that SerchControl reads (Naver's open API and blogs, Daum's blog
// search API and blogs, 4shared's search), which these machines cannot reach. It is none of their
// code: an HttpListener on http://*:PORT/ that gets the requests for the real host names through
// the proxy setting, and builds every answer from the request and the entries of a catalogue file
// (stubs/catalogue.txt, one entry a line, fields split by tabs):
//   naver or daum   BLOG ID   POST NUMBER   TITLE   BODY (HTML)
//   4shared         FILE ID   SIZE          NAME
// A post with no body has been deleted: the search still lists it, and its blog answers 404.
// Start: mono SearchSites.exe PORT CATALOGUE
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SearchSites
{
    public class Server
    {
        private const int pageSize = 10;  // 4shared lists 10 files a page
        private readonly HttpListener listener = new HttpListener();
        private readonly string[][] entries;

        public Server(int port, string catalogue)
        {
            this.entries = File.ReadAllLines(catalogue).Where(line => line != "" && !line.StartsWith("#"))
                .Select(line => line.Split('\t')).ToArray();
            this.listener.Prefixes.Add("http://*:" + port + "/");
            this.listener.Start();
        }

        static void Main(string[] args)
        {
            Server server = new Server(int.Parse(args[0]), args[1]);
            Console.WriteLine("Search sites stand-in listening on port " + args[0]);
            server.Run();
        }

        /// <summary>
        /// Answers the requests one after another until the process ends.
        /// </summary>
        public void Run()
        {
            while (true)
                this.Answer(this.listener.GetContext());
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string host = request.Url.Host;
            // From the raw request line: Url has escapes such as %2F and %23 in the path undone.
            string path = new Uri(request.Url, request.RawUrl).AbsolutePath;
            string[] parts = path.Split('/');
            var query = request.QueryString;
            string page = null;
            string[] post;
            if (host == "openapi.naver.com" && path == "/search")
                page = this.SearchXml("naver", query["query"], int.Parse(query["start"]), int.Parse(query["display"]),
                    "http://search.naver.com/search.naver?where=post&query=",
                    item => "http://openapi.naver.com/l?blogId=" + item[1] + "&logNo=" + item[2]);
            else if (host == "openapi.naver.com" && path == "/l" && (post = this.Post("naver", query["blogId"], query["logNo"])) != null)
                page = "<html><frameset><frame src=\"http://blog.naver.com/NBlogMain.nhn?blogId=" + post[1] + "&logNo=" + post[2] + "&\"></frameset></html>";
            else if (host == "blog.naver.com" && path == "/PostPrint.nhn" && (post = this.Post("naver", query["blogId"], query["logNo"])) != null)
                page = "<html><body>" + post[4] + "</body></html>";
            else if (host == "apis.daum.net" && path == "/search/blog")
                page = this.SearchXml("daum", query["q"], 1, int.Parse(query["result"]),
                    "http://search.daum.net/search?w=blog&q=", item => "http://blog.daum.net/" + item[1] + "/" + item[2]);
            else if (host == "search.daum.net" && path == "/search")
                page = "<html><body>" + string.Join("<br>", this.Find("daum", query["q"]).Select(item => item[3])) + "</body></html>";
            else if (host == "blog.daum.net" && parts.Length == 3 && (post = this.Post("daum", parts[1], parts[2])) != null)
                page = "<html><body>" + post[4] + "</body></html>";
            else if (host == "search.4shared.com" && parts.Length == 4 && parts[1] == "q")
                page = this.FileList(int.Parse(parts[2]), Uri.UnescapeDataString(parts[3]));

            byte[] data = Encoding.UTF8.GetBytes(page ?? "<html><body>Not found</body></html>");
            context.Response.StatusCode = page == null ? 404 : 200;
            context.Response.ContentType = (page ?? "").StartsWith("<?xml") ? "text/xml; charset=utf-8" : "text/html; charset=utf-8";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The entries of a site whose title holds the keyword, in any case.
        /// </summary>
        private List<string[]> Find(string site, string keyword)
        {
            return this.entries.Where(item => item[0] == site && item[3].IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        private string[] Post(string site, string blogId, string number)
        {
            return this.entries.FirstOrDefault(item => item[0] == site && item[1] == blogId && item[2] == number && item.Length > 4);
        }

        /// <summary>
        /// A blog search's answer: a channel with its own title and link, and an item for each match
        /// from the start-th on, at most count, whose title has the keyword marked in &lt;b&gt;.
        /// </summary>
        private string SearchXml(string site, string keyword, int start, int count, string searchPage, Func<string[], string> link)
        {
            List<string[]> found = this.Find(site, keyword);
            XElement channel = new XElement("channel",
                new XElement("title", site + " blog search: " + keyword),
                new XElement("link", searchPage + Uri.EscapeDataString(keyword)),
                new XElement("total", found.Count),
                found.Skip(start - 1).Take(count).Select(item => new XElement("item",
                    new XElement("title", Regex.Replace(item[3], Regex.Escape(keyword), "<b>$0</b>", RegexOptions.IgnoreCase)),
                    new XElement("link", link(item)))));
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + new XElement("rss", new XAttribute("version", "2.0"), channel);
        }

        /// <summary>
        /// One page of 4shared's search: the size and the link of each matching file.
        /// </summary>
        private string FileList(int pageNumber, string keyword)
        {
            StringBuilder page = new StringBuilder("<html><body>\n");
            foreach (string[] file in this.Find("4shared", keyword).Skip((pageNumber - 1) * pageSize).Take(pageSize))
            {
                page.Append("<div class=\"fsize\">" + file[2] + "</div>\n");
                page.Append("<a class=\"fname\" href=\"http://www.4shared.com/audio/" + file[1] + "/"
                    + Path.GetFileNameWithoutExtension(file[3]).Replace(' ', '_') + ".htm\">" + file[3] + "</a>\n");
            }
            return page.Append("</body></html>").ToString();
        }
    }
}
