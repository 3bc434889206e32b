using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DotnetSpider;
using DotnetSpider.Core.HttpHelpers;
using Newtonsoft.Json;

namespace LANVINIA
{
    public static class LiveRooms {
        /// <summary>
        /// Fetches the first page of the current user's live list, sized by LiveListPageSize.
        /// Returns null on every failure, showing a message box for some of them. source_json holds
        /// the raw response only when an object is returned, and "" otherwise.
        /// </summary>
        public static JsonLiveList GetJsonLiveList(out string source_json) {

            source_json = "";
            string errormsg = "";

            SoftUser currUser = CookieManager.Instance.CurrUser;
            if (currUser == null) {
                Loger.Instance.Error("Error - CurrUser is null at GetJsonLiveList\r\nstack-" + CusStackTrace.GetStackTraceModelName(), null);
                return null;
            }

            string UserLiveUID = currUser.LiveUserUid;
            if (string.IsNullOrEmpty(UserLiveUID)) {
                Loger.Instance.Error("Error - LiveUserUid is null or empty at GetJsonLiveList\r\nstack-" + CusStackTrace.GetStackTraceModelName(), null);
                return null;
            }

            HttpItem httpItem = new HttpItem() {
                Method = "get",
                Referer = "https://liveplatform.taobao.com/live/liveList.htm",
                URL = "https://liveplatform.taobao.com/live/action.do?currentPage=1&pagesize=" + currUser.LiveListPageSize + "&api=get_live_list",
                Cookie = HttpHelper.CookieCollectionToStrCookie(),
            };

            HttpResult hr = HttpHelper.GetHtml(httpItem);
            // An empty response is only logged, with no message box.
            if (string.IsNullOrEmpty(hr.Html)) {
                errormsg = "Error - user " + currUser.LiveUserUid + " get html is null or empty at GetJsonLiveList\r\nlast get url-" + hr.ResponseUri + 
                    "\r\ncode-" + hr.StatusCodeNum + "\r\nstack-" + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(errormsg, null);
                return null;
            }

            // These are plain substring tests on the raw text. If neither word is present the
            // failure is logged silently. If exactly one is present, the else branch shows a
            // message box. Only a body containing both is parsed.
            if (hr.Html.IndexOf("success") == -1 && hr.Html.IndexOf("msgInfo") == -1) {
                errormsg = "Error - user " + currUser.LiveUserUid + " not found success and msginfo.\r\nhtml-" + hr.Html + "\r\nstack-" + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(errormsg, null);
                return null;
            }

            if (hr.Html.IndexOf("success") != -1 && hr.Html.IndexOf("msgInfo") != -1) {

                string json = hr.Html.FormatJson();

                try {

                    JsonLiveList obj = JsonConvert.DeserializeObject<JsonLiveList>(json);

                    // success is compared as the string "true". A missing member leaves it null
                    // and fails here.
                    if (obj.success != "true") {
                        errormsg = "Error - user " + currUser.LiveUserUid + " get JsonLiveList error.\r\njson-" + json + "\r\nstack-" + CusStackTrace.GetStackTraceModelName();
                        Loger.Instance.Error(errormsg, null);
                        MessageBox.Show("直播间列表获取失败1\r\n错误原因如下:\r\n" + obj.msgInfo, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return null;
                    }

                    if (obj.model == null) {
                        errormsg = "Error - user " + currUser.LiveUserUid + " get JsonLiveList error.\r\njson-" + json + "\r\nstack-" + CusStackTrace.GetStackTraceModelName();
                        Loger.Instance.Error(errormsg, null);
                        MessageBox.Show("直播间列表获取失败2\r\n错误原因如下:\r\n" + obj.msgInfo, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return null;
                    }

                    // data starts as an empty list, but an explicit null in the JSON replaces it,
                    // hence this check. An empty list passes and is returned.
                    if (obj.model.data == null) {
                        errormsg = "Error - user " + currUser.LiveUserUid + " get JsonLiveList error.\r\njson-" + json + "\r\nstack-" + CusStackTrace.GetStackTraceModelName();
                        Loger.Instance.Error(errormsg, null);
                        MessageBox.Show("直播间列表获取失败3\r\n错误原因如下:\r\n" + obj.msgInfo, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return null;
                    }

                    List<JsonLiveListData> list = obj.model.data;

                    source_json = hr.Html;

                    return obj;
                } catch (Exception e) {
                    errormsg = "Catch - user " + currUser.LiveUserUid + " deserialize JsonLiveList error.\r\njson-" + json + "\r\nstack-" + CusStackTrace.GetStackTraceModelName();
                    Loger.Instance.Error(errormsg, e);
                    MessageBox.Show("直播间列表获取失败, 详细原因已记录到日志.\r\n点确认按钮将联系客服", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else {
                errormsg = "Error - user " + currUser.LiveUserUid + " get JsonLiveList error.\r\nhtml-" + hr.Html+"\r\nstack-"+ CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(errormsg, null);
                MessageBox.Show("直播间列表获取失败, 详细原因已记录到日志.\r\n点确认按钮将联系客服", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }
    }

    /// <summary>
    /// Response types are bound by property name, which must match the JSON member names. Members
    /// absent from the JSON keep their defaults, and unknown ones are dropped.
    /// </summary>
    public class JsonLiveList {
        public JsonLiveListHeaders headers {
            get;
            set;
        }

        public int httpStatusCode {
            get;
            set;
        }

        public JsonLiveListModel model {
            get;
            set;
        }

        public string msgCode {
            get;
            set;
        }

        public string msgInfo {
            get;
            set;
        }

        public string success {
            get;
            set;
        }

        public JsonLiveList() {
        }
    }

    public class JsonLiveListExtendsMap {
        public int totalPV {
            get;
            set;
        }

        public JsonLiveListExtendsMap() {
        }
    }

    /// <summary>
    /// DisplayName supplies grid captions, and Browsable(false) hides a property from data-bound
    /// grids. Only the seven properties marked true are shown.
    /// </summary>
    public class JsonLiveListData {
        [System.ComponentModel.DisplayName("直播序号")]
        [System.ComponentModel.Browsable(true)]
        public ulong liveColumnId {
            get;
            set;
        }

        [System.ComponentModel.DisplayName("直播名称")]
        [System.ComponentModel.Browsable(true)]
        public string title {
            get;
            set;
        }

        [System.ComponentModel.DisplayName("直播状态")]
        [System.ComponentModel.Browsable(true)]
        public int roomStatus {
            get;
            set;
        }

        [System.ComponentModel.DisplayName("视频状态")]
        [System.ComponentModel.Browsable(true)]
        public int videoStatus {
            get;
            set;
        }

        [System.ComponentModel.DisplayName("开始时间")]
        [System.ComponentModel.Browsable(true)]
        public long startTime {
            get;
            set;
        }

        [System.ComponentModel.DisplayName("结束时间")]
        [System.ComponentModel.Browsable(true)]
        public long endTime {
            get;
            set;
        }

        [System.ComponentModel.DisplayName("直播时长")]
        [System.ComponentModel.Browsable(true)]
        public long timeLength {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public long accountID {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public long lcpsId {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public string location {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public string reason {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public string bizCode {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public int type {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public bool landscape {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public int liveChannelId {
            get;
            set;
        }

        /// <summary>
        /// Sent as liveId in the item-list request, with accountID sent as creatorId.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public ulong id {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public bool free {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public string coverImg {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public string videoId {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public int publishSource {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public string share2Tmall {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public bool replayClipped {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public bool hasDataPermission {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public string replayUrl {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public string topic {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public string tags {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public string nativeFeedDetailUrl {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public int status {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public string channelId {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public int gameId {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public int approval {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public long appointmentTime {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public int roomType {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public JsonLiveListExtendsMap extendsMap {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public bool useLcps {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public string roomStatusIcon {
            get;
            set;
        }

        public JsonLiveListData() {
        }
    }

    /// <summary>
    /// It has no members, so any header content in the response is dropped.
    /// </summary>
    public class JsonLiveListHeaders {
        public JsonLiveListHeaders() {
        }
    }

    public class JsonLiveListModel {
        public bool enableLiveSegmentEdit {
            get;
            set;
        }

        public List<JsonLiveListData> data {
            get;
            set;
        } = new List<JsonLiveListData>();

        public bool hasDataPermission {
            get;
            set;
        }

        public JsonLiveListModel() {
        }
    }

    public class LiveRoomsInit {
        public string uid {
            get;
            set;
        }

        /// <summary>
        /// Defaults to 5 when the JSON does not set it.
        /// </summary>
        public int pagesize {
            get;
            set;
        } = 5;

        public LiveRoomsInit() {
        }
    }
}
