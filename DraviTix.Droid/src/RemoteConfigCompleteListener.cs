/*
 * Completion callback for a Firebase Remote Config fetch. It reads four JSON string parameters,
 * deserializes each into its model and pushes the result into the matching App.ConfigManager
 * section. Errors are reported to App Center Crashes. The finally block always completes
 * App.IsRemoteConfigFetched with true, so code awaiting it resumes whether the fetch succeeded,
 * failed or threw.
 */
using System;
using System.Text;

using Android.Gms.Tasks;
using Android.Util;
using Firebase.RemoteConfig;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace DraviTix.Droid
{
    class RemoteConfigCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        const string TAG = "FirebaseRemoteConfig";
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            try
            {
                if (task.IsSuccessful)
                {
                    string urls = FirebaseRemoteConfig.Instance.GetString("app_urls");
                    string configs = FirebaseRemoteConfig.Instance.GetString("app_config");
                    string version = FirebaseRemoteConfig.Instance.GetString("app_version");
                    string notice = FirebaseRemoteConfig.Instance.GetString("app_notice");
                    
                    // Each key is handled on its own, and a null string or null deserialization
                    // result leaves that section unchanged. Invalid JSON throws, which skips all
                    // the keys after it.
                    if (urls != null)
                    {
                        var url_models = JsonConvert.DeserializeObject<DraviTix.Model.RemoteConfig.UrlModel>(urls);
                        if (url_models != null)
                            App.ConfigManager.MyUrl.Update(url_models);
                    }

                    if (configs != null)
                    {
                        var config_models = JsonConvert.DeserializeObject<DraviTix.Model.RemoteConfig.ConfigModel>(configs);
                        if (config_models != null)
                            App.ConfigManager.MyConfig.Update(config_models);
                    }

                    if (version != null)
                    {
                        // Only the Android branch of the version root is applied.
                        var version_models = JsonConvert.DeserializeObject<DraviTix.Model.RemoteConfig.VersionModelRoot>(version);
                        if (version_models != null)
                            App.ConfigManager.MyVersion.Update(version_models.Android);
                    }

                    if (notice != null)
                    {
                        var notice_models = JsonConvert.DeserializeObject<DraviTix.Model.RemoteConfig.NoticeModel>(notice);
                        if(notice_models != null)
                            App.ConfigManager.MyNotice.Update(notice_models);
                    }
                    
                    Log.Debug(TAG, "Firebase Remote Config successfuly fetched!");
                }
                else
                {
                    Log.Debug(TAG, "Firebase Remote Config not fetched...");
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Log.Debug(TAG, $"Firebase Remote Config Exception: {e.Message}");
            }
            finally
            {
                // TrySetResult is used instead of SetResult, so a second completion does not throw
                // when the source is already completed.
                App.IsRemoteConfigFetched.TrySetResult(true);
            }
        }
    }
}
