using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupAlert : PopupPage
    {
		/// <summary>
		/// Null until Show runs, so a back press, background tap or button before Show sets no
		/// result; each new Show replaces it, and TrySetResult keeps only the first answer.
		/// </summary>
		private TaskCompletionSource<bool?> _tcs = default(TaskCompletionSource<bool?>);
		/// <summary>
		/// Which button means true; the other one always returns the opposite.
		/// </summary>
		private bool _isLeftBtnTrue = false;							//왼쪽이 bool true;

		public string BtnLeftText { set { btnLeft.Text = value; } }
		public string BtnRightText { set { btnRight.Text = value; } }
		public Thickness ContentPadding { set { cvContent.Padding = value; } }
		/// <summary>
		/// Fixes the content height; without it the content view sizes to its content.
		/// </summary>
		public int ContentHeight { set { cvContent.HeightRequest = value; } }

		/// <summary>
		/// Content that is a View is shown as is; anything else becomes a label from its ToString,
		/// so null content throws.
		/// </summary>
		public PopupAlert(string title, object content, bool isTwoButton = true, bool isLeftBtnTrue = false)
		{
			InitializeComponent();

			lbTitle.Text = title;							//제목을 set;
			
			_isLeftBtnTrue = isLeftBtnTrue;

			//버튼이 하나일 경우;
			if(isTwoButton == false)
			{
				// With one button only btnRight stays; moved into column 0, it returns
				// !isLeftBtnTrue.
				gdButtonSet.Children.Remove(btnLeft);
				Grid.SetColumn(btnRight, 0);
			}

			//콘텐츠가 뷰일 경우 뷰를 담는다
			if (content is View view)
				cvContent.Content = view;
			//뷰가 아닐 경우 레이블로 텍스트 생성
			else
				cvContent.Content = new Label
				{
					Text = content.ToString(),
					FontSize = 16,
					Style = (Style)Application.Current.Resources["medium-black"],
					HorizontalTextAlignment = TextAlignment.Center,
				};
		}

		//팝업 띄우기
		public async Task<bool?> Show()
		{
			//결과를 처리할 TaskCompletionSource 생성
			_tcs = new TaskCompletionSource<bool?>();

			//팝업 띄우기
			await PopupNavigation.Instance.PushAsync(this);

			//사용자가 버튼을 누르기 전까지 대기하며 버튼을 누르면 결과를 반환해줌
			return await _tcs.Task;
		}

		//백버튼으로 팝업 종료
		protected override bool OnBackButtonPressed()
		{
			//결과 값 넘기기
			_tcs?.TrySetResult(default(bool?));

			// The base result decides whether the back press is consumed; the result is set first
			// so the awaiting caller gets null.
			return base.OnBackButtonPressed();
		}

		//백그라운드 터치로 팝업 닫기
		protected override bool OnBackgroundClicked()
		{
			//결과 값 넘기기
			_tcs?.TrySetResult(default(bool?));

			// The popup still closes through the base handling, so null is set before it runs.
			return base.OnBackgroundClicked();
		}

		//닫기버튼으로 팝업 닫기
		private async void CloseButton_Clicked(object sender, EventArgs e)
		{
			((sender as View).IsEnabled) = false;

			//결과 값 넘기기
			_tcs?.TrySetResult(default(bool?));

			//결과 값 전송 후 팝업 닫기
			await PopupNavigation.Instance.PopAsync();

			((sender as View).IsEnabled) = true;
		}

		//왼쪽 버튼으로 팝업 닫기
		private async void ButtonLeft_Clicked(object sender, EventArgs e)
		{
			((sender as View).IsEnabled) = false;

			//결과 값 넘기기
			_tcs?.TrySetResult(_isLeftBtnTrue);

			//결과 값 전송 후 팝업 닫기
			await PopupNavigation.Instance.PopAsync();

			((sender as View).IsEnabled) = true;
		}

		//오른쪽 버튼으로 팝업 닫기
		private async void ButtonRight_Clicked(object sender, EventArgs e)
		{
			((sender as View).IsEnabled) = false;

			//결과 값 넘기기
			_tcs?.TrySetResult(!_isLeftBtnTrue);

			//결과 값 전송 후 팝업 닫기
			await PopupNavigation.Instance.PopAsync();

			((sender as View).IsEnabled) = true;
		}
    }
}
