// Stands in for the notification plugin's local notification record.
using System;
using System.Collections.Generic;

namespace SoldaTo
{
    [Serializable]
    public class NotificationData
    {
        public int id;
        public int delayMinutes;
        public string message;
        public string title;
        public string soundResource;

        public NotificationData()
        {
        }

        public NotificationData(int pId, int pDelayMinutes, string pMessage, string pTitle, string pSoundResource)
        {
            id = pId;
            delayMinutes = pDelayMinutes;
            message = pMessage;
            title = pTitle;
            soundResource = pSoundResource;
        }

        public string ToJSON()
        {
            Dictionary<string, object> lData = new Dictionary<string, object>();
            lData["id"] = id;
            lData["delayMinutes"] = delayMinutes;
            lData["message"] = message;
            lData["title"] = title;
            lData["soundResource"] = soundResource;
            return MiniJSON.Json.Serialize(lData);
        }

        public void FromJSON(string pJson)
        {
            Dictionary<string, object> lData = MiniJSON.Json.Deserialize(pJson) as Dictionary<string, object>;
            if (lData == null)
            {
                return;
            }
            id = lData.ContainsKey("id") ? Convert.ToInt32(lData["id"]) : 0;
            delayMinutes = lData.ContainsKey("delayMinutes") ? Convert.ToInt32(lData["delayMinutes"]) : 0;
            message = lData.ContainsKey("message") ? lData["message"] as string : null;
            title = lData.ContainsKey("title") ? lData["title"] as string : null;
            soundResource = lData.ContainsKey("soundResource") ? lData["soundResource"] as string : null;
        }
    }
}
