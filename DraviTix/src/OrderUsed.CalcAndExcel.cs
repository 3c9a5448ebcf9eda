using ClosedXML.Excel;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using DraviTix.CustomRenderer;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
	public partial class OrderUsed : ContentPage
	{
		private async void OrderCalcList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Clearing SelectedItem below raises SelectionChanged again with no selection; this
			// guard makes that second call return at once, and also lets the same order be picked
			// again later.
			if (((sender as CollectionView).SelectedItem) == null) return;

			(sender as CollectionView).SelectedItem = null;

			indicator.IsVisible = true;

			OrderInfoData orderInfoData = null;

			// Only the first selected item is read; the list may hold either customer or company
			// rows, so each type is tried in turn.
			object tItem = e.CurrentSelection[0];
			var custItem = tItem as OrderCustCalcData;
			if (custItem != null)
			{
				// The second argument is true only when the order was placed today by the device's
				// local date.
				orderInfoData = await App.RestService.GetOrderInfo(
					$"{custItem.오더번호}", custItem.주문일시.Date.Equals(DateTime.Today));

				if (orderInfoData != null)
				{
					// Customer rows carry one date-time, e.g. 2024-03-05 14:07 becomes "2024-03-05
					// 14:07" with two spaces.
					orderInfoData.접수일시 = custItem.주문일시.ToString("yyyy-MM-dd  HH:mm");
				}
			}
			else
			{
				tItem = e.CurrentSelection[0];
				var compItem = tItem as OrderCompCalcData;
				if (compItem != null)
				{
					orderInfoData = await App.RestService.GetOrderInfo(
						$"{compItem.오더번호}", compItem.주문일자.Date.Equals(DateTime.Today));

					if (orderInfoData != null)
					{
						// Company rows keep date and time apart, so they are joined with the same
						// two spaces, e.g. "2024-03-05" + "  " + the stored time text.
						orderInfoData.접수일시 = compItem.주문일자.ToString("yyyy-MM-dd") + "  " + compItem.주문시간;
					}
				}
			}

			// A null result covers both a failed request and a selection of neither row type.
			if (orderInfoData == null)
			{
				Common.Toast("오더 상세정보 받아오기 실패");
			}
			else
			{
				await Navigation.PushAsync(new OrderDetail(orderInfoData));
			}

			indicator.IsVisible = false;
		}

		async void DownloadExcel_Tapped(object sender, EventArgs e)
		{
			try
			{
				indicator.IsVisible = true;

				// The dates are written as yyyyMMdd whatever the culture, so no separator reaches the name.
				var filename = $"퀵프리즈_{pkFromDate.Date:yyyyMMdd}_{pkToDate.Date:yyyyMMdd}.xlsx";
				// Writing to the cache directory keeps the file out of app data the user manages;
				// FileMode.Create overwrites an earlier export with the same date range.
				var filepath = System.IO.Path.Combine(FileSystem.CacheDirectory, filename);

				// The list's ItemsSource must match this flag; a mismatched cast gives null and
				// the loop throws, which ends up in the catch below.
				if (isCompanyType)
				{
					var cvData = cvOrderCalcList.ItemsSource as IEnumerable<OrderCompCalcData>;

					using (XLWorkbook wb = new XLWorkbook())
					{
						var wws = wb.Worksheets.Add("이용내역");

						wws.Cell(1, 1).Value = "주문일자";
						wws.Cell(1, 2).Value = "주문시간";
						wws.Cell(1, 3).Value = "고객명";
						wws.Cell(1, 4).Value = "부서";
						wws.Cell(1, 5).Value = "담당";
						wws.Cell(1, 6).Value = "출발지";
						wws.Cell(1, 7).Value = "출발동";
						wws.Cell(1, 8).Value = "도착지";
						wws.Cell(1, 9).Value = "도착동";
						wws.Cell(1, 10).Value = "차량";
						wws.Cell(1, 11).Value = "구분";
						wws.Cell(1, 12).Value = "요금";
						wws.Cell(1, 13).Value = "탁송료";
						wws.Cell(1, 14).Value = "라이더";

						// Row 1 holds headers, so data starts at row 2.
						int cnt = 2;

						foreach (var item in cvData)
						{
							wws.Cell(cnt, 1).Value = item.주문일자;
							wws.Cell(cnt, 2).Value = item.주문시간;
							wws.Cell(cnt, 3).Value = item.고객명;
							wws.Cell(cnt, 4).Value = item.부서;
							wws.Cell(cnt, 5).Value = item.담당;
							wws.Cell(cnt, 6).Value = item.출발지;
							wws.Cell(cnt, 7).Value = item.출발동;
							wws.Cell(cnt, 8).Value = item.도착지;
							wws.Cell(cnt, 9).Value = item.도착동;
							wws.Cell(cnt, 10).Value = item.차량;
							wws.Cell(cnt, 11).Value = item.구분;
							wws.Cell(cnt, 12).Value = item.요금;
							wws.Cell(cnt, 13).Value = item.탁송료;
							wws.Cell(cnt, 14).Value = item.라이더;

							cnt++;
						}

						using (var stream = new FileStream(filepath, FileMode.Create, FileAccess.Write))
						{
							wb.SaveAs(stream);
						}
					}
				}
				else
				{
					var cvData = cvOrderCalcList.ItemsSource as IEnumerable<OrderCustCalcData>;

					using (XLWorkbook wb = new XLWorkbook())
					{
						var wws = wb.Worksheets.Add("이용내역");

						wws.Cell(1, 1).Value = "오더일자";
						wws.Cell(1, 2).Value = "주문일시";
						wws.Cell(1, 3).Value = "고객명";
						wws.Cell(1, 4).Value = "부서명";
						wws.Cell(1, 5).Value = "고객담당자";
						wws.Cell(1, 6).Value = "출발지";
						wws.Cell(1, 7).Value = "출발동";
						wws.Cell(1, 8).Value = "도착지";
						wws.Cell(1, 9).Value = "도착동";
						wws.Cell(1, 10).Value = "차량";
						wws.Cell(1, 11).Value = "구분";
						wws.Cell(1, 12).Value = "요금";
						wws.Cell(1, 13).Value = "탁송료";
						wws.Cell(1, 14).Value = "라이더";

						int cnt = 2;

						foreach (var item in cvData)
						{
							wws.Cell(cnt, 1).Value = item.오더일자;
							wws.Cell(cnt, 2).Value = item.주문일시;
							wws.Cell(cnt, 3).Value = item.고객명;
							wws.Cell(cnt, 4).Value = item.부서명;
							wws.Cell(cnt, 5).Value = item.고객담당자;
							wws.Cell(cnt, 6).Value = item.출발지;
							wws.Cell(cnt, 7).Value = item.출발동;
							wws.Cell(cnt, 8).Value = item.도착지;
							wws.Cell(cnt, 9).Value = item.도착동;
							wws.Cell(cnt, 10).Value = item.차량;
							wws.Cell(cnt, 11).Value = item.구분;
							wws.Cell(cnt, 12).Value = item.요금;
							wws.Cell(cnt, 13).Value = item.탁송료;
							wws.Cell(cnt, 14).Value = item.라이더;

							cnt++;
						}

						using (var stream = new FileStream(filepath, FileMode.Create, FileAccess.Write))
						{
							wb.SaveAs(stream);
						}
					}
				}

				ShareFileRequest sfr = new ShareFileRequest()
				{
					Title = $"이용내역",
					File = new ShareFile(filepath)
				};

				await Share.RequestAsync(sfr);
			}
			catch (Exception ex)
			{
				// Any failure, including a cancelled or failed share, is reported to App Center
				// without telling the user.
				Crashes.TrackError(ex);
			}

			indicator.IsVisible = false;
		}
	}
}
