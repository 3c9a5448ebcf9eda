/*
 * Registers a payment card entered in this popup and returns the outcome to whoever awaits the
 * popup through _tcs. RegistButton_Clicked validates the expiry fields, then sends the card
 * through App.RestService.SaveCardInfo. For members it also reconciles with
 * AppShell.Instance.VM.MyCardList. When that local list is empty but the server still holds cards,
 * the user can recover them by entering the last four digits, or they are deleted. After a
 * successful save, or a member's duplicate, the popup resolves _tcs with CardRegisted and closes
 * itself.
 */
using Microsoft.AppCenter.Analytics;
using DraviTix.Model;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using System;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.UI.Views;
using System.Linq;
using System.Collections.Generic;
using DraviTix.CustomRenderer;

namespace DraviTix
{
    public partial class PopupCardRegist : PopupPage
    {
        async void RegistButton_Clicked(object sender, EventArgs e)
        {
            // isRunning blocks repeated taps while the awaits below are pending. It is reset on
            // every early return that follows.
            if (isRunning) return;

            // The month check compares strings, not numbers, so "01" through "12" pass and "00" or
            // "13" fail.
            if (string.Compare(etExpDate1.Text, "01") < 0 || string.Compare(etExpDate1.Text, "12") > 0)
            {
                Common.Toast("유효기간 앞2자리 확인바랍니다.", EToastDuration.SHORT);
                return;
            }
            else if (string.Compare(etExpDate2.Text, DateTime.Today.ToString("yy")) < 0 || string.Compare(etExpDate2.Text, "50") > 0)
            {
                Common.Toast("유효기간 뒤2자리 확인바랍니다.", EToastDuration.SHORT);
                return;
            }

            isRunning = true;
            indicator.IsVisible = true;

            // Expiry becomes "20" + year + "-" + month, so year "30" and month "07" give
            // "2030-07".
            var CardRegistInfo = new CardRegistInfo()
            {
                CardNumber = etCardNum1.Text + "-" + etCardNum2.Text + "-" + etCardNum3.Text + "-" + etCardNum4.Text,
                Expiry = "20" + etExpDate2.Text + "-" + etExpDate1.Text,
                BirthDay = etBirthday.Text,
                Password = etPassword.Text,
                CardAlias = etCardAlias.Text,
                CardEndNumber = etCardNum4.Text
            };

            if (App.IsMember)
            {
                //기존 사용하던 카드여부 확인
                if (AppShell.Instance.VM.MyCardList.Count == 0)
                {
                    // A null list means the server call failed. The user can retry indefinitely or
                    // cancel the whole registration.
                    var cardList = await App.RestService.GetCardList();
                    while (cardList == null)
                    {
                        bool bRetry = await DisplayAlert("카드등록 에러", "카드등록중 에러가 발생하였습니다.", "재시도", "등록안함");
                        if (bRetry == false)
                        {
                            isRunning = false;
                            indicator.IsVisible = false;
                            return;
                        }
                        cardList = await App.RestService.GetCardList(); //재시도
                    }

                    if (cardList.Count > 0)
                    {
                        // The user gets three attempts. Cancelling the prompt, a correct answer,
                        // or the third wrong answer each ends the loop.
                        for (int iTry = 0; iTry < 3; iTry++)
                        {
                            string inputCode = await DisplayPromptAsync("카드복구", string.Format("기존에 사용했던 카드정보 {0}건이 발견되었습니다.", cardList.Count), string.Format("복구인증({0}/3)", iTry + 1), "복구안함", "기존 카드번호 맨뒤 4자리 입력해주세요.", 4, Keyboard.Numeric);

                            // A null result means the user chose not to recover, so every server
                            // card is deleted. Any card keys that could not be deleted are
                            // reported through SendSlack.
                            if (inputCode == null)
                            {
                                var lstFailCard = new List<string>();
                                foreach (var item in cardList)
                                {
                                    if (await App.RestService.DeleteCardInfo(item.CardKey) == false)
                                        lstFailCard.Add(item.CardKey);
                                }
                                if (lstFailCard.Count > 0)
                                    App.RestService.SendSlack("카드삭제 실패", "기존 카드정보 삭제 실패: " + string.Join(",", lstFailCard), "RegistButton_Clicked", "https://hooks.slack.com/services/SLACK_WEBHOOK_PLACEHOLDER");
                                Common.Toast("기존 카드정보가 삭제되었습니다.", EToastDuration.SHORT);
                                break;
                            }
                            else if (cardList.Any(x => x.CardNumber.Remove(0, 12) == inputCode))
                            {
                                // Recovery adds every server card locally and marks
                                // CardRegisted.IsRecovery. Execution then continues, so the newly
                                // entered card is still checked and saved below.
                                foreach (var item in cardList)
                                {
                                    AppShell.Instance.VM.MyCardList.Add(item);
                                }
                                AppShell.Instance.VM.SetDefaultCard(null);
                                CardRegisted.IsRecovery = true;
                                App.RestService.SendSlack("카드복구", "기존 카드정보 복구 성공: " + string.Join(",", cardList.Select(x => x.CardKey)), "RegistButton_Clicked", "https://hooks.slack.com/services/SLACK_WEBHOOK_PLACEHOLDER");

                                Common.Toast("기존 카드정보가 복구되었습니다.", EToastDuration.SHORT);
                                break;
                            }
                            else
                            {
                                // At iTry 0 and 1 the remaining count shown is 2 - iTry. At iTry 2
                                // the server cards are deleted as on cancel.
                                if (iTry < 2)
                                    Common.Toast(string.Format("인증이 실패하였습니다. {0}회 남았습니다.", 2 - iTry), EToastDuration.SHORT);
                                else
                                {
                                    var lstFailCard = new List<string>();
                                    foreach (var item in cardList)
                                    {
                                        if (await App.RestService.DeleteCardInfo(item.CardKey) == false)
                                            lstFailCard.Add(item.CardKey);
                                    }
                                    if (lstFailCard.Count > 0)
                                        App.RestService.SendSlack("카드삭제 실패", "기존 카드정보 삭제 실패: " + string.Join(",", lstFailCard), "RegistButton_Clicked", "https://hooks.slack.com/services/SLACK_WEBHOOK_PLACEHOLDER");
                                    Common.Toast("기존 카드정보가 삭제되었습니다.", EToastDuration.SHORT);
                                }
                            }
                        }
                    }
                }

                // This builds the masked form stored in CardNumber: the first eight digits, four
                // asterisks, then the last four digits.
                var cardMaskingNumber = etCardNum1.Text + etCardNum2.Text + "****" + etCardNum4.Text;
                if (AppShell.Instance.VM.MyCardList.Any(c => c.CardNumber == cardMaskingNumber))
                {
                    // A duplicate is not an error to the caller. _tcs still receives CardRegisted,
                    // with NewCard not set here, and the popup closes.
                    await DisplayAlert("카드등록 중복", "입력하신 카드정보는 이미 등록되어 있습니다.", "확인");

                    isRunning = false;
                    indicator.IsVisible = false;
                    _tcs?.TrySetResult(CardRegisted);
                    await PopupNavigation.Instance.PopAsync();
                    return;
                }

                // The second argument is true on the member path and false on the non-member path.
                // A null result means failure, with the message in sErrorMsg.
                CardRegisted.NewCard = await App.RestService.SaveCardInfo(CardRegistInfo, true);
                indicator.IsVisible = false;
                if (CardRegisted.NewCard == null)
                {
                    // On failure the popup stays open so the user can correct the input and tap
                    // again.
                    await DisplayAlert("카드등록 에러", App.RestService.sErrorMsg, "확인");
                    isRunning = false;
                    return;
                }

                AppShell.Instance.VM.MyCardList.Add(CardRegisted.NewCard);

                // A card becomes the default when the user checked the box or it is the only card
                // in the list.
                if(chkDefault.IsChecked || AppShell.Instance.VM.MyCardList.Count == 1)
                    AppShell.Instance.VM.SetDefaultCard(CardRegisted.NewCard);      

                _tcs?.TrySetResult(CardRegisted);
            }
            else
            {
                // Non-members save the card without touching MyCardList or the default card.
                CardRegisted.NewCard = await App.RestService.SaveCardInfo(CardRegistInfo, false);
                indicator.IsVisible = false;
                if (CardRegisted.NewCard == null)
                {
                    await DisplayAlert("카드등록 에러", App.RestService.sErrorMsg, "확인");
                    isRunning = false;
                    return;
                }

                _tcs?.TrySetResult(CardRegisted);
            }

            // isRunning is cleared only after the popup has been removed.
            await PopupNavigation.Instance.PopAsync();
            isRunning = false;
        }

    }
}
