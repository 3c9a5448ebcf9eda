/*
 * Shows a popup list of department strings and lets a caller await the chosen one. Show pushes the
 * page and awaits _tcs, which selecting an item completes with that string, and the back button, a
 * background tap or the close button complete with null. _tcs exists only after Show runs.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
  [XamlCompilation( XamlCompilationOptions.Compile )]
  public partial class PopupDeptList : Rg.Plugins.Popup.Pages.PopupPage
  {
    private TaskCompletionSource<string> _tcs;
    private bool isRunning = false;

    public PopupDeptList( string[] deptArr )
    {
      InitializeComponent();

      int arrCnt = deptArr.Count();

      // The height is kept between 3 and 8 rows: 12 items give 8 rows, and 1 item gives 3 rows.
      if (arrCnt > 8)
        arrCnt = 8;
      else if (arrCnt < 3)
        arrCnt = 3;

      clvDeptList.HeightRequest = arrCnt * (50 * App.SizeRatio);

      clvDeptList.ItemsSource = deptArr;
    }

    public async Task<string> Show()
    {
      _tcs = new TaskCompletionSource<string>();

      await PopupNavigation.Instance.PushAsync( this );

      return await _tcs.Task;
    }

    protected override bool OnBackButtonPressed()
    {
      // TrySetResult ignores a second completion, so several exit paths can fire.
      _tcs?.TrySetResult( null );

      return base.OnBackButtonPressed();
    }

    protected override bool OnBackgroundClicked()
    {
      _tcs?.TrySetResult( null );

      return base.OnBackgroundClicked();
    }

    private async void CloseButton_Clicked( object sender, EventArgs e )
    {
      (sender as Xamarin.Forms.View).IsEnabled = false;

      _tcs?.TrySetResult( null );

      await PopupNavigation.Instance.PopAsync( true );

      (sender as Xamarin.Forms.View).IsEnabled = true;
    }

    private async void DeptList_SelectionChanged( object sender, Xamarin.Forms.SelectionChangedEventArgs e )
    {
      if ((sender as Xamarin.Forms.CollectionView).SelectedItem == null)
        return;

      (sender as Xamarin.Forms.CollectionView).SelectedItem = null;

      // The flag blocks a second selection while the pop is still awaited.
      if (isRunning)
        return;

      isRunning = true;

      await PopupNavigation.Instance.PopAsync( true );

      _tcs?.TrySetResult( e.CurrentSelection[0] as string );

      isRunning = false;
    }
  }
}
