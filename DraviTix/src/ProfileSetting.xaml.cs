/*
 * A page whose only behavior is building its XAML-declared layout when it is constructed.
 */
namespace DraviTix
{
	using System.Net.WebSockets;
	using Newtonsoft.Json;
	using Rg.Plugins.Popup.Extensions;
	using Xamarin.Essentials;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	// 업무 프로필 설정
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfileSetting : ContentPage
	{
		#region [[ 초기화 ]]
		// 생성자
		public ProfileSetting()
		{
			// Creates the controls declared in the page's XAML; this must run before any of them
			// are used.
			InitializeComponent();
		}
		#endregion
	}
}
