/*
 * Fills the mileage page in two passes. The first pass reads rows cached in the local SQLite table
 * and shows the five newest entries plus a month-over-month change. The second pass fetches the
 * server list by staff ID, then updates the record count, the full list and the same change label,
 * and copies the rows into the local table in the background. __init builds the controls before
 * either pass touches them, and it starts the server pass only after the cached figures are on
 * screen.
 */
using DraviTix.Model;
using QuickStd;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class MileagePage : ContentPage
  {
    async void __init()
    {
      InitializeComponent();


      // Awaited only after InitializeComponent, so cvLatestMileage and lbMileage exist when the
      // rows arrive.
      var latestData = await QuickSqliteStd.GetInstance().CreateConnection().Table<MileageModel>().ToListAsync();
      if (latestData != null && latestData.Count != 0)
      {

        // Sorting descending and taking five keeps the five latest dates, listed
        // newest first.
        var nowLatestData = latestData.OrderByDescending(a => a.Date).Take(5).ToList();
        foreach (var item in nowLatestData)
        {
          item.DateString = item.Date.ToString("yyyy/MM/dd (ddd)");
        }

        cvLatestMileage.ItemsSource = nowLatestData;

        // The latest window covers dates from one month ago onward. The earlier window is the
        // month before that, so a date exactly one month back falls in the latest window.
        var mileageArray1 = latestData.Where(a => a.Date >= DateTime.Now.AddMonths(-1)).ToList();
        var mileageArray2 = latestData.Where(a => a.Date >= DateTime.Now.AddMonths(-2) && a.Date < DateTime.Now.AddMonths(-1)).ToList();

        if (mileageArray1.Count != 0 && mileageArray2.Count != 0)
        {
          // Each window's mileage is its last row minus its first row, taken in the order the
          // table returned them; the rows are not sorted by date here.
          double mileage1 = mileageArray1[mileageArray1.Count - 1].TotalMileage - mileageArray1[0].TotalMileage;
          double mileage2 = mileageArray2[mileageArray2.Count - 1].TotalMileage - mileageArray2[0].TotalMileage;

          // For example, 1200 driven in the latest window and 1000 in the earlier one gives 200,
          // shown as "+200".
          double mileage = mileage1 - mileage2;


          //if mileage increased, set lbMileage text to "+" + mileage.

          if (mileage > 0)
          {
            lbMileage.Text = "+" + Math.Round(mileage).ToString();
          }
          else
          {
            // Zero or a drop is shown without a plus sign, such as "-150".
            lbMileage.Text = Math.Round(mileage).ToString();
          }


        }
        else
        {
          // A difference needs rows in both windows, so one empty window shows "-".
          lbMileage.Text = "-";
        }

      }
      
      
      else
      {
        lbMileage.Text = "-";
      }
      
      
      // Server figures overwrite lbMileage when they arrive.
      InitAllMileageData();


    }

    async void InitAllMileageData()
    {
      indicator.IsVisible = true;
      indicator.IsRunning = true;


      // A null result is treated as a failed connection.
      var model = await QuickRestFulStd.GetInstance().GetAsync<List<MileageModel>>(Statics.USERINFO.StaffID, "mileage?staffId=");

      if (model == null)
      {
        indicator.IsVisible = false;
        indicator.IsRunning = false;

        DeviceEx.Toast("Cannot connect to server, Please try again!");

        return;

      }
      
      if (model.Count == 0)
      {
        lbCount.Text = "You have 0 records.";
        indicator.IsVisible = false;
        indicator.IsRunning = false;

      }
      
      else
      {
        lbCount.Text = "You have already " + model.Count + " records. Last updated: " + DateTime.Now.ToString("yyyy/MM/dd");
        indicator.IsVisible = false;
        indicator.IsRunning = false;

        // Not awaited, so each row is inserted one at a time while the lists are updated.
        Task.Run(async () =>
        {

          foreach (var item in model)
          {

            await QuickSqliteStd.GetInstance().CreateConnection().InsertAsync(item);

          }

        });

        cvAllMileage.ItemsSource = model;

        // Sorting by Date makes the first and last rows the earliest and latest readings.
        var lastItem = model.Where(a => a.Date >= DateTime.Now.AddMonths(-1)).OrderBy(a => a.Date).ToList();
        var lastItem2 = model.Where(a => a.Date >= DateTime.Now.AddMonths(-2) && a.Date < DateTime.Now.AddMonths(-1)).OrderBy(a => a.Date).ToList();

        if (lastItem.Count != 0 && lastItem2.Count != 0)
        {
          double mileage1 = lastItem[lastItem.Count - 1].TotalMileage - lastItem[0].TotalMileage;

          double mileage2 = lastItem2[lastItem2.Count - 1].TotalMileage - lastItem2[0].TotalMileage;

          double mileage = mileage1 - mileage2;


          //if mileage increased, set lbMileage text to "+" + mileage.

          if (mileage > 0)
          {
            lbMileage.Text = "+" + Math.Round(mileage).ToString();
          }
          else
          {
            lbMileage.Text = Math.Round(mileage).ToString();
          }

          
        }
        else
        {
          lbMileage.Text = "-";
        }


      }



    }



  }
}
