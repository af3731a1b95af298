/*
 * Runs xUnit tests that drive SerchControl through ExampleForm against a SearchSites.Server on a
 * free loopback port, which is made the default web proxy so the requests for the real host names
 * reach it. Each test builds a form with Search and waits with Until, which pumps messages so the
 * control's search thread can deliver results. It then reads the control's parts by their names
 * through Part. Dispose closes the form the test made.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MusicDownloader.Tests
{
    /// <summary>
    /// SerchControl hosted in a tab page by the example's form, with the search sites' stand-in
    /// (stubs/SearchSites) answering on a free port and reached through the proxy setting. No test
    /// may reach a failed blog search: that shows a MessageBox on the search thread.
    /// </summary>
    public class SerchControlTests : IDisposable
    {
        /// <summary>
        /// The order follows ExampleForm's option array (Naver, Daum, 4shared), and each array
        /// turns on exactly one site.
        /// </summary>
        private static readonly bool[] naver = { true, false, false };
        private static readonly bool[] daum = { false, true, false };
        private static readonly bool[] fourShared = { false, false, true };
        /// <summary>
        /// Set by Search; every test calls Search, and Dispose relies on that.
        /// </summary>
        private ExampleForm form;

        /// <summary>
        /// Runs once, before the first test of the class, so all tests share one server and one
        /// proxy setting.
        /// </summary>
        static SerchControlTests()
        {
            int port = FreePort();
            // The Server constructor already starts its listener, so the port is bound before the
            // proxy points at it.
            SearchSites.Server sites = new SearchSites.Server(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalogue.txt"));
            // A background thread, so the endless Run loop does not keep the test process alive.
            new Thread(sites.Run) { IsBackground = true }.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        /// <summary>
        /// Binding port 0 lets the system pick an unused port, which is released again for the
        /// caller to use.
        /// </summary>
        private static int FreePort()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        public void Dispose()
        {
            this.form.Dispose();
        }

        private SerchControl Search(string keyword, bool[] option)
        {
            this.form = new ExampleForm(keyword, option);
            // Show raises Shown, and only then does ExampleForm add the SerchControl to the page.
            this.form.Show();
            TabPage page = this.form.Controls.OfType<TabControl>().Single().TabPages[0];
            Assert.True(Until(() => page.Controls.Count == 1));
            return (SerchControl)page.Controls[0];
        }

        /// <summary>
        /// Pumps the window's messages until done is true or the seconds have passed.
        /// </summary>
        private static bool Until(Func<bool> done, int seconds = 20)
        {
            // The test thread is the window's thread, so without DoEvents an Invoke from the
            // search thread would wait forever.
            DateTime limit = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < limit)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // done is checked once more, so a condition met just as time ran out still counts.
            return done();
        }

        private static T Part<T>(SerchControl serch, string name) where T : Control
        {
            return (T)serch.Controls[name];
        }

        /// <summary>
        /// Selects each entry in turn and gives what DownloadMusic hands the host, sorted.
        /// </summary>
        private static string[] Downloads(SerchControl serch)
        {
            ListBox list = Part<ListBox>(serch, "txtList");
            return Enumerable.Range(0, list.Items.Count).Select(i =>
            {
                list.SelectedIndex = i;
                // The two strings are joined with " | ", and the entries are sorted so that the
                // order in which posts were answered does not matter.
                return string.Join(" | ", serch.DownloadMusic());
            }).OrderBy(entry => entry, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void FourSharedSearchListsTenFilesAPageWithTheirSizesAndPages()
        {
            SerchControl serch = this.Search("love", fourShared);
            ListBox list = Part<ListBox>(serch, "txtList");
            Button next = Part<Button>(serch, "btnRight");
            Button previous = Part<Button>(serch, "btnLeft");
            // btnRight turning visible is the sign that a page has been listed.
            Assert.True(Until(() => next.Visible));
            // Ten items is the server's page size.
            Assert.Equal(10, list.Items.Count);
            Assert.Equal("1>[2.7 MB] Love Story 1.mp3", list.Items[0]);
            Assert.False(previous.Visible);

            next.PerformClick();
            Assert.True(Until(() => next.Visible));
            // Page 2 skips (2 - 1) * 10 = 10 matches, and the numbering starts again at 1.
            Assert.Equal(new object[] { "1>[5.5 MB] love story 12 remix.mp3", "2>[6.6 MB] Love Again.mp3", "3>[3.2 MB] Love Story 1 instrumental.wma" },
                list.Items.Cast<object>());
            Assert.Equal("2", Part<Label>(serch, "lbNum").Text);
            Assert.True(previous.Visible);
            list.SelectedIndex = 1;
            // The server builds the link from the file id and the name without its extension, with
            // spaces turned into underscores: "Love Again.mp3" gives Love_Again.htm.
            Assert.Equal(new[] { "[6.6 MB] Love Again.mp3", "http://www.4shared.com/audio/4Ee6fsFV/Love_Again.htm" }, serch.DownloadMusic());

            previous.PerformClick();
            Assert.True(Until(() => next.Visible));
            Assert.Equal(10, list.Items.Count);
            Assert.Equal("1>[2.7 MB] Love Story 1.mp3", list.Items[0]);
            Assert.Equal("1", Part<Label>(serch, "lbNum").Text);
        }

        [Fact]
        public void FourSharedSearchWithoutMatchSaysSoAndSelectsNothing()
        {
            SerchControl serch = this.Search("nosuchsong", fourShared);
            Assert.True(Until(() => Part<TextBox>(serch, "txtKeyword").Text == "Sorry Mate, Can't find result"));
            Assert.False(Part<Button>(serch, "btnRight").Visible);
            Assert.False(Part<Button>(serch, "btnLeft").Visible);
            // With nothing listed, DownloadMusic hands back these two strings.
            Assert.Equal(new[] { "<선택안됨>", "error" }, serch.DownloadMusic());
        }

        [Fact]
        public void FourSharedSearchThatCannotReachTheSiteSaysSoAndOffersThePages()
        {
            IWebProxy sites = WebRequest.DefaultWebProxy;
            // Nothing listens on a fresh free port, so every request fails; the finally block
            // restores the shared proxy for the later tests.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + FreePort());
            try
            {
                SerchControl serch = this.Search("love", fourShared);
                Assert.True(Until(() => Part<TextBox>(serch, "txtKeyword").Text == "Serching error"));
                Assert.True(Part<Button>(serch, "btnRight").Visible);
            }
            finally
            {
                WebRequest.DefaultWebProxy = sites;
            }
        }

        [Fact]
        public void NaverSearchListsTheMusicOfEveryMatchingPostAndSkipsADeletedOne()
        {
            SerchControl serch = this.Search("love", naver);
            ListBox list = Part<ListBox>(serch, "txtList");
            // The search thread adds entries as posts are answered, so the test first waits for
            // all four.
            Assert.True(Until(() => list.Items.Count == 4));
            // Until must give false after two seconds: no fifth entry appears, not even from the
            // deleted post, which the server answers with 404.
            Assert.False(Until(() => list.Items.Count > 4 || serch.IsDisposed, 2));
            Assert.Equal(new[]
            {
                " First love on the cello | http://media.example.net/cello/first.wma",
                " Love songs for a sunny day | http://music.example.com/sunny/evening.wma",
                " Love songs for a sunny day | http://music.example.com/sunny/morning.mp3",
                " Old love jazz standards | http://files.example.org/standards/side_a.mp3",
            }, Downloads(serch));
            Assert.Equal("Find Music", Part<TextBox>(serch, "txtKeyword").Text);
        }

        [Fact]
        public void DaumSearchListsEachMusicLinkUnderItsPostAndNothingForAPostWithoutOrDeleted()
        {
            SerchControl serch = this.Search("love", daum);
            ListBox list = Part<ListBox>(serch, "txtList");
            Assert.True(Until(() => list.Items.Count == 4));
            // As with Naver, this waits two seconds to prove that no entry appears for the post
            // without music or for the deleted one.
            Assert.False(Until(() => list.Items.Count > 4 || serch.IsDisposed, 2));
            Assert.Equal(new[]
            {
                " Love ballads | http://music.example.com/ballads/first.wma",
                " Love ballads | http://music.example.com/ballads/second.mp3",
                " Love radio | http://radio.example.net/love/playlist.asx",
                " Love radio | mms://stream.example.net/love/live.wma",
            }, Downloads(serch));
        }

        [Fact]
        public void SearchStartsOnceTheControlIsLoaded()
        {
            TabPage page = (TabPage)this.Search("rain", fourShared).Parent;
            SerchControl serch = new SerchControl("rain", fourShared);
            ListBox list = Part<ListBox>(serch, "txtList");
            // A control that is not yet on a page has not loaded, so after a second it still lists
            // nothing.
            Assert.False(Until(() => list.Items.Count > 0, 1));

            // Being added to the shown page loads it, and its search finds the one "rain" file.
            page.Controls.Add(serch);
            Assert.True(Until(() => list.Items.Count == 1));
        }

        [Fact]
        public void RemoveTakesTheTabAway()
        {
            SerchControl serch = this.Search("rain", fourShared);
            Assert.True(Until(() => Part<Button>(serch, "btnRight").Visible));
            Assert.Equal("1>[5.1 MB] Rain Walk.mp3", Part<ListBox>(serch, "txtList").Items[0]);
            TabPage page = (TabPage)serch.Parent;
            TabControl tabs = (TabControl)page.Parent;

            // Remove takes the page out of the TabControl and disposes it.
            Part<Button>(serch, "btnRemove").PerformClick();
            Assert.Equal(0, tabs.TabCount);
            Assert.True(page.IsDisposed);
        }
    }
}
