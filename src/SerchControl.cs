/*
 * Runs one music search for a keyword and lists the file links it finds. The constructor picks the
 * site label from the option flags, starts the "Serching" animation and runs Serch on a worker
 * thread once the control loads. Serch queries the blog search APIs (option[0], option[1]) and/or
 * a 4shared search page (option[2]). Each hit starts an asynchronous WebClient download whose
 * completion callback scrapes the page for audio links and passes them to AddList. AddList works
 * on the UI thread, stops the animation on the first hit and keeps MusicList and txtList in step,
 * so DownloadMusic can map the selected row back to its URI. The page buttons reset this state and
 * run Serch again, and fuc_Remove disposes the clients and the parent control.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Xml;

namespace MusicDownloader
{
    /// <summary>
    /// 음악을 검색하거나 다운로드 받기 위한 폼
    /// </summary>
    public partial class SerchControl : UserControl
    {
        private const string naverapikey = "YOUR_NAVER_API_KEY";
        private const string daumapikey = "YOUR_DAUM_API_KEY";
        /// <summary>
        /// Counts the dots appended to stTimer; timer1_Tick resets it after the fifth dot.
        /// </summary>
        private int timer_num = 0;
        /// <summary>
        /// Page number: it goes into the 4shared search URL and is shown in lbNum; the page buttons
        /// keep it at 1 or more.
        /// </summary>
        private int num = 1;  //페이지수 초기값
        /// <summary>
        /// Holds the animated status text; the page buttons copy its current value back into
        /// txtKeyword when a new search starts.
        /// </summary>
        private string stTimer = "Serching";
        /// <summary>
        /// Entry i here is the URI of txtList item i, because AddList appends to both inside one
        /// UI-thread delegate.
        /// </summary>
        private List<string> MusicList = new List<string>();  //파일 URI
        /// <summary>
        /// Replaced by a new client on each Find4Shared call, so fuc_Remove disposes only the
        /// latest one.
        /// </summary>
        private WebClient web_4Share = new WebClient();
        private WebClient web_downloader = new WebClient();
        /// <summary>
        /// Every WebClient created for the Naver and Daum lookups is kept in these two lists so
        /// fuc_Remove can dispose all of them.
        /// </summary>
        private List<WebClient> list_webNaver = new List<WebClient>();
        private List<WebClient> list_webDaum = new List<WebClient>();
        /// <summary>
        /// Set to true by the 4shared scraper on its first hit and cleared by the page buttons; it
        /// decides between CantFind and showing the next-page button.
        /// </summary>
        private bool information;  //검색된 음악이 하나라도 있는지 확인
        private string keyword;
        /// <summary>
        /// Indexes 0, 1 and 2 are read, so the array must hold at least three flags.
        /// </summary>
        private bool[] option;

        public SerchControl(string _keyword, bool[] _option)
        {
            InitializeComponent();
            this.keyword = _keyword;
            this.option = _option;
            information = false;
            btnLeft.Visible = false;
            btnRight.Visible = false;

            string siteName;
            // Only the 4shared search is paged, so the page number is hidden when either blog
            // search is on, even if option[2] is also set.
            if (option[0] == true || option[1] == true)
            {
                this.lbNum.Visible = false;
                siteName = "Meta Blog";
            }
            else
                siteName = "4Shread.com";

            txtKeyword.Text = stTimer;
            timer1.Enabled = true;
            // += appends the site name to whatever text the box already holds.
            lblserchOption.Text += siteName;
            // Serch runs off the UI thread, so every control change it makes goes through Invoke;
            // Invoke needs the window handle, so the search starts once the control is loaded.
            System.Threading.Thread work = new System.Threading.Thread(new System.Threading.ThreadStart(Serch));
            this.Load += delegate(object sender, EventArgs e) { work.Start(); };
        }
       
        //--------------------이벤트 함수---------------------------
        /// <summary>
        /// 검색중(Serching)이라는 문자가 출력되도록함
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)   
        {
            // At 300 ms per tick the text grows from "Serching" to five trailing dots and is then
            // reset, so one full cycle takes six ticks.
            if (this.timer_num > 4)
            {
                this.stTimer = "Serching";
                txtKeyword.Text = this.stTimer;
                this.timer_num = 0;
            }
            else
            {
                this.stTimer += ".";
                txtKeyword.Text = this.stTimer;
                this.timer_num++;
            }
        }

        /// <summary>
        /// 검색 탭을 제거한다.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            // The work is in fuc_Remove so that code outside the control can trigger the same
            // cleanup.
            this.fuc_Remove();
        }

        /// <summary>
        /// 검색에 쓰인 WebClient와 타이머를 정리하고 부모 컨트롤을 제거한다.
        /// </summary>
        public void fuc_Remove()
        {            
            this.web_downloader.Dispose();
            this.web_4Share.Dispose();
            foreach (WebClient web in list_webDaum)
            {
                web.Dispose();
            }
            foreach (WebClient web in list_webNaver)
            {
                web.Dispose();
            }
            this.list_webNaver.Clear();
            this.list_webDaum.Clear();
            this.timer1.Dispose();
            // Disposes the container that holds this control, not the control alone; if the
            // control has no parent, this line throws NullReferenceException.
            this.Parent.Dispose();
        }

        /// <summary>
        /// 리스트에 파일이름, URL을 추가한다.
        /// </summary>
        /// <param name="title">파일 이름</param>
        /// <param name="source">파일 URL</param>
        /// <param name="size">파일 사이즈</param>
        public void AddList(string title, string source, string size)
        {
            // The lock makes concurrent callers from several download callbacks go through one at
            // a time. Invoke blocks until the UI thread has run the delegate, so entries are added
            // in the order the callers get the lock.
            lock (this)
            {
            // Only the first result reaches this branch: it stops the animation and replaces the
            // text with "Find Music".
            if (this.timer1.Enabled == true)
            {
                    this.timer1.Enabled = false;
                    MethodInvoker findMusicMsg = delegate()
                    {
                        txtKeyword.Text = "Find Music";
                    };
                    this.Invoke(findMusicMsg);
            }
            // The row number is read from MusicList.Count right after the add. With two entries
            // already listed and size "3 MB", the row is "3>[3 MB] title"; with an empty size it
            // is "3> title". DownloadMusic later splits on '>' to get the title back.
            MethodInvoker addEntry = delegate()
            {
                    MusicList.Add(source);
                    if (size != "")
                        txtList.Items.Add(MusicList.Count + ">[" + size + "] " + title);
                    else
                        txtList.Items.Add(MusicList.Count + "> " + title);
            };
            this.Invoke(addEntry);
            }
        }

        /// <summary>
        /// 검색해서 자기가 원하는 음악이 사이트에 있는지 확안하기 위한 함수
        /// </summary>
        public void Serch()
        {
            // Runs on a worker thread. The enabled sources run in the order Naver, Daum, 4shared.
            // Their downloads are asynchronous, so Serch returns before any results arrive.
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                if (this.option[0] == true)
                {
                    // The keyword is escaped so that spaces and non-ASCII characters survive in
                    // the query string. The result is read as XML straight from the response.
                    xmldoc.Load("http://openapi.naver.com/search?key=" + naverapikey + "&display=10&start=1&target=blog&sort=sim&query=" + Uri.EscapeDataString(this.keyword));
                    XmlNodeList list_link = xmldoc.GetElementsByTagName("link");
                    XmlNodeList list_title = xmldoc.GetElementsByTagName("title");
                    // Links and titles are paired by position, so the k-th link gets the k-th
                    // title. If there are fewer titles than links, the indexer returns null and
                    // the next line throws, which the generic catch reports.
                    int k = 0;
                    foreach (XmlNode item in list_link)
                    {
                        string title = list_title[k].InnerText;
                        // Removes bold tags and asterisks so the title is clean enough to show in
                        // the list.
                        title = title.Replace("<b>", "");
                        title = title.Replace("</b>", "");
                        title = title.Replace("*", "");
                        FindNaverBlog(item.InnerText, title);
                        k++;
                    }
                }
                if (this.option[1] == true)
                {
                    // Same pairing of links and titles as above. Each link found here goes to
                    // FindDaumBlog.
                    xmldoc.Load("http://apis.daum.net/search/blog?apikey=" + daumapikey + "&result=20&output=xml&q=" + Uri.EscapeDataString(this.keyword) + "&");
                    XmlNodeList list_link = xmldoc.GetElementsByTagName("link");
                    XmlNodeList list_title = xmldoc.GetElementsByTagName("title");
                    int k = 0;
                    foreach (XmlNode item in list_link)
                    {

                        string title = list_title[k].InnerText;
                        title = title.Replace("<b>", "");
                        title = title.Replace("</b>", "");
                        title = title.Replace("*", "");
                        FindDaumBlog(item.InnerText, title);
                        k++;
                    }

                }
                // This is the only request that uses num, so paging changes only the 4shared
                // results. Any enabled blog searches run again with the same query.
                if (this.option[2] == true)
                {
                    this.Find4Shared("http://search.4shared.com/q/" + this.num + "/" + Uri.EscapeDataString(this.keyword));
                }
            }
            catch (WebException)
            {
                // The message box is shown from the worker thread. Only the text change goes
                // through Invoke.
                MessageBox.Show("can't connet internet");
                this.timer1.Enabled = false;
                MethodInvoker errorMsg = delegate()
                {
                    this.txtKeyword.Text = "Serching error";
                };
                this.Invoke(errorMsg);
            }
            catch (Exception except)
            {
                // Any other failure, such as malformed XML or a null title, shows its message and
                // ends the search the same way.
                MessageBox.Show(except.Message);
                this.timer1.Enabled = false;
                MethodInvoker errorMsg = delegate()
                {
                    this.txtKeyword.Text = "Serching error";
                };
                this.Invoke(errorMsg);
            }
        }

        /// <summary>
        /// 4share사이트에서 검색하는 함수
        /// </summary>
        /// <param name="URL">검색 URL</param>
        public void Find4Shared(string URL)
        {
                // The completion handler is attached before the download starts, so the callback
                // cannot be missed.
                web_4Share = new WebClient();
                web_4Share.Encoding = Encoding.UTF8;
                web_4Share.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.Download_StartCallback_4Shared);  //다음 웹페이지 로딩이 완료되면 이벤트를 발생시키는 것이다.
                web_4Share.DownloadStringAsync(new Uri(URL));
        }

        /// <summary>
        /// 네이버 블로그를 검색하는 함수
        /// </summary>
        /// <param name="URL">검색 URL</param>
        /// <param name="title">파일 이름</param>
        public void FindNaverBlog(string URL, string title)
        {
            // Only links with this prefix are followed; any other link is dropped without creating
            // a client.
            if (!URL.StartsWith("http://openapi.naver.com/")) return;
                WebClient web_naver = new WebClient();
                web_naver.Encoding = Encoding.UTF8;
                web_naver.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.Download_StartCallback_Naver);
                // The title is passed as user state so the callback can label the links it finds.
                web_naver.DownloadStringAsync(new Uri(URL), title);
                list_webNaver.Add(web_naver);

        }

        /// <summary>
        /// 대음 검생 API로 검색함수
        /// </summary>
        /// <param name="URL">검색 URL</param>
        /// <param name="title">파일 이름</param>
        public void FindDaumBlog(string URL, string title)
        {
                WebClient web_Daum = new WebClient();
                web_Daum.Encoding = Encoding.UTF8;
                // Daum blog pages go straight to the link extractor, while Naver pages need a
                // second fetch first (see Download_StartCallback_Naver).
                web_Daum.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.Download_StartCallback_FindUri);
                web_Daum.DownloadStringAsync(new Uri(URL), title);
                list_webDaum.Add(web_Daum);

        }

        /// <summary>
        /// 4share 사이트에서 음악을 검색한 후 결과에 대해 페이지를 출력해준다.
        /// </summary>
        private void Download_StartCallback_4Shared(Object sender, DownloadStringCompletedEventArgs e)
        {
            // A cancelled or failed download shows both page buttons so the user can retry another
            // page.
            if (e.Cancelled || e.Error != null)
            {
                this.timer1.Enabled = false;
                MethodInvoker errorMsg = delegate()
                    {
                        this.txtKeyword.Text = "Serching error";
                        this.btnLeft.Visible = true;
                        this.btnRight.Visible = true;
                    };
                this.Invoke(errorMsg);
            }
            else
            {
                // Each pass of the loop reads an optional size, then the next fname anchor, its
                // link and its text. It then cuts away everything already read.
                string tempStr = e.Result;
                string SongUri = "";
                string songName;
                string size = "";
                int indexlength;
                int titleindex;
                int linkEnd;
                int endindex = 0;
                while (true)
                {
                    if ((indexlength = tempStr.IndexOf("fsize")) != -1)
                    {
                        // Skips the five letters of "fsize" plus two more characters: for a marker
                        // at 200, the size is read from 207 up to the next '<'. If a later entry
                        // has no marker, size keeps the previous entry's value.
                        indexlength += 7;
                        if ((endindex = tempStr.IndexOf("<", indexlength)) != -1)
                            size = tempStr.Substring(indexlength, endindex - indexlength);
                    }
                    // The title search starts at endindex, so a file name is only taken after the
                    // size just read; if no size was found, endindex is 0 (reset after each cut)
                    // and the search starts at the beginning.
                    if ((titleindex = tempStr.IndexOf("class=\"fname\"", endindex)) == -1)
                    {
                        break;
                    }
                    if ((indexlength = tempStr.IndexOf("http://www.4shared.com/audio/", titleindex)) == -1)
                    {
                        break;
                    }
                    if ((linkEnd = tempStr.IndexOf("htm", indexlength)) == -1)
                    {
                        break;
                    }
                    // Moves past "htm" so the link keeps its full ending; for a link starting at
                    // 100 with "htm" at 140, linkEnd becomes 143 and the link is 43 characters.
                    linkEnd += 3;
                    if ((titleindex = tempStr.IndexOf(">", linkEnd)) == -1)
                    {
                        break;
                    }
                    titleindex += 1;
                    if ((endindex = tempStr.IndexOf("</a>", linkEnd)) == -1)
                    {
                        break;
                    }
                    SongUri = tempStr.Substring(indexlength, linkEnd - indexlength);
                    songName = tempStr.Substring(titleindex, endindex - titleindex);
                    // Cuts the string up to the closing tag, so the next IndexOf calls find the
                    // next entry.
                    tempStr = tempStr.Remove(0, endindex);
                    endindex = 0;
                    this.information = true;
                    // A page lists at most ten files; the loop stops once ten are listed.
                    if (this.MusicList.Count != 10)
                    {
                        this.AddList(songName, SongUri, size);
                    }
                    else break;
                }  //end while
                // The previous-page button appears only from page 2 on.
                if (this.num != 1)
                {
                    MethodInvoker SerchPrevParm = delegate()
                        {
                            this.btnLeft.Visible = true;
                        };
                    this.Invoke(SerchPrevParm);
                }
                // The next-page button is shown only when this page had at least one result.
                if (this.information == false)  //결과가 하나도 없는 경우
                {
                    this.CantFind();
                }
                else
                {
                    MethodInvoker SerchNextParm = delegate()
                        {
                            this.btnRight.Visible = true;
                        };
                    this.Invoke(SerchNextParm);
                }
            }
        }

        /// <summary>
        /// 음악을 찾지못하면 지정된 문자를 출력한다.
        /// </summary>
        private void CantFind()
        {
            // Can be called from any thread, so the timer and label changes all go through Invoke.
            // It also shows the current page number.
            this.Invoke(new MethodInvoker(delegate()
            {
                this.timer1.Enabled = false;
                this.txtKeyword.Text = "Sorry Mate, Can't find result";
                this.lbNum.Text = this.num.ToString();
            }));
        }

        /// <summary>
        /// 네이버 블로그를 검색해서 URI를 찾아낸다.
        /// </summary>
        private void Download_StartCallback_Naver(Object sender, DownloadStringCompletedEventArgs e)
        {
            // Only cancellation is checked here; a failed download is caught when e.Result is read
            // below.
            if (e.Cancelled)
            {
                this.timer1.Enabled = false;
                MethodInvoker errorMsg = delegate()
                {
                    txtKeyword.Text = "Serching error";
                };
                this.Invoke(errorMsg);
            }
            else
            {
                string title;
                string tempStr;
                try
                {
                    title = e.UserState as string;
                    tempStr = e.Result;
                }
                catch (Exception)
                {
                    // Reading e.Result throws if the download failed; that post is skipped and the
                    // other posts' results stay.
                    return;
                }

                string uri = "";

                int indexlength;
                int titleindex;
                // Takes the first NBlogMain link in the fetched page, up to the &" that ends it.
                // If there is no such link, the post adds nothing.
                if ((indexlength = tempStr.IndexOf("http://blog.naver.com/NBlogMain.nhn")) == -1) return;
                if ((titleindex = tempStr.IndexOf("&\"", indexlength)) == -1) return;
                uri = tempStr.Substring(indexlength, titleindex - indexlength);

                if (!uri.StartsWith("http://blog.naver.com/"))
                {
                    return;
                }

                // blogId is the text between the first '=' and the first '&'; logNo is everything
                // after the last '='. For "...NBlogMain.nhn?blogId=abc&logNo=123" this gives
                // blogId "abc" and logNo "123", and the print page for those values is fetched
                // next.
                string blogId = uri.Substring(uri.IndexOf("=") + 1, uri.IndexOf("&") - uri.IndexOf("=") - 1);
                string logNo = uri.Substring(uri.LastIndexOf("=") + 1);
                uri = "http://blog.naver.com/PostPrint.nhn?blogId=" + blogId + "&logNo=" + logNo;
                // Each post gets its own WebClient: several of these callbacks run at once.
                WebClient web_post = new WebClient();
                web_post.Encoding = Encoding.UTF8;
                web_post.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.Download_StartCallback_FindUri);
                web_post.DownloadStringAsync(new Uri(uri), title);
                list_webNaver.Add(web_post);
            }
        }

        /// <summary>
        /// 대음 사이트에서 URI를 추출해내는 함수
        /// </summary>
        private void Download_StartCallback_FindUri(Object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                this.timer1.Enabled = false;
                MethodInvoker errorMsg = delegate()
                {
                    txtKeyword.Text = "Serching error";
                };
                this.Invoke(errorMsg);
            }
            else
            {
                string title;
                string tempStr;
                try
                {
                    title = e.UserState as string; //파일의 이름 저장
                    tempStr = e.Result;   //다운로드 받은 텍스트
                }
                catch (Exception)
                {
                    // A page that fails to download is skipped, like one with no music in it.
                    return;
                }
                bool status = false;

                // Each pass takes one link and removes it from tempStr; the loop ends when no
                // .wma, .mp3 or .asx is left.
                while (true)
                {
                    string SongUri = "";
                    int musUrl;
                    // musUrl is the index just past the extension. A missing match gives -1 + 4 =
                    // 3, so >= 4 means found. Every .wma is taken before any .mp3, and every .mp3
                    // before any .asx.
                    if ((musUrl = tempStr.IndexOf(".wma", StringComparison.CurrentCultureIgnoreCase) + 4) >= 4) status= true;
                    else if ((musUrl = tempStr.IndexOf(".mp3", StringComparison.CurrentCultureIgnoreCase) + 4) >= 4) status = true;
                    else if ((musUrl = tempStr.IndexOf(".asx", StringComparison.CurrentCultureIgnoreCase) + 4) >= 4) status = true;
                    if (status)
                    {
                        int startindex;
                        int startindex_temp;
                        startindex = tempStr.LastIndexOf("http://", musUrl);
                        if (musUrl - startindex > 100 || startindex == -1)
                        {
                            if((startindex_temp =tempStr.LastIndexOf("mms://", musUrl)) != -1)
                                startindex = startindex_temp;
                            else
                            startindex = musUrl - 5;
                        }
                        if (startindex!= -1)
                        {
                            // Only spans longer than 16 characters are kept as links. Shorter
                            // spans, like the five-character fallback, are still cut out so the
                            // next pass finds the next extension.
                            if (musUrl - startindex >16)
                                SongUri = tempStr.Substring(startindex, musUrl - startindex);
                            tempStr = tempStr.Remove(startindex, musUrl - startindex);
                        }

                    }
                    else break;
                    status= false;
                    // A kept link is listed under the post's title. A span too short to keep calls
                    // CantFind, which stops the timer and sets the not-found text.
                    if (SongUri != "")
                    {
                        AddList(title, SongUri, "");
                    }
                    else
                    {
                        this.CantFind();
                    }

                }
            }
        }

        /// <summary>
        /// 리스트박스에서 선택된 목록을 이름과 작가 파일명으로 불러들인다
        /// </summary>
        /// <returns>string[0] = 제목, string[1] = URI</returns>
        public string[] DownloadMusic()
        {
            string[] music;
            // With no row selected, the pair is the placeholder title and "error" instead of a
            // URI.
            if (txtList.SelectedIndex >= 0)
            {
                string str = txtList.SelectedItem.ToString();
                // parts[1] is the text between the first and second '>': "3>[3 MB] song" gives "[3
                // MB] song". A title that contains '>' is cut at that character.
                string[] parts = str.Split('>');
                int index = txtList.SelectedIndex;
                music = new string[]{parts[1] , MusicList[index]};
            }
            else
            {
                music = new string[] {"<선택안됨>", "error"};
            }
            return music;
        }

        /// <summary>
        /// 다음페이지로 이동하는 버튼
        /// </summary>
        private void btnRight_Click(object sender, EventArgs e)
        {
            // Clears this page's results and hides both page buttons until the new search shows
            // them again, then runs Serch on a fresh worker thread.
            this.MusicList.Clear();
            this.txtList.Items.Clear();
            this.information = false;
            this.num++;  //페이지번호 +1
            this.lbNum.Text = this.num.ToString();
            this.btnLeft.Visible = false;
            this.btnRight.Visible = false;
            this.txtKeyword.Text = this.stTimer;
            this.timer1.Enabled = true;
            System.Threading.Thread work = new System.Threading.Thread(new System.Threading.ThreadStart(Serch));
            work.Start();
        }

        /// <summary>
        /// 이전 페이지로 이동하는 함수.
        /// </summary>
        private void btnLeft_Click(object sender, EventArgs e)
        {
            // Stops num from going below 1, even though the button is hidden on page 1.
            if (this.num != 1)   //처음 페이지가 아닌경우
            {
                this.MusicList.Clear();
                this.txtList.Items.Clear();
                this.information = false;
                this.num--;  //페이지번호를 -1
                this.lbNum.Text = this.num.ToString();
                this.btnLeft.Visible = false;
                this.btnRight.Visible = false;
                this.txtKeyword.Text = this.stTimer;
                this.timer1.Enabled = true;
                System.Threading.Thread work = new System.Threading.Thread(new System.Threading.ThreadStart(Serch));
                work.Start();
            }
        }
    }
}
