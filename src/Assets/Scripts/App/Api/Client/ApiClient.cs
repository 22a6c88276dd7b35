/*
 * Sends every server API call and routes its result. StartAsync builds a request from a ParamBase
 * subclass through CreateRequest and GetBaseHeaders, decodes the body (gzipped or not) into the
 * parameter's response type, and updates MonsumCache after login and registration. Before and
 * after a call it makes sure static and dynamic master data are cached, fetching them by calling
 * StartAsync with two private parameter types, and it refetches static data when the server's hash
 * changes. Failures become popups that retry with the same request code, send the user to the
 * title, or report maintenance; some outcomes end in a popup and never call completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using App.Api.Base;
using App.Api.DomainModel;
using App.Api.DynamicDatas;
using App.Api.StaticData;
using App.Api.Users;
using App.Data.Cache;
using App.Define;
using App.Localize;
using App.Manager;
using App.Util;
using App.View;
using App.View.Common;
using App.View.Window;
using UniRx;
using UnityEngine;

using Ionic.Zlib;

namespace App.Api.Client
{
    public sealed class ApiClient
    {
        /// <summary>
        /// Fetches the full static master data. StartAsync skips its cache pre-check for this type,
        /// and CreateRequest gives it a 30-second timeout with delayed retries.
        /// </summary>
        private sealed class StaticDataGetParam : ParamBase
        {
            public StaticDataGetParam()
            {
            }

            public override string GetUrl()
            {
                return "/api/v1/static_datas/all.json";
            }

            public override HttpMethod GetMethod()
            {
                return HttpMethod.Get;
            }

            public override Type GetResponseType()
            {
                return typeof(StaticDataResponse);
            }
        }

        /// <summary>
        /// Same handling as StaticDataGetParam but for dynamic data, which getDynamicData requests
        /// only once a Uid is cached.
        /// </summary>
        private sealed class DynamicDataGetParam : ParamBase
        {
            public DynamicDataGetParam()
            {
            }

            public override string GetUrl()
            {
                return "/api/v1/dynamic_datas/all.json";
            }

            public override HttpMethod GetMethod()
            {
                return HttpMethod.Get;
            }

            public override Type GetResponseType()
            {
                return typeof(DynamicDataResponse);
            }
        }

        // リソースの更新、アプリ更新などのチェック
        private static bool CheckHttpResponse(ResponseBase response, Action needResourceUpdate)
        {
            // Returns true only when the response may go to the caller: no app update is required
            // and, if asset bundle data is cached, no resource update either. On false a popup has
            // been shown and the caller must not complete. With no cached asset bundle data the
            // resource-update flag is ignored.
            if (response.NeedsAppUpdate)
            {
                PopupManager.Instance.Show(
                    LocalizationKey.popup_title_confirm,
                    LocalizationKey.popup_need_app_update_message,
                    new PopupButtonInfo
                    {
                        TitleKey = LocalizationKey.popup_need_app_update_btn,
                        OnClick =
                            () =>
                            {
                                Application.OpenURL("market://details?id=jp.co.garnolia.dragonslinger");
                                // Runs this check again on the same response after closing; the
                                // flag is still set, so the update popup appears again after every
                                // tap.
                                PopupManager.Instance.Close(() => CheckHttpResponse(response, needResourceUpdate));
                            }
                    }, false, true);

                MonsumCache.StageInfoRunTimeData = null;
            }
            else if (MonsumCache.AssetBundleData != null)
            {
                if (response.NeedsResourceUpdate)
                {
                    PopupManager.Instance.Show(
                        LocalizationKey.popup_title_confirm,
                        LocalizationKey.popup_need_resource_update,
                        new PopupButtonInfo
                        {
                            TitleKey = LocalizationKey.btn_ok,
                            OnClick =
                                () =>
                                {
                                    // OK hands control to the caller's needResourceUpdate instead
                                    // of completing the request.
                                    PopupManager.Instance.Close(() => needResourceUpdate());
                                }
                        }, false, true);
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            // Reached only from the two popup branches above.
            return false;
        }

        /// <summary>
        /// Entry point for every API call. handleError shows popups for generic failures; without
        /// it they become completion(false, null). retryOnly hides the cancel choice in error
        /// popups. updateDomainModel makes a changed X-STATICDATA-HASH trigger a static data
        /// refetch. requestCode is sent as X-Request-Code and reused by error retries; when it is
        /// null a new one is generated.
        /// </summary>
        public static void StartAsync(
            ParamBase param, bool handleError, bool retryOnly, bool updateDomainModel,
            Action needResourceUpdate, Action onMaintanance, Action onRequireTitle,
            Action<bool, ResponseBase> completion, ScheduledNotifier<float> progress = null,
            string requestCode = null)
        {
            // Continuation helpers: each fetches one data set, stores it in MonsumCache and then
            // calls c. If the fetch fails, c is never called and the user is sent to the title
            // screen instead.
            Action<Action> getStaticData = (c) =>
            {
                // With handleError and updateDomainModel false, generic failures come back as
                // isSuccess false instead of an API error popup, and a hash mismatch cannot start
                // yet another static fetch.
                ApiClient.StartAsync(new StaticDataGetParam(), false, false, false, needResourceUpdate, onMaintanance, onRequireTitle,
                    (isSuccess, response) =>
                    {
                        if (isSuccess)
                        {
                            // Saving the hash here is what later responses with updateDomainModel
                            // are compared against.
                            MonsumCache.StaticDataHash = response.StaticDataHash;
                            MonsumCache.StaticData = (StaticDataResponse)response;
                            c();
                        }
                        else
                        {
                            PopupManager.Instance.Show(
                                LocalizationKey.popup_title_api_error,
                                LocalizationKey.popup_message_api_server_error,
                                new PopupButtonInfo
                                {
                                    TitleKey = LocalizationKey.btn_ok,
                                    OnClick =
                                        () =>
                                        {
                                            PopupManager.Instance.Close(() => onRequireTitle());
                                        }
                                }, false, true);
                        }
                    });
            };

            Action<Action> getDynamicData = (c) =>
            {
                // Without a Uid the fetch is skipped and the continuation runs at once, leaving
                // DynamicData unset.
                if (string.IsNullOrEmpty(MonsumCache.Uid))
                {
                    c();
                    return;
                }
                ApiClient.StartAsync(new DynamicDataGetParam(), false, false, false, needResourceUpdate, onMaintanance, onRequireTitle,
                    (isSuccess, response) =>
                    {
                        if (isSuccess)
                        {
                            MonsumCache.DynamicData = (DynamicDataResponse)response;
                            c();
                        }
                        else
                        {
                            PopupManager.Instance.Show(
                                LocalizationKey.popup_title_api_error,
                                LocalizationKey.popup_message_api_server_error,
                                new PopupButtonInfo
                                {
                                    TitleKey = LocalizationKey.btn_ok,
                                    OnClick =
                                        () =>
                                        {
                                            PopupManager.Instance.Close(() => onRequireTitle());
                                        }
                                }, false, true);
                        }
                    });
            };

            // static,dynamic以外のAPIかつ初回起動（uid持っている & 登録済みの場合は初回起動扱い）
            if (!string.IsNullOrEmpty(MonsumCache.Uid) && MonsumCache.IsRegistration && !(param is StaticDataGetParam) && !(param is DynamicDataGetParam))
            {
                // For ordinary calls by a registered user, missing master data is loaded first and
                // then the whole call restarts. The restart re-enters this check, so static data
                // is fetched, then dynamic data, and only then is param sent.
                if (MonsumCache.StaticData == default(StaticDataResponse))
                {
                    var retryAction = new Action(() =>
                    {
                        // The restart omits requestCode, so the real request goes out under a
                        // newly generated code.
                        ApiClient.StartAsync(param, handleError, retryOnly, updateDomainModel, needResourceUpdate, onMaintanance, onRequireTitle, completion, progress);
                    });
                    getStaticData(retryAction);
                    return;
                }

                // staticは取得できていてdynamicが取得できていない場合はdynamicからリトライを目論む
                if (MonsumCache.DynamicData == default(DynamicDataResponse))
                {
                    // Reached only once static data is cached.
                    var retryAction = new Action(() =>
                    {
                        ApiClient.StartAsync(param, handleError, retryOnly, updateDomainModel, needResourceUpdate, onMaintanance, onRequireTitle, completion, progress);
                    });
                    getDynamicData(retryAction);
                    return;
                }
            }

            // Declared before assignment so both callbacks can dispose the subscription they
            // belong to.
            IDisposable requestSub = null;
            // A 32-character hex GUID without hyphens ("N" format) identifies the request; error
            // retries pass the same value back in.
            requestCode = requestCode ?? Guid.NewGuid().ToString("N");
            // Captured before sending and stored as RequestUnixTime, so it marks when the request
            // started, not when it returned.
            var unixTimeNow = DateTimeUtil.UnixNow;
            requestSub =
                CreateRequest(param, requestCode, progress)
                    .Subscribe(
                        (www) =>
                        {
                            requestSub.Dispose();
                            // The leading bytes 0x1f 0x8b are the gzip magic number. Such a body
                            // is inflated before UTF-8 decoding; any other body is read as text
                            // directly.
                            var isGzip = www.bytes[0] == 0x1f && www.bytes[1] == 0x8b;
                            var dataString = (!isGzip) ? www.text : Encoding.UTF8.GetString(GZipStream.UncompressBuffer(www.bytes));
                            // For DefaultResponse the body is not parsed at all and only the
                            // headers fill it. Other types come from JsonUtility, which fills
                            // public fields whose names match the JSON keys.
                            ResponseBase response = new DefaultResponse();
                            if (param.GetResponseType() != typeof(DefaultResponse))
                            {
                                response = (ResponseBase)JsonUtility.FromJson(dataString, param.GetResponseType());
                            }
                            // Setting headers derives the status code, static data hash and the
                            // update, mission and goodbye values that the checks below rely on.
                            response.ResponseHeaders = www.responseHeaders;
                            response.RequestUnixTime = unixTimeNow;

                            // login
                            if (param is LoginPostParam)
                            {
                                // Login and registration store uid and user data before anything
                                // else, so a follow-up static or dynamic fetch already sees the
                                // new Uid.
                                var loginResponse = (LoginResponse)response;
                                MonsumCache.Uid = loginResponse.uid;
                                MonsumCache.UserData = loginResponse.UserData;
                                MonsumCache.IsTutorialBattleCompleted = loginResponse.tutorial_battle_complete_flag;
                            }
                            // registration
                            if (param is RegistrationPostParam)
                            {
                                var registrationResponse = (RegistrationResponse)response;
                                MonsumCache.UserData = registrationResponse.user;
                                MonsumCache.Uid = registrationResponse.uid;
                            }

                            // マスタハッシュが異なる場合
                            if (updateDomainModel && response.StaticDataHash != MonsumCache.StaticDataHash)
                            {
                                // A changed static hash refetches static data, then dynamic data
                                // if still missing, and completes with success. This branch
                                // bypasses CheckHttpResponse, so this response's update and
                                // goodbye flags are not acted on.
                                getStaticData(() =>
                                {
                                    if (MonsumCache.DynamicData == default(DynamicDataResponse) && !(param is DynamicDataGetParam))
                                    {
                                        getDynamicData(() => completion(true, response));
                                    }
                                    else
                                    {
                                        completion(true, response);
                                    }
                                });
                            }
                            // 通常のリクエストが返ってきた場合
                            else if (CheckHttpResponse(response, needResourceUpdate))
                            {
                                // Reached only when CheckHttpResponse passed; otherwise its popup
                                // owns the flow and completion is not called. A goodbye response
                                // shows its popup and also ends without completion.
                                if (response.IsGoodbye)
                                {
                                    GoodbyePopupView.ShowPopup(response.goodbye_info);
                                    return;
                                }
                                // Regular API responses make sure both data sets are cached before
                                // completing; the two internal fetches complete directly.
                                if (!(param is StaticDataGetParam) && !(param is DynamicDataGetParam))
                                {
                                    if (MonsumCache.StaticData == default(StaticDataResponse))
                                    {
                                        // static dataがない場合
                                        getStaticData(() =>
                                        {
                                            if (MonsumCache.DynamicData == default(DynamicDataResponse) && !(param is DynamicDataGetParam))
                                            {
                                                // static取得 → DADynamic取得 → success
                                                getDynamicData(() => completion(true, response));
                                            }
                                            else
                                            {
                                                completion(true, response);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        // Dynamic data stays missing when no Uid is cached,
                                        // because getDynamicData then returns without fetching;
                                        // the request still completes.
                                        if (MonsumCache.DynamicData == default(DynamicDataResponse))
                                        {
                                            // staticは取得できており、dyamicが取得できていない場合
                                            getDynamicData(() =>
                                            {
                                                if (MonsumCache.StaticData == default(StaticDataResponse) && !(param is StaticDataGetParam))
                                                {
                                                    // dynamic取得 → static取得 → success
                                                    getStaticData(() => completion(true, response));
                                                }
                                                else
                                                {
                                                    completion(true, response);
                                                }
                                            });
                                        }
                                        else
                                        {
                                            completion(true, response);
                                        }
                                    }
                                }
                                else
                                {
                                    // Static and dynamic fetches complete here, and their
                                    // getStaticData or getDynamicData callback then stores the
                                    // result.
                                    completion(true, response);
                                }
                            }
                        }, (error) =>
                        {
                            // requestSub can still be null if the error fires during Subscribe,
                            // before the assignment has happened.
                            if (requestSub != null)
                            {
                                requestSub.Dispose();
                            }
                            var wwwException = error as WWWErrorException;
                            // Error retries reuse requestCode, unlike the master-data restarts
                            // above, so the retried call carries the same X-Request-Code.
                            var retryAction = (Action)(() =>
                            {
                                ApiClient.StartAsync(param, handleError, retryOnly, updateDomainModel, needResourceUpdate, onMaintanance, onRequireTitle, completion, progress, requestCode);
                            });
                            // Checks run in priority order: no network, timeout, maintenance, then
                            // handling that depends on handleError. The first three apply even
                            // when handleError is false.
                            if (Application.internetReachability == NetworkReachability.NotReachable)
                            {
                                PopupManager.Instance.Show(LocalizationKey.popup_title_api_error, LocalizationKey.popup_message_wifi_error,
                                    new PopupButtonInfo
                                    {
                                        TitleKey = LocalizationKey.btn_retry,
                                        OnClick = () => PopupManager.Instance.Close(retryAction)
                                    }, false, true, UiDefine.APIErrorPopupDepth);
                            }
                            else if (error is TimeoutException)
                            {
                                // Cancel on the timeout popup shows a server-error dialog, resets
                                // the loading view and returns to the title; completion is not
                                // called on that path.
                                ApiClient.ShowTimeoutError(retryOnly, retryAction,
                                    () =>
                                    {
                                        DialogManager.Instance.ShowOK(
                                            LocalizationKey.popup_message_api_server_error,
                                            () =>
                                            {
                                                PopupManager.Instance.CloseAll(onRequireTitle);
                                            });
                                        LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
                                    });
                            }
                            else if ((wwwException != null &&
                                ((int)wwwException.StatusCode == 503 ||
                                (wwwException.ResponseHeaders.ContainsKey("STATUS") && Regex.IsMatch(wwwException.ResponseHeaders["STATUS"], "503")))))
                            {
                                // 503 is recognised from the status code or from "503" anywhere in
                                // the STATUS header, e.g. "HTTP/1.1 503 Service Unavailable".
                                // onMaintanance replaces completion here.
                                onMaintanance();
                            }
                            else if (handleError)
                            {
                                // A 500 always leads to the title screen; other errors may carry a
                                // JSON body with an error message.
                                if (wwwException != null && (int)wwwException.StatusCode == 500)
                                {
                                    ApiClient.ShowServerError(onRequireTitle);
                                }
                                else
                                {
                                    // Stays null when the exception has no body or parsing throws;
                                    // ShowApiError then falls back to the localized generic
                                    // message.
                                    DefaultResponse response = null;
                                    if (wwwException != null)
                                    {
                                        try
                                        {
                                            if (!string.IsNullOrEmpty(wwwException.Text))
                                            {
                                                response = (DefaultResponse)JsonUtility.FromJson(wwwException.Text, typeof(DefaultResponse));
                                                if (response != null)
                                                {
                                                    response.ResponseHeaders = wwwException.ResponseHeaders;
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }

                                    // Retry reruns the same call; declining reports failure
                                    // through completion(false, null) when a completion was given.
                                    ApiClient.ShowApiError(response, retryOnly,
                                        (retry) =>
                                        {
                                            if (retry)
                                            {
                                                retryAction();
                                            }
                                            else if (completion != null)
                                            {
                                                completion(false, null);
                                            }
                                        });
                                }
                            }
                            else if (completion != null)
                            {
                                // Without handleError, any remaining failure goes back to the
                                // caller with a null response.
                                completion(false, null);
                            }
                        });
        }

        /// <summary>
        /// Builds the observable for one request: the URL from the shared prefix, headers from
        /// GetBaseHeaders, the transport chosen by method, and a timeout and retry policy chosen by
        /// parameter type.
        /// </summary>
        private static IObservable<WWW> CreateRequest(
            ParamBase param, string requestCode,
            ScheduledNotifier<float> progress = null)
        {
            var url = AppDefine.ApiUrlPrefix + param.GetUrl();
            var headers = GetBaseHeaders(param, requestCode);
            IObservable<WWW> www;
            switch (param.GetMethod())
            {
                case HttpMethod.Get:
                    www = ObservableWWW.GetWWW(url, headers, progress);
                    break;

                case HttpMethod.Post:
                case HttpMethod.Put:
                case HttpMethod.Delete:
                    // PUT and DELETE are sent as POST, and GetBaseHeaders adds
                    // X-HTTP-Method-Override to carry the real method. The body is the parameter
                    // object's public fields serialized by JsonUtility.
                    www = ObservableWWW.PostWWW(
                        url, JsonUtility.ToJson(param).ToUTF8Bytes(), headers, progress);
                    break;

                default:
                    // Any other HttpMethod value throws here, before any request is made.
                    throw new NotImplementedException();
            }

            // Timeout sits before OnErrorRetry, so each attempt gets its own 30-second limit, and
            // a timeout also triggers a retry (count 2) after a 60-second wait. The final error
            // reaches StartAsync's error handler.
            if (param is StaticDataGetParam || param is DynamicDataGetParam)
            {
                // static・dynamicは２回リトライ（60秒待機） & タイムアウトは30秒とする
                www = www
                    .Timeout(TimeSpan.FromSeconds(30))
                    .OnErrorRetry(
                        (Exception ex) => { },
                        2,
                        TimeSpan.FromSeconds(60));
            }
            else
            {
                // リトライなし & タイムアウトは20秒とする
                www = www
                    .Timeout(TimeSpan.FromSeconds(20));
            }

            // Other requests fail on their first error; a 20-second timeout surfaces in StartAsync
            // as TimeoutException.
            return www;
        }

        /// <summary>
        /// Every request gets Accept-Encoding gzip and X-Bundle-Version. All but registration are
        /// also signed with X-Auth-Token and carry X-Resource-Version, X-Request-Code and, once
        /// known, X-Uid.
        /// </summary>
        private static Dictionary<string, string> GetBaseHeaders(ParamBase param, string requestCode)
        {
            var headers = new Dictionary<string, string>();
            switch (param.GetMethod())
            {
                case HttpMethod.Put:
                    headers.Add("X-HTTP-Method-Override", HttpMethod.Put.StringValue());
                    break;

                case HttpMethod.Delete:
                    headers.Add("X-HTTP-Method-Override", HttpMethod.Delete.StringValue());
                    break;
            }
            // StartAsync detects a gzipped body by its magic bytes, so uncompressed replies are
            // still read.
            headers.Add("Accept-Encoding", "gzip");
            if (param.GetMethod() != HttpMethod.Get)
            {
                headers.Add("Content-Type", "application/json");
            }
            // Registration requests get no auth token, uid or request code headers.
            if (!(param is RegistrationPostParam))
            {
                var user = MonsumCache.UserData;
                var r = new StringBuilder();
                // The token input joins, with no separators, a salted hash of a fixed string, the
                // Uid when present, the user's client code and the sorted parameter string;
                // StretchedHash of the whole becomes X-Auth-Token.
                r.Append(APIUtil.SaltedHash("DEVICE_SALT_PLACEHOLDER"));
                if (!string.IsNullOrEmpty(MonsumCache.Uid))
                {
                    r.Append(MonsumCache.Uid);
                }
                // UserData must already be cached, because client_code is read from it without a
                // null check.
                r.Append(user.client_code);
                r.Append(SortedParamsString(param));
                if (!string.IsNullOrEmpty(MonsumCache.Uid))
                {
                    headers.Add("X-Uid", MonsumCache.Uid);
                }
                headers.Add("X-Auth-Token", APIUtil.StretchedHash(r.ToString()));
                headers.Add("X-Resource-Version", MonsumCache.ResourceVersionCode);
                headers.Add("X-Request-Code", requestCode);
            }
            headers.Add("X-Bundle-Version", BundleVersionUtil.GetAppVersion());
            return headers;
        }

        /// <summary>
        /// Null fields are dropped; the rest are sorted by name and written as name=value with
        /// nothing between pairs. Example: fields b = 2 and a = "x" give "a=xb=2", and a PostParam
        /// gives "action_key=" followed by the enum member name.
        /// </summary>
        private static string SortedParamsString(ParamBase param)
        {
            var paramType = param.GetType();
            var filelds = paramType.GetFields();
            return filelds
                .Where(x => x.GetValue(param) != null)
                .OrderBy(x => x.Name)
                .Select(x => x.Name + "=" + FiledToString(x.GetValue(param)))
                .StringJoin(string.Empty);
        }

        /// <summary>
        /// Arrays are concatenated without separators, so {1, 23} gives "123". Bools become
        /// lowercase "true" or "false". Any type not listed falls through to a string cast, which
        /// throws for anything but a string.
        /// </summary>
        private static string FiledToString(object obj)
        {
            if (obj is int[])
            {
                return ((int[])obj).Select(x => x.ToString()).StringJoin(string.Empty);
            }
            if (obj is string[])
            {
                return ((string[])obj).StringJoin(string.Empty);
            }
            if (obj is int)
            {
                return ((int)obj).ToString();
            }
            if (obj is long[])
            {
                return ((long[])obj).Select(x => x.ToString()).StringJoin(string.Empty);
            }
            if (obj is long)
            {
                return ((long)obj).ToString();
            }
            if (obj is bool)
            {
                return ((bool)obj) ? "true" : "false";
            }
            if (obj is NestedParamBase[])
            {
                var array = (NestedParamBase[])obj;
                // Each nested element supplies its own text through its FiledToString property.
                return array.Select(x => x.FiledToString).StringJoin(string.Empty);
            }
            return (string)obj;
        }

        /// <summary>
        /// Shows an API error popup and reports through onClose whether the user chose retry (true)
        /// or not (false).
        /// </summary>
        public static void ShowApiError(ResponseBase response, bool retryOnly, Action<bool> onClose)
        {
            // A 400 shows the server's own message with only an OK button, so it never retries;
            // response.error must be present in this case.
            if (response != null && response.HttpStatusCode == 400)
            {
                PopupManager.Instance.Show(
                     MonsumLocalization.Get(LocalizationKey.popup_title_confirm),
                     response.error.message,
                     new PopupButtonInfo
                     {
                         TitleKey = LocalizationKey.btn_ok,
                         OnClick = () => PopupManager.Instance.Close(() => onClose.Invoke(false))
                     }, false, true, UiDefine.APIErrorPopupDepth);
            }
            else
            {
                var errorTitle = MonsumLocalization.Get(LocalizationKey.popup_title_api_error);
                // Falls back to the localized generic message when there is no response, no error
                // object or an empty message.
                var errorMessage = (response != null && response.error != null && !string.IsNullOrEmpty(response.error.message)) ? response.error.message : MonsumLocalization.Get(LocalizationKey.popup_message_api_error);
                // Cancel is offered only when retryOnly is false and the tutorial battle is
                // complete; otherwise Retry is the only way out.
                if (retryOnly || !MonsumCache.IsTutorialBattleCompleted)
                {
                    // リトライのみ
                    PopupManager.Instance.Show(
                         errorTitle,
                         errorMessage,
                         new PopupButtonInfo
                         {
                             TitleKey = LocalizationKey.btn_retry,
                             OnClick = () => PopupManager.Instance.Close(() => onClose.Invoke(true))
                         }, false, true, UiDefine.APIErrorPopupDepth);
                }
                else
                {
                    // チュートリアル バトル前などはリトライと戻るを選択
                    PopupManager.Instance.ShowConfirm(
                        errorTitle,
                        errorMessage,
                        new PopupButtonInfo
                        {
                            TitleKey = LocalizationKey.btn_cancel,
                            OnClick = () => PopupManager.Instance.Close(() => onClose.Invoke(false))
                        },
                        new PopupButtonInfo
                        {
                            TitleKey = LocalizationKey.btn_retry,
                            OnClick = () => PopupManager.Instance.Close(() => onClose.Invoke(true))
                        }, false, true, UiDefine.APIErrorPopupDepth);
                }
            }
        }

        /// <summary>
        /// Uses the same button rules as ShowApiError with the fixed timeout message; onRetry and
        /// onClose run after the popup closes.
        /// </summary>
        private static void ShowTimeoutError(bool retryOnly, Action onRetry, Action onClose)
        {
            if (retryOnly || !MonsumCache.IsTutorialBattleCompleted)
            {
                // リトライのみ
                PopupManager.Instance.Show(
                    LocalizationKey.popup_title_api_error,
                    LocalizationKey.popup_message_api_timeout_error,
                    new PopupButtonInfo
                    {
                        TitleKey = LocalizationKey.btn_retry,
                        OnClick = () => PopupManager.Instance.Close(onRetry),
                    }, false, true, UiDefine.APIErrorPopupDepth);
            }
            else
            {
                // チュートリアル バトル前などはリトライと戻るを選択
                PopupManager.Instance.ShowConfirm(
                    LocalizationKey.popup_title_api_error,
                    LocalizationKey.popup_message_api_timeout_error,
                    new PopupButtonInfo
                    {
                        TitleKey = LocalizationKey.btn_cancel,
                        OnClick = () => PopupManager.Instance.Close(onClose),
                    },
                    new PopupButtonInfo
                    {
                        TitleKey = LocalizationKey.btn_retry,
                        OnClick = () => PopupManager.Instance.Close(onRetry),
                    }, false, true, UiDefine.APIErrorPopupDepth);
            }
        }

        /// <summary>
        /// Closes every popup before onRequireTitle runs.
        /// </summary>
        private static void ShowServerError(Action onRequireTitle)
        {
            PopupManager.Instance.Show(
                LocalizationKey.popup_title_api_error,
                LocalizationKey.popup_message_api_server_error,
                new PopupButtonInfo
                {
                    TitleKey = LocalizationKey.btn_ok,
                    OnClick = () => PopupManager.Instance.CloseAll(onRequireTitle),
                }, false, true, UiDefine.APIErrorPopupDepth);
            // Clears the loading indicator straight away, without waiting for the tap.
            LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
        }
    }
}
