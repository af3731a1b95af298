using System;
using System.Drawing;
using System.Windows.Forms;

namespace MusicDownloader
{
    /// <summary>
    /// SerchControl을 탭에 올려 검색하고, 선택된 음악의 제목과 URI를 출력하는 예제 폼
    /// </summary>
    public class ExampleForm : Form
    {
        private TabControl tabSerch = new TabControl();
        private Button btnDownload = new Button();

        /// <param name="keyword">검색어</param>
        /// <param name="option">option[0] = Naver, option[1] = Daum, option[2] = 4Shared</param>
        public ExampleForm(string keyword, bool[] option)
        {
            this.Text = "Music Downloader";
            this.ClientSize = new Size(410, 240);
            this.tabSerch.Dock = DockStyle.Fill;
            this.tabSerch.TabIndex = 1;
            // The button goes first in the tab order: under Mono, focus moving onto the TabControl
            // after its last page was removed throws in TabControl.OnEnter.
            this.btnDownload.Text = "Download";
            this.btnDownload.Dock = DockStyle.Bottom;
            this.btnDownload.TabIndex = 0;
            this.btnDownload.Click += new EventHandler(this.btnDownload_Click);
            TabPage page = new TabPage(keyword);
            this.tabSerch.TabPages.Add(page);
            this.Controls.Add(this.tabSerch);
            this.Controls.Add(this.btnDownload);
            // SerchControl starts searching once it is loaded, and its search thread calls Invoke:
            // it is made once the window is shown and its tab page is in the TabControl.
            this.Shown += delegate(object sender, EventArgs e)
            {
                page.Controls.Add(new SerchControl(keyword, option));
            };
        }

        /// <summary>
        /// 선택된 탭의 음악 제목과 URI를 출력한다.
        /// </summary>
        private void btnDownload_Click(object sender, EventArgs e)
        {
            if (this.tabSerch.TabCount == 0) return;
            string[] music = ((SerchControl)this.tabSerch.SelectedTab.Controls[0]).DownloadMusic();
            Console.WriteLine(music[0]);
            Console.WriteLine(music[1]);
        }

        /// <summary>
        /// Example.exe KEYWORD SITE... (SITE: naver, daum, 4shared)
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string[] sites = { "naver", "daum", "4shared" };
            bool[] option = new bool[sites.Length];
            bool known = args.Length >= 2;
            for (int i = 1; i < args.Length; i++)
            {
                int site = Array.IndexOf(sites, args[i]);
                if (site < 0) known = false;
                else option[site] = true;
            }
            if (!known)
            {
                Console.Error.WriteLine("usage: Example.exe KEYWORD SITE... (SITE: naver, daum, 4shared)");
                return;
            }
            Application.Run(new ExampleForm(args[0], option));
        }
    }
}
