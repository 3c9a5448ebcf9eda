/*
 * A popup page for picking and deleting entries from one of three lists: bookmarks, customers or
 * histories. Each constructor stores its own list in one of the three properties and leaves the
 * other two null. Every handler then picks its branch by checking which property is non-null.
 * Deleting removes items from the caller's own collection, then raises OnItemsDeleted with the
 * removed items. Call Show to open the popup.
 */
using Newtonsoft.Json;
using DraviTix.Model;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SlideListEditView : PopupPage
	{

		/// <summary>
		/// Raised after a deletion with the items that were just removed from the bound collection,
		/// as a copy taken before the selection is cleared.
		/// </summary>
		public event EventHandler<IList<object>> OnItemsDeleted;

		/// <summary>
		/// Only the property set by the chosen constructor is non-null, and that decides which
		/// branch every handler takes.
		/// </summary>
		ObservableCollection<MyBookmark> Bookmarks { get; set; }
		ObservableCollection<MyCustomer> Customers { get; set; }
		ObservableCollection<MyHistory> Histories { get; set; }

		public SlideListEditView(ObservableCollection<MyBookmark> bookmarks)
		{
			InitializeComponent();
			Bookmarks = bookmarks;

			// The list height is sized for 1 to 5 rows. For example, 8 items shows 5 rows, and an
			// empty list still keeps room for one row.
			int maxItem = bookmarks.Count;
			if (maxItem > 5) maxItem = 5;
			else if (maxItem == 0) maxItem = 1;
			lbTitle.Text = "즐겨찾기 편집";
			// Each row takes 80 units times App.SizeRatio, so 3 items give a height of 240 *
			// SizeRatio.
			clvList.HeightRequest = maxItem * (80 * App.SizeRatio);
			clvList.ItemsSource = bookmarks;
		}

		public SlideListEditView(ObservableCollection<MyCustomer> customers)
		{
			InitializeComponent();
			Customers = customers;

			int maxItem = customers.Count;
			if (maxItem > 5) maxItem = 5;
			else if (maxItem == 0) maxItem = 1;
			lbTitle.Text = "위치기록 편집";

			clvList.HeightRequest = maxItem * (80 * App.SizeRatio);
			clvList.ItemsSource = customers;
		}

		public SlideListEditView(ObservableCollection<MyHistory> histories)
		{
			InitializeComponent();
			Histories = histories;

			int maxItem = histories.Count;
			if (maxItem > 5) maxItem = 5;
			else if (maxItem == 0) maxItem = 1;
			lbTitle.Text = "검색기록 편집";

			clvList.HeightRequest = maxItem * (80 * App.SizeRatio);
			clvList.ItemsSource = histories;
		}

		public async Task Show()
		{
			// Pushes this popup onto the popup stack with animation. The handlers below close it
			// again with PopAsync.
			await PopupNavigation.Instance.PushAsync(this, true);
		}

		protected override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}

		protected override bool OnBackgroundClicked()
		{
			return base.OnBackgroundClicked();
		}

		private async void BackButton_Clicked(object sender, EventArgs e)
		{
			(sender as View).IsEnabled = false;
			// The tapped control is disabled until the pop animation finishes, so repeated taps
			// cannot pop more than once.
			await PopupNavigation.Instance.PopAsync(true);
			(sender as View).IsEnabled = true;
		}

		private async void CloseButton_Clicked(object sender, EventArgs e)
		{
			(sender as View).IsEnabled = false;
			await PopupNavigation.Instance.PopAsync(true);
			(sender as View).IsEnabled = true;
		}

		private void Collection_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Delete is enabled only while at least one item is selected.
			btDelete.IsEnabled = e.CurrentSelection.Any();

			if (Bookmarks != null)
			{
				// When every item is selected, the toggle button's label switches to the
				// deselect-all text; otherwise it shows the select-all text.
				if (e.CurrentSelection.Count == Bookmarks.Count)
				{
					btSelect.Text = "전체해제";
				}
				else
				{
					btSelect.Text = "전체선택";
				}

			}
			else if (Customers != null)
			{
				if (e.CurrentSelection.Count == Customers.Count)
				{
					btSelect.Text = "전체해제";
				}
				else
				{
					btSelect.Text = "전체선택";
				}
			}
			else if (Histories != null)
			{
				if (e.CurrentSelection.Count == Histories.Count)
				{
					btSelect.Text = "전체해제";
				}
				else
				{
					btSelect.Text = "전체선택";
				}
			}
		}

		private void SelectAllButton_Clicked(object sender, EventArgs e)
		{

			if (Bookmarks != null)
			{
				// Works as a toggle: if everything is already selected it clears the selection,
				// and otherwise it adds only the items not yet selected.
				if (clvList.SelectedItems.Count == Bookmarks.Count)
				{
					clvList.SelectedItems.Clear();
				}
				else
				{
					foreach (var bookmark in Bookmarks)
					{
						// The check keeps an item that is already selected from being added to
						// SelectedItems a second time.
						if (!clvList.SelectedItems.Any(x => x.Equals(bookmark)))
						{
							clvList.SelectedItems.Add(bookmark);
						}
					}
				}
			}
			else if (Customers != null)
			{
				if (clvList.SelectedItems.Count == Customers.Count)
				{
					clvList.SelectedItems.Clear();
				}
				else
				{
					foreach (var customer in Customers)
					{
						if (!clvList.SelectedItems.Any(x => x.Equals(customer)))
						{
							clvList.SelectedItems.Add(customer);
						}
					}
				}
			}
			else if (Histories != null)
			{
				if (clvList.SelectedItems.Count == Histories.Count)
				{
					clvList.SelectedItems.Clear();
				}
				else
				{
					foreach (var history in Histories)
					{
						if (!clvList.SelectedItems.Any(x => x.Equals(history)))
						{
							clvList.SelectedItems.Add(history);
						}
					}
				}
			}
		}

		private async void DeleteButton_Clicked(object sender, EventArgs e)
		{
			(sender as View).IsEnabled = false;
			if (Bookmarks != null)
			{
				// The selection is copied first, so the list handed to OnItemsDeleted is not
				// emptied by the SelectedItems.Clear that follows.
				var selected = clvList.SelectedItems.ToList();
				foreach (var item in selected)
				{
					Bookmarks.Remove(item as MyBookmark);
				}
				OnItemsDeleted?.Invoke(this, selected);
				clvList.SelectedItems.Clear();

				// Once the list is empty there is nothing left to edit, so the popup closes
				// itself.
				if (Bookmarks.Count == 0)
				{
					await PopupNavigation.Instance.PopAsync(true);
				}
			}
			else if (Customers != null)
			{
				var selected = clvList.SelectedItems.ToList();
				foreach (var item in selected)
				{
					Customers.Remove(item as MyCustomer);
				}
				OnItemsDeleted?.Invoke(this, selected);
				clvList.SelectedItems.Clear();

				if (Customers.Count == 0)
				{
					await PopupNavigation.Instance.PopAsync(true);
				}
			}
			else if (Histories != null)
			{
				var selected = clvList.SelectedItems.ToList();
				foreach (var item in selected)
				{
					Histories.Remove(item as MyHistory);
				}
				OnItemsDeleted?.Invoke(this, selected);
				clvList.SelectedItems.Clear();

				if (Histories.Count == 0)
				{
					await PopupNavigation.Instance.PopAsync(true);
				}
			}
			(sender as View).IsEnabled = true;
		}
	}
}
