/*
 * Loads an order's details at construction; the button then either replaces this modal with a
 * record-creation page or shows the order's video ID.
 */
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
	/// <summary>
	/// 订单编辑界面（更新视频ID）
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrderEdit : ContentPage
	{
		/// <summary>
		/// Null until Init's fetch finishes; clicks before then do nothing.
		/// </summary>
		private OrderInfoData infoDataChange;
		/// <summary>
		/// 初始化
		/// </summary>
		public OrderEdit(string orderId)
		{
			InitializeComponent();
			Init(orderId);
		}

		private async void Init(string orderId)
		{
			infoDataChange = await BaseModle.DATA_MANAGER.OrderInfoWeb_Details(orderId);
		}

		private async void Button_Clicked(object sender, EventArgs e)
		{
			if (infoDataChange != null)
			{
				if(infoDataChange.recordid=="cccccccz")
				{
					Page v1 = new NavigationPage(new NewRecordPage(infoDataChange));
					// Popping first makes the new page replace this modal instead of stacking on
					// it.
					await Navigation.PopModalAsync();
					await Navigation.PushModalAsync(v1);
				}
				else
				{
					await DisplayAlert("视频编号",  "该订单视频编号为：" + infoDataChange.recordid, BaseModle.STR_OK);
				}
			}
		}
	}
}
