/*
 * Shows one document in a web view, with the title and source chosen by the flag string passed to
 * the constructor. "owner" loads a fixed remote page, "receipt" loads the URL the caller passes
 * in, and any other flag loads embedded HTML from the assembly's resources.
 */
using System;
using System.Reflection;
using System.IO;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DraviTix.CustomView;


namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        #region 생성자 - WebPage(string flagName, string url = null)
        /// <summary>
        /// The url argument is read only for "receipt"; every other flag ignores it.
        /// </summary>
        public WebPage(string flagName, string url = null)
        {
            // This must run first, because cvTopView and wvContent exist only after
            // InitializeComponent builds the page.
            InitializeComponent();

            // A null flagName throws here, and the match is case-sensitive, so "Owner" falls
            // through to resource loading.
            if (flagName.Equals("owner"))
            {
                cvTopView.Title = "사업자 정보";
                wvContent.Source = "https://www.ftc.go.kr/bizCommPop.do?wrkr_no=1234567890";
            }
            else if (flagName.Equals("receipt"))
            {
                cvTopView.Title = "카드 영수증 조회";
                wvContent.Source = url;
            }
            else
            {
                // Any other flag keeps the default title but still tries to load a resource.
                if (flagName.Equals("terms"))
                {
                    cvTopView.Title = "이용 약관";
                }
                else if (flagName.Equals("privacy"))
                {
                    cvTopView.Title = "개인정보 처리 방침";
                }

                HtmlWebViewSource source = new HtmlWebViewSource();

                // The resource name is built from flagName, so any flag other than owner or
                // receipt needs an embedded file named DraviTix.Resources.<flagName>.html;
                // otherwise the stream is null and the StreamReader constructor throws.
                using (StreamReader reader = new StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("DraviTix.Resources." + flagName + ".html")))
                {
                    source.Html = reader.ReadToEnd();
                }

                // The HTML is passed as an HtmlWebViewSource, not as a URL string.
                wvContent.Source = source;
            }
        }
        #endregion
    }
}
